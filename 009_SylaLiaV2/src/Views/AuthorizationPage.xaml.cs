using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Xamarin.Forms;
using SylaLia.V2.Helpers;
using SylaLia.V2.ViewModels;
using SylaLia.V2.Views.Controls;

namespace SylaLia.V2.Views
{
    public partial class AuthorizationPage : BasePage<AuthorizationVm>
    {
        private double defaultTranslationY;

        public AuthorizationPage()
        {
            InitializeComponent();

            SetSafeArea(displayHelper.GetSafeArea());

            // Keyboard heights arrive possibly negative, so take the magnitude. A nonzero height
            // passes through at once, but a zero is held for 250 ms and dropped if a new height
            // follows, so a keyboard switching layouts does not bounce the card down and up.
            displayHelper.KeyboardSize
                .Select(Math.Abs)
                .Throttle(size => size > 0 ? Observable.Return(size) : Observable.Return(size).Delay(TimeSpan.FromMilliseconds(250)))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(OnKeyboardSizeChanged);
            
            displayHelper.SafeArea?
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(SetSafeArea);


            this.WhenActivated(disposable =>
            {
                Debug.WriteLine($"[INFO][AUTHORIZATIONPAGE] - WhenActivated Received");
            });
        }

        private void SetSafeArea(Thickness insets)
        {
            TopSafeArea.Height = insets.Top;
            BottomSafeArea.Height = insets.Bottom;

            // Card's resting offset: full safe height minus card and bottom panel heights; kept
            // for when the keyboard closes.
            EntryFrame.TranslationY = defaultTranslationY = LayoutEx.HeightTopAndBottomSafe - EntryFrameHeight - BottomGridHeight;
        }

        private async void OnKeyboardSizeChanged(double size)
        {
            // With the keyboard open the card rises by keyboard height, less the panel height it
            // no longer sits above.
            var frameTransY = size == 0 ? defaultTranslationY : defaultTranslationY + BottomGridHeight - size;
            var bottomTransY = size == 0 ? 0 : BottomGridHeight + LayoutEx.BottomSafeArea;

            // Not awaited so both animations run together.
            EntryFrame.TranslateTo(0, frameTransY, 100);
            await BottomGrid.TranslateTo(0, bottomTransY, 100);
        }

        private void OnPhoneFrameTapped(object sender, EventArgs e)
        {
            PhoneEntry?.Focus();
        }

        private void OnCodeFrameTapped(object sender, EventArgs e)
        {
            CodeFrame?.CodeEntryFocus();
        }
    }
}
