/*
 * Code-behind for a compiled XAML view whose constructor only loads its markup.
 */
using SylaLia.V2.ViewModels;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ParticipateTestHeaderView
	{
		public ParticipateTestHeaderView()
		{
			// Builds the elements declared in the paired XAML before any are used.
			InitializeComponent();
		}
	}
}
