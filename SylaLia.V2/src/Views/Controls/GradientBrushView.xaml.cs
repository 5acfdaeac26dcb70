/*
 * Code-behind for a XAML view that exposes a Brush through the bindable Gradient property for its
 * markup to use, and loads the compiled XAML in its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GradientBrushView : ContentView
    {
        /// <summary>
        /// With OneTime binding the brush is read from its source once, and later changes at the
        /// source are not pushed to the view.
        /// </summary>
        public static readonly BindableProperty GradientProperty =
            BindableProperty.Create(
                nameof(Gradient),
                typeof(Brush), 
                typeof(GradientBrushView), 
                defaultValue: null,
                defaultBindingMode: BindingMode.OneTime);

        public Brush Gradient
        {
            get => (Brush)GetValue(GradientProperty);
            set => SetValue(GradientProperty, value);
        }

        public GradientBrushView()
        {
            InitializeComponent();
        }
    }
}
