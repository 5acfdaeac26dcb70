/*
 * Generic popup that keeps a view model and its BindingContext in step in both directions. It also
 * exposes the view model through ReactiveUI's non-generic IViewFor, and repeats the base popup's
 * background and back-button handling.
 */
using SylaLia.V2.Services;
using SylaLia.V2.ViewModels;
using Rg.Plugins.Popup.Pages;
using ReactiveUI;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public class CampusPopup<TViewModel> : BasePopup, IBasePage<TViewModel>
        where TViewModel : class, IBaseVm
    {
        /// <summary>
        /// Registered with IViewFor&lt;TViewModel&gt; as declaring type; its callback copies each
        /// new view model into BindingContext.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "RCS1192:Use constant.")]
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel),
            typeof(TViewModel),
            typeof(IViewFor<TViewModel>),
            defaultBindingMode: BindingMode.OneWay,
            propertyChanged: OnViewModelChanged);

        public bool Activated { get; set; }

        protected override bool OnBackgroundClicked()
        {
            NavigationService.Navigate(NavigationRequest.Pop(this));
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        public virtual Task OnPoppedFromStack() => Task.CompletedTask;

        public TViewModel ViewModel
        {
            get { return (TViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A context that isn't a TViewModel gives null here; if a view model was set,
            // OnViewModelChanged then clears BindingContext as well.
            ViewModel = this.BindingContext as TViewModel;
        }

        private static void OnViewModelChanged(BindableObject bindableObject, object oldValue, object newValue)
        {
            // Setting the context re-enters OnBindingContextChanged, which writes back this same
            // value.
            bindableObject.BindingContext = newValue;
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // The cast throws InvalidCastException for an object of another type.
            set => ViewModel = (TViewModel)value;
        }
    }
}
