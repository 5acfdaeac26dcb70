/*
 * Partial view whose constructor loads its build-compiled XAML layout and presents it as an
 * IAnswerView.
 */
using System.Diagnostics.CodeAnalysis;
using SylaLia.V2.ViewModels.Questions.Answers;
using TouchEffect;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions.Answers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class
		SingleSelectionAnswerParticipatingView : IAnswerView
	{
		public SingleSelectionAnswerParticipatingView()
		{
			// Builds the XAML-defined elements before anything uses them.
			InitializeComponent();
		}
	}
}
