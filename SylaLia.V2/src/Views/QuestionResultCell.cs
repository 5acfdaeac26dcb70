/*
 * Ties a cell's result item view activation to the cell's visibility: appearing activates the view
 * and keeps the returned lifetime, and disappearing disposes it.
 */
using System;

using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public abstract class QuestionResultCell : ViewCell
    {
        private IDisposable questionResultItemViewLifetime;

        public abstract IChildActivatableView QuestionResultItemView { get; }

        protected override void OnAppearing()
        {
            // Ends any lifetime still held from an earlier appearance before activating again.
            questionResultItemViewLifetime?.Dispose();

            questionResultItemViewLifetime = QuestionResultItemView.Activate();
        }

        protected override void OnDisappearing()
        {
            questionResultItemViewLifetime?.Dispose();
        }
    }
}
