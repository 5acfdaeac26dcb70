/*
 * Disposable loading indicator that can be shown at once, after a delay, or with text, and then
 * hidden.
 */
using System;

namespace SylaLia.V2.Services.PlatformServices
{
    public interface ILoadingDialog : IDisposable 
    {
        string Text { get; set; }
        bool IsShowing { get; }
        void Show(int delay);
        void Show();
        void Show(string text);
        void Hide();
    }
}
