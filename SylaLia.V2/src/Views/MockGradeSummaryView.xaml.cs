/*
 * Grid-based view whose XAML layout is compiled at build time.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class MockGradeSummaryView : Xamarin.Forms.Grid
	{
		public MockGradeSummaryView ()
		{
			// Builds the children declared in the XAML.
			InitializeComponent ();
		}
	}
}
