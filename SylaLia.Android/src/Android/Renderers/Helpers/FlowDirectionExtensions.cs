using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using View = Android.Views.View;

namespace SylaLia.Android.Renderers.Helpers
{
	/// <summary>
	/// Class to extend flow direction functionality.
	/// </summary>
	internal static class FlowDirectionExtensions
	{
		#region public methods

		/// <summary>
		/// Converts Android layout direction to flow direction.
		/// </summary>
		/// <returns>The flow direction.</returns>
		/// <param name="direction">Android layout direction</param>
		internal static FlowDirection ToFlowDirection(this LayoutDirection direction)
		{
			// Any direction other than Rtl or Ltr, such as inherit or locale, maps to MatchParent.
			switch (direction)
			{
				case LayoutDirection.Rtl:
					return FlowDirection.RightToLeft;

				case LayoutDirection.Ltr:
					return FlowDirection.LeftToRight;

				default:
					return FlowDirection.MatchParent;
			}
		}

		/// <summary>
		/// Updates Android Layout direction for a view.
		/// </summary>
		/// <param name="view">View.</param>
		/// <param name="controller">Controller.</param>
		internal static void UpdateFlowDirection(this View view, IVisualElementController controller)
		{
			// Layout direction needs API 17 or higher; before that the view is left as it is.
			if (view == null || controller == null || (int) MainApp.SdkInt < 17)
			{
				return;
			}

			// TextView text direction is set to match, so the text itself follows the same
			// direction as the layout.
			if (controller.EffectiveFlowDirection.IsRightToLeft())
			{
				view.LayoutDirection = LayoutDirection.Rtl;
				if (view is TextView label)
				{
					label.TextDirection = TextDirection.Rtl;
				}
			}
			else if (controller.EffectiveFlowDirection.IsLeftToRight())
			{
				view.LayoutDirection = LayoutDirection.Ltr;
				if (view is TextView label)
				{
					label.TextDirection = TextDirection.Ltr;
				}
			}
		}

		#endregion
	}
}
