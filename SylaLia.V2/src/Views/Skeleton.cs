using System.Threading.Tasks;
using Xamarin.Forms;

namespace SylaLia.V2.Views
{
    public class Skeleton : BoxView
    {
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent == null)
            {
                this.AbortAnimation("SkeletonAnimation");
                return;
            }
            // Starts a repeating opacity animation from 0 to 1 over 2 seconds; the finished
            // callback returning true makes it loop until the view is detached.
            Task.Run(() => this.Animate("SkeletonAnimation", (x) => Opacity = x, 16, 2000, Easing.CubicInOut, null, () => true));
        }
    }
}
