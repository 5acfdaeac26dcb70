/*
 * Shows alerts and action sheets on the main page from any thread. Each method queues the dialog
 * on the UI thread and awaits a TaskCompletionSource that the UI callback completes. It then maps
 * the pressed button back to the caller's value or action. Empty cancel titles fall back to the
 * localized Cancel text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Extensions;
using Campus.Common.SharedHelpers.Resources;
using Xamarin.Forms;

namespace SylaLia.V2.Services.DialogService
{
    public class DialogService : IDialogService
    {
        /// <summary>
        /// An empty message returns false and shows nothing. With no accept title, a single-button
        /// alert is shown and the result is always true; otherwise true means the accept button was
        /// pressed.
        /// </summary>
        public async Task<bool> DisplayAlert(string message, string title = "", string cancelTitle = "", string acceptTitle = "")
        {
            var alertResult = new TaskCompletionSource<bool>();
            if (string.IsNullOrEmpty(message)) return false;
            if (string.IsNullOrEmpty(cancelTitle)) cancelTitle = Localize.Cancel ?? "";

            // Queued on the UI thread so that callers on background threads can use it; the
            // awaiting caller resumes once the callback sets the result.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (string.IsNullOrEmpty(acceptTitle))
                {
                    await Application.Current.MainPage.DisplayAlert(title, message, cancelTitle);
                    alertResult.TrySetResult(true);
                }
                else
                {
                    var result = await Application.Current.MainPage.DisplayAlert(title, message, acceptTitle, cancelTitle);
                    alertResult.TrySetResult(result);
                }
            });

            return await alertResult.Task;
        }

        /// <summary>
        /// Returns the value of the function whose key matches the pressed label; with duplicate
        /// keys the first one wins, and cancel or an unmatched label yields default(T) without
        /// calling anything.
        /// </summary>
        public async Task<T> DisplayActionSheet<T>(
            string title = null,
            string cancel = null,
            KeyValuePair<string, Func<T>> destruction = default,
            params KeyValuePair<string, Func<T>>[] actions)
        {
            var actionSheetResult = new TaskCompletionSource<string>();
            if (string.IsNullOrEmpty(cancel)) cancel = Localize.Cancel ?? "";

            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await Application.Current.MainPage
                    .DisplayActionSheet(title, cancel, destruction.Key, actions.Select(a => a.Key).ToArray());
                actionSheetResult.TrySetResult(result);
            });

            var actionName = await actionSheetResult.Task;
            // When a destruction entry has a key, its function is returned only when its button
            // was pressed.
            var action = string.IsNullOrEmpty(destruction.Key) || actionName != destruction.Key
                ? actions.FirstOrDefault(a => a.Key == actionName).Value
                : destruction.Value;

            return !action.IsDefault() 
                ? action() 
                : default;
        }

        /// <summary>
        /// Uses the same matching as the generic overload, but runs the matched action and returns
        /// true, or returns false when cancel or an unknown label was pressed.
        /// </summary>
        public async Task<bool> DisplayActionSheet(
            string title = null,
            string cancel = null,
            KeyValuePair<string, Action> destruction = default,
            params KeyValuePair<string, Action>[] actions)
        {
            var actionSheetResult = new TaskCompletionSource<string>();
            if (string.IsNullOrEmpty(cancel)) cancel = Localize.Cancel ?? "";

            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await Application.Current.MainPage
                    .DisplayActionSheet(title, cancel, destruction.Key, actions.Select(a => a.Key).ToArray());
                actionSheetResult.TrySetResult(result);
            });
            
            var actionName = await actionSheetResult.Task;
            // Example: with destruction ("Delete", f) and Delete pressed, f runs; pressing Cancel
            // is looked up in actions, finds no match, and the method returns false.
            var action = string.IsNullOrEmpty(destruction.Key) || actionName != destruction.Key
                ? actions.FirstOrDefault(a => a.Key == actionName).Value
                : destruction.Value;

            if (action.IsDefault()) 
                return false;

            action();
            return true;
        }

        public async Task ShowBummerAlert()
        {
            // A single-button alert whose button text is an emoji; its always-true result is
            // ignored.
            await DisplayAlert(message: $"{Localize.ComingSoon} !", title: null, acceptTitle: "", cancelTitle: "😢");
        }
    }
}
