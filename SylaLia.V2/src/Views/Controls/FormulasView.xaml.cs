/*
 * Shows a list of formula strings through a bindable layout on FormulasStack. Each time
 * FormulasList changes, the stack's items source is replaced, and the stack gets a top margin only
 * while the list has items. A static text alignment for formulas is chosen from the layout
 * direction.
 */
using SylaLia.V2.Views.Layouts;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FormulasView : ContentView
	{
		public FormulasView()
		{
			InitializeComponent();

			// Starts with an empty list so the stack already has a source before FormulasList is
			// first set.
			BindableLayout.SetItemsSource(FormulasStack, new List<string>());
		}


		public static readonly BindableProperty FormulasListProperty =
			BindableProperty.Create(
				propertyName: nameof(FormulasList),
				returnType: typeof(IEnumerable<string>),
				declaringType: typeof(FormulasView),
				propertyChanged: OnItemContentChanged);

		public IEnumerable<string> FormulasList
		{
			get => (IEnumerable<string>)GetValue(FormulasListProperty);
			set => SetValue(FormulasListProperty, value);
		}

		private static void OnItemContentChanged(BindableObject bindable, object oldValue, object newValue)
		{
			// A null value, or one that isn't an IEnumerable<string>, becomes null here.
			var list = newValue as IEnumerable<string>;

			var stack = ((FormulasView)bindable).FormulasStack;
			BindableLayout.SetItemsSource(stack, list);
			// The top margin is 8 for a non-empty list and 0 for a null or empty one, and Any()
			// enumerates at most the first element.
			stack.Margin = new Thickness(0, list != null && list.Any() ? 8 : 0, 0, 0);
		}

		
		/// <summary>
		/// Because it is static, IsRightToLeft is read on each access rather than fixed per
		/// instance.
		/// </summary>
		public static CSharpMath.Rendering.FrontEnd.TextAlignment Alignment => LayoutEx.IsRightToLeft ? CSharpMath.Rendering.FrontEnd.TextAlignment.BottomLeft : CSharpMath.Rendering.FrontEnd.TextAlignment.BottomRight;
	}
}
