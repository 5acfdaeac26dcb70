// This machine's stand-in for the Android half of the Lottie plugin's start-up (Platform.cs): there is no activity to
// draw in and no renderer, so a LottieView is laid out like any view and draws nothing; Init only records that the
// start has run it.
namespace SylaLia.Plugin.Lottie
{
    public static class Platform
    {
        internal static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
        }
    }
}
