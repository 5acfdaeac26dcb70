/*
 * A content view whose layout and children come entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuestionResultItemTouchLayer : ContentView
	{
		public QuestionResultItemTouchLayer()
		{
			InitializeComponent();
		}
	}
}
