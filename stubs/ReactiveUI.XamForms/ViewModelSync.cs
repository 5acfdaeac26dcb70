// Part of the ReactiveUI.XamForms stand-in: how ReactiveContentPage keeps ViewModel and BindingContext in step.
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    internal static class ViewModelSync
    {
        /// <summary>
        /// A new view model becomes the BindingContext. A null view model clears the BindingContext only when that was
        /// the old view model: a BindingContext of another type (e.g. one inherited from the parent) is left alone and
        /// just leaves ViewModel null.
        /// </summary>
        internal static void ViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (ReferenceEquals(bindable.BindingContext, newValue))
            {
                return;
            }

            if (newValue != null || ReferenceEquals(bindable.BindingContext, oldValue))
            {
                bindable.BindingContext = newValue;
            }
        }
    }
}
