/*
 * Measures the image against its width constraint only. The height constraint is replaced by
 * infinity, so the available height never limits the size the image requests.
 */
using Xamarin.Forms;

namespace SylaLia.V2.Views.Controls
{
    public class CustomImage : Image
    {
        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            return base.OnMeasure(widthConstraint, double.PositiveInfinity);
        }

        protected override SizeRequest OnSizeRequest(double widthConstraint, double heightConstraint)
        {
            return base.OnSizeRequest(widthConstraint, heightConstraint);
        }
    }
}
