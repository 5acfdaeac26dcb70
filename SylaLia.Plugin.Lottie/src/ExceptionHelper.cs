/*
 * Builds the exceptions that source validation and unsupported sources throw; each property read
 * creates a new instance.
 */
using System;

namespace SylaLia.Plugin.Lottie
{
    internal static class ExceptionHelper
    {
        internal static Exception EmptySourceValue =>
            new ArgumentException("LottieSource Value can't be empty or null", nameof(LottieSource));

        internal static Exception InvalidWidthOrHeight =>
            new ArgumentException("LottieSource Width and Height must be > 0", nameof(LottieSource));

        /// <summary>
        /// The message names the runtime type of source, so source must not be null.
        /// </summary>
        internal static Exception SourceNotSupported(object source) =>
            new NotImplementedException($"LottieView does not support {source.GetType().FullName}");
    }
}
