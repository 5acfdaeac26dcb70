/*
 * Hosts a test participation view: it activates with the page, is cleaned up when the page leaves
 * the stack, and receives forwarded taps. The back button is intercepted to finish the classroom
 * session rather than navigate.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Campus.Common.SharedHelpers.Extensions;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ParticipateSubmittableTestPage
    {
        public ParticipateSubmittableTestPage()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // The view's activation is disposed with the page's activation scope, so it ends
                // when the page deactivates.
                ParticipateTestView.Activate().DisposeWith(d);

                return;
            });
        }

        public override async Task OnPoppedFromStack()
        {
            await ParticipateTestView.Cleanup();
        }

        protected override bool CustomBackButtonAction()
        {
            // With overlays shown it returns false; in every other case it returns true, whether
            // or not a finish is triggered.
            if (HasShownOverlays)
            {
                return false;
            }

            if (ViewModel?.Classroom?.IsDefault() == false)
            {
                // Runs the finish command once with Unit, through InvokeCommand, which respects
                // the command's CanExecute.
                Observable.Return(Unit.Default).InvokeCommand(ViewModel.Classroom.FinishByUserCommand);

                return true;
            }

            return true;
        }

        void FocusHelper_OnTapped(object sender, EventArgs e)
        {
            ParticipateTestView.OnTapped();
        }
    }
}
