/*
 * Code-behind for a XAML overlay typed to SingleSelectOverlayVm; its constructor only loads the
 * markup.
 */
namespace SylaLia.V2.Views
{
	using SylaLia.V2.Views.Overlays;
	using SylaLia.V2.ViewModels;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SingleSelectOverlay : OverlayView<SingleSelectOverlayVm>
	{
		public SingleSelectOverlay()
		{
			// Builds the controls declared in the paired XAML file; named elements stay null until
			// this runs.
			InitializeComponent();
		}
	}
}
