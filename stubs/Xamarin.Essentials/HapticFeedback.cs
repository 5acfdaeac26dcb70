// Stand-in for Xamarin.Essentials.HapticFeedback: this machine has no vibration motor, so a click is felt by no one
// and nothing is done.
namespace Xamarin.Essentials
{
    public enum HapticFeedbackType
    {
        Click = 0,
    }

    public static class HapticFeedback
    {
        public static void Perform(HapticFeedbackType type = HapticFeedbackType.Click)
        {
        }
    }
}
