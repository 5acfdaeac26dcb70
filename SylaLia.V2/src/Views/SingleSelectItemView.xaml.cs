/*
 * Code-behind for the single-select item view; its constructor only loads the compiled XAML.
 */
using System.Reactive;
using SylaLia.V2.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SingleSelectItemView
	{
		public SingleSelectItemView()
		{
			InitializeComponent();
		}
	}
}
