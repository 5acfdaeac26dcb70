/*
 * Platform display access: safe-area insets and keyboard size published through subjects, plus
 * status bar styling and keyboard dismissal.
 */
using System.Reactive.Subjects;
using SylaLia.V2.Views;
using Xamarin.Forms;

namespace SylaLia.V2.Services.PlatformServices
{
    public interface IPlatformDisplayHelper 
    {
        Subject<Thickness> SafeArea { get; }
        Subject<double> KeyboardSize { get; }

        Thickness GetSafeArea();
        void SetStatusBarColor(Color color);
        void SetStatusBarStyle(StatusBarTone tone);
        void DismissKeyboard();
    }
}
