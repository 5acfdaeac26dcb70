/*
 * Code-behind for a grid-based view compiled from XAML, with its content defined entirely in
 * markup.
 */
using SylaLia.V2.ViewModels.Questions;
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AudioQuestionResultView : BaseGrid
	{
		public AudioQuestionResultView()
		{
			// Builds the elements declared in the paired XAML, so named children are null before
			// this runs.
			InitializeComponent();
		}
	}
}
