/*
 * A Grid whose AccentView property places the assigned View into the AccentViewContainer defined
 * in its XAML; the bindable property's change callback does that copy, and the binding is
 * one-time.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EventSummaryView : Grid
    {
        public static readonly BindableProperty AccentViewProperty =
            BindableProperty.Create(nameof(AccentView), typeof(View), typeof(EventSummaryView), default(View), BindingMode.OneTime, propertyChanged: OnAccentViewPropertyChanged);

        public View AccentView
        {
            get => GetValue(AccentViewProperty) as View;
            set => SetValue(AccentViewProperty, value);
        }

        private static void OnAccentViewPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Any new value that is not a View, including null, throws instead of changing the
            // container.
            if (!(bindable is EventSummaryView view) || !(newvalue is View accent))
                throw new ArgumentException("EventSummaryView AccentView misconfiguration");

            view.AccentViewContainer.Content = accent;
        }

        public EventSummaryView()
        {
            // Builds the XAML tree, creating AccentViewContainer, which the change callback writes
            // to.
            InitializeComponent();
        }
    }
}
