using Android.Views;
using Android.Widget;
using View = Android.Views.View;
using TextAlignment = Android.Views.TextAlignment;

namespace SylaLia.Android.Renderers.Helpers
{
	/// <summary>
	/// Extension methods for UI Text Alignment organization.
	/// </summary>
	internal static class AlignmentExtensions
	{
		#region public methods

		/// <summary>
		/// Map UI Text Alignment to Android.
		/// </summary>
		/// <returns>The text alignment.</returns>
		/// <param name="alignment">UI text alignment.</param>
		internal static TextAlignment ToTextAlignment(this Xamarin.Forms.TextAlignment alignment)
		{
			// Start and any value not listed map to ViewStart, which follows the view's layout
			// direction.
			switch (alignment)
			{
				case Xamarin.Forms.TextAlignment.Center:
					return TextAlignment.Center;
				case Xamarin.Forms.TextAlignment.End:
					// ViewEnd follows the layout direction, so End is on the left in right-to-left
					// layouts.
					return TextAlignment.ViewEnd;
				default:
					return TextAlignment.ViewStart;
			}
		}

		/// <summary>
		/// Map UI text alignment to Android horizontal flags.
		/// </summary>
		/// <returns>Horizontal gravity flags.</returns>
		/// <param name="alignment">UI text alignment.</param>
		internal static GravityFlags ToHorizontalGravityFlags(this Xamarin.Forms.TextAlignment alignment)
		{
			switch (alignment)
			{
				case Xamarin.Forms.TextAlignment.Center:
					return GravityFlags.CenterHorizontal;
				case Xamarin.Forms.TextAlignment.End:
					return GravityFlags.End;
				default:
					return GravityFlags.Start;
			}
		}

		/// <summary>
		/// Map UI text alignment to Android vertical gravity flags.
		/// </summary>
		/// <returns>Vertical gravity flags.</returns>
		/// <param name="alignment">UI text alignment.</param>
		internal static GravityFlags ToVerticalGravityFlags(this Xamarin.Forms.TextAlignment alignment)
		{
			// On the vertical axis Start means top and End means bottom; any other value centers.
			switch (alignment)
			{
				case Xamarin.Forms.TextAlignment.Start:
					return GravityFlags.Top;
				case Xamarin.Forms.TextAlignment.End:
					return GravityFlags.Bottom;
				default:
					return GravityFlags.CenterVertical;
			}
		}

		#endregion
	}
}
