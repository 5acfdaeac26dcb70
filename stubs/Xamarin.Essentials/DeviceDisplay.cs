// Stand-in for Xamarin.Essentials.DeviceDisplay: the phone screen that EssentialsHost.Display describes.
using Xamarin.Essentials.Host;

namespace Xamarin.Essentials
{
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density)
        {
            Width = width;
            Height = height;
            Density = density;
        }

        /// <summary>Pixels.</summary>
        public double Width { get; }

        /// <summary>Pixels.</summary>
        public double Height { get; }

        /// <summary>Pixels per unit.</summary>
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => EssentialsHost.Display;
    }
}
