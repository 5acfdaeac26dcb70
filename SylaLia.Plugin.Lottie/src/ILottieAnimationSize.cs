// Missing from the tree, written from its callers (LottieView, and SylaLia.V2's LoadingView and
// CombinedLoadingAnimation): an animation view whose size can be set.
namespace SylaLia.Plugin.Lottie
{
    public interface ILottieAnimationSize
    {
        double Size { set; }
    }
}
