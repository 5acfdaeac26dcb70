/*
 * Fades a StackLayout's children by their position: each added child gets the layout's opacity
 * minus GradientStep times its index, clamped to 0–1.
 */
using System;
using System.Linq;

using Campus.API.V2.RestClient.DTOs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
	public class GradientList : StackLayout
	{
		public static readonly BindableProperty GradientStepProperty = BindableProperty.Create (nameof(GradientStep),
			typeof(double),
			typeof(GradientList),
			null,
			defaultBindingMode: BindingMode.OneTime,
			propertyChanged: (bindable,value,newValue) => { ((GradientList)bindable).gradientStep = (double)newValue; }
		);

		public double GradientStep
		{
			get
			{
				return (double)GetValue(GradientStepProperty);
			}
			set
			{
				SetValue(GradientStepProperty, value);
			}
		}

		double initialOpacity;
		/// <summary>
		/// Set only by the GradientStep change callback; while it is zero, added children are not
		/// faded.
		/// </summary>
		double gradientStep;

		public GradientList ()
		{
			this.initialOpacity = Opacity;
		}

		protected override void OnPropertyChanged (string propertyName = null)
		{
			base.OnPropertyChanged (propertyName);
			if (propertyName == nameof (Opacity)) {
				// Children added after this start from the new opacity; children already added
				// keep theirs.
				initialOpacity = Opacity;
			}
		}

		protected override void OnChildAdded (Element child)
		{
			if (gradientStep != 0) {
				if (child is View childView) {
					var index = Children.IndexOf (childView);
					// With opacity 1 and step 0.25, index 2 gets 0.5 and index 5 clamps to 0.
					childView.Opacity = Math.Max (0, Math.Min (1, initialOpacity - gradientStep * index));
				}
			}

			base.OnChildAdded (child);
		}
	}
}
