/*
 * Compiled XAML content view that re-raises taps handled by FocusHelper_OnTapped as its own
 * BackgroundTapped event.
 */
using SylaLia.V2.ViewModels;
using ImTools;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Runtime.CompilerServices;
using TouchEffect;

namespace SylaLia.V2.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectableQuestionsScrollView : ContentView, IFocusHelperProducer
	{
		public SelectableQuestionsScrollView()
		{
			// Builds the XAML tree, which is where FocusHelper_OnTapped gets wired to its element.
			InitializeComponent();
		}

		public event EventHandler BackgroundTapped;
		private void FocusHelper_OnTapped(object sender, EventArgs e)
		{
			// Keeps the original sender but passes null event args, so handlers must not read e;
			// with no subscribers nothing happens.
			this.BackgroundTapped?.Invoke(sender, null);
		}

		public IObservable<Unit> Tapped { get; }
	}
}
