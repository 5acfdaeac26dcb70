/*
 * Supplies the result cell for audio questions, builds its layout from compiled XAML, and exposes
 * that layout's named result-item view to the base class.
 */
using System.Runtime.CompilerServices;
using System.Reactive.Disposables;
using SylaLia.V2.Views.Controls;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AudioQuestionResultCell : QuestionResultCell
    {
        public AudioQuestionResultCell()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the field that InitializeComponent assigns, so it is only set once the
        /// constructor has run.
        /// </summary>
        public override IChildActivatableView QuestionResultItemView => questionResultItemView;
    }
}
