using SylaLia.V2.Models;
using SylaLia.V2.Models.Classroom;

namespace SylaLia.V2
{
    public static class AppStateEx
    {
        /// <summary>
        /// The app is in the foreground, in a single or a split window.
        /// </summary>
        public static bool IsActive(this AppState state)
            => state == AppState.Active || state == AppState.SwitchedToMultiWindow || state == AppState.SwitchedToSingleWindow;

        /// <summary>
        /// Leaving the app is reported at once, before the app may be stopped.
        /// </summary>
        public static bool DoNotThrottle(this AppState state)
            => state == AppState.Terminated || state == AppState.Suspended || state == AppState.Background;

        /// <summary>
        /// AppState 1 to 8 lines up with TrackerEventType AppTerminated (10) to SwitchToSingleWindow (17).
        /// </summary>
        public static TrackerEventType ToEventType(this AppState state)
            => state >= AppState.Terminated && state <= AppState.SwitchedToSingleWindow
                ? (TrackerEventType)((int)state + 9)
                : TrackerEventType.Unknown;
    }
}
