// Stand-in for ReactiveUI.XamForms.ReactiveContentPage<TViewModel> (ReactiveUI.XamForms package), written from its
// caller SylaLia.V2.Views.BasePage<TViewModel>: a ContentPage that is an IViewFor<TViewModel>, whose ViewModel and
// BindingContext are kept in step, and whose WhenActivated blocks run while the page is shown (see ActivationForViewFetcher).
using ReactiveUI;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    public class ReactiveContentPage<TViewModel> : ContentPage, IViewFor<TViewModel>
        where TViewModel : class
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel),
            typeof(TViewModel),
            typeof(ReactiveContentPage<TViewModel>),
            default(TViewModel),
            BindingMode.OneWay,
            propertyChanged: OnViewModelChanged);

        public TViewModel ViewModel
        {
            get => (TViewModel)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (TViewModel)value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ViewModel = BindingContext as TViewModel;
        }

        private static void OnViewModelChanged(BindableObject bindable, object oldValue, object newValue) =>
            ViewModelSync.ViewModelChanged(bindable, oldValue, newValue);
    }
}
