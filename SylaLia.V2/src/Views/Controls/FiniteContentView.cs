/*
 * A ContentView that caps its measured height at a bindable MaxHeight (300 by default), but only
 * when the parent passes a finite, positive height constraint.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
	public class FiniteContentView : ContentView
	{
		public FiniteContentView() : base()
		{

		}


		public static readonly BindableProperty MaxHeightProperty = BindableProperty.Create(
		   propertyName: nameof(MaxHeight),
		  returnType: typeof(double),
		   declaringType: typeof(FiniteContentView),
		   defaultValue: 300.0);

		public double MaxHeight
		{
			get => (double)GetValue(MaxHeightProperty);
			set => SetValue(MaxHeightProperty, value);
		}



		protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			// When the height constraint is zero, negative or infinite, no cap applies and the
			// base measurement is returned as is.
			if (heightConstraint <= 0 || double.IsInfinity(heightConstraint))
			{
				return base.OnMeasure(widthConstraint, heightConstraint);
			}

			var maxHeight = MaxHeight;
			var so = base.OnMeasure(widthConstraint, heightConstraint);

			// Shorter content gets one extra unit (120 becomes 121), while taller content is
			// clamped (450 becomes 300 with the default).
			if (so.Request.Height < maxHeight)
			{
				var size = new Size(so.Request.Width, so.Request.Height + 1);
				return new SizeRequest(size, size);
			}

			var size2 = new Size(so.Request.Width, maxHeight);
			return new SizeRequest(size2, size2);
		}
	}
}
