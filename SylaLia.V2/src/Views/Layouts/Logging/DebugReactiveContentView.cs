/*
 * Keeps ViewModel and BindingContext pointing at the same object. Setting ViewModel writes
 * BindingContext, and a BindingContext change reads the context back as TViewModel.
 */
namespace SylaLia.V2.Views.Layouts.Logging
{
	using Xamarin.Forms;
	using ReactiveUI;

    public class DebugReactiveContentView<TViewModel> : DebugContentView, IViewFor<TViewModel> where TViewModel : class
	{
		public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
			propertyName: "ViewModel",
			returnType: typeof(TViewModel),
			declaringType: typeof(DebugReactiveContentView<TViewModel>),
			defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
			propertyChanged: OnViewModelChanged);

		public TViewModel ViewModel
		{
			get => (TViewModel)GetValue(ViewModelProperty);
			set => SetValue(ViewModelProperty, value);
		}

		object IViewFor.ViewModel
		{
			get => ViewModel;
			// The explicit cast throws InvalidCastException for an object of another type; null
			// passes through.
			set => ViewModel = (TViewModel)value;
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The as-cast gives a null ViewModel when the new context is not a TViewModel.
            ViewModel = this.BindingContext as TViewModel;
        }

        private static void OnViewModelChanged(
			BindableObject bindableObject, object oldValue, object newValue)
		{
			bindableObject.BindingContext = newValue;
		}
	}
}
