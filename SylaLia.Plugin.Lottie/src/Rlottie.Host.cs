// This machine's stand-in for the Android Rlottie binding (Com.Aghajari.Rlottie) that the shared LottieSource types
// build their animation with: the animation is read from its JSON and kept with its name and size; nothing draws it.
using System;
using System.Text.Json;

namespace Com.Aghajari.Rlottie
{
    internal sealed class AXrLottieDrawable
    {
        internal AXrLottieDrawable(string name, int width, int height, double frameRate, double frames)
        {
            Name = name;
            Width = width;
            Height = height;
            FrameRate = frameRate;
            Frames = frames;
        }

        internal string Name { get; }
        internal int Width { get; }
        internal int Height { get; }
        internal double FrameRate { get; }
        internal double Frames { get; }
    }

    internal static class AXrLottie
    {
        /// <summary>
        /// Reads a Lottie animation: its frame rate ("fr") and in and out points ("ip", "op"). The last two flags
        /// (cache, limit FPS) only matter to a drawing renderer.
        /// </summary>
        internal static AXrLottieDrawable CreateFromJson(string json, string name, int width, int height, bool cache, bool limitFps)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                throw new ArgumentException($"Lottie animation {name} is empty", nameof(json));
            }

            using var document = JsonDocument.Parse(json);
            var root = document.RootElement;
            double Number(string property) =>
                root.TryGetProperty(property, out var value) && value.ValueKind == JsonValueKind.Number ? value.GetDouble() : 0;

            return new AXrLottieDrawable(name, width, height, Number("fr"), Number("op") - Number("ip"));
        }
    }
}
