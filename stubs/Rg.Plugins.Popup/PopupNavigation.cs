// Stand-in for Rg.Plugins.Popup's popup navigation (Contracts.IPopupNavigation, Services.PopupNavigation.Instance):
// keeps the stack of popups shown over the app and sends them Appearing/Disappearing as the platform part would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>The popups shown, bottom first; the last is the top one.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task PopAllAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly Lazy<IPopupNavigation> instance = new Lazy<IPopupNavigation>(() => new PopupNavigationImpl());

        public static IPopupNavigation Instance => instance.Value;
    }

    sealed class PopupNavigationImpl : IPopupNavigation
    {
        readonly object gate = new object();
        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (gate) return stack.ToArray(); }
        }

        public Task PushAsync(PopupPage page, bool animate = true) => OnMainThread(async () =>
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            lock (gate)
            {
                if (stack.Contains(page)) throw new InvalidOperationException("The popup has been pushed already.");
                stack.Add(page);
            }
            // Lets the popup find the application's resources (DynamicResource) as a shown page does.
            if (page.Parent == null && Application.Current != null) page.Parent = Application.Current;
            // The page's Animation setting is not played here, unlike Rg.Plugins.Popup, which runs
            // that animation when animating; only the page's own OnAppearingAnimationBeginAsync
            // hook is awaited, and RemoveCore does the same with the disappearing hook.
            if (animate && page.IsAnimationEnabled) await page.AppearingAnimationBeginAsync();
            page.SendAppearing();
        });

        public Task PopAsync(bool animate = true) => OnMainThread(() =>
        {
            PopupPage top;
            lock (gate) top = stack.LastOrDefault();
            if (top == null) throw new InvalidOperationException("No popup in the popup stack.");
            return RemoveCore(top, animate);
        });

        public Task PopAllAsync(bool animate = true) => OnMainThread(async () =>
        {
            PopupPage[] all;
            lock (gate) all = stack.ToArray();
            if (all.Length == 0) throw new InvalidOperationException("No popup in the popup stack.");
            for (var i = all.Length - 1; i >= 0; i--) await RemoveCore(all[i], animate);
        });

        public Task RemovePageAsync(PopupPage page, bool animate = true) => OnMainThread(() =>
        {
            if (page == null) throw new ArgumentNullException(nameof(page));
            return RemoveCore(page, animate);
        });

        async Task RemoveCore(PopupPage page, bool animate)
        {
            lock (gate)
            {
                if (!stack.Contains(page)) throw new InvalidOperationException("The popup has not been pushed or has been removed already.");
            }
            if (animate && page.IsAnimationEnabled) await page.DisappearingAnimationBeginAsync();
            lock (gate) stack.Remove(page);
            page.SendDisappearing();
            if (page.Parent == Application.Current) page.Parent = null;
        }

        /// <summary>Runs on the main thread, as the popups are UI; off it, the work is queued there.</summary>
        static async Task OnMainThread(Func<Task> work)
        {
            if (Device.IsInvokeRequired) await Device.InvokeOnMainThreadAsync(work);
            else await work();
        }
    }
}
