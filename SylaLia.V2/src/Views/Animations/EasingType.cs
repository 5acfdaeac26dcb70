namespace SylaLia.V2.Views.Animations
{
    /// <summary>
    /// The easings AnimationsEx.ToEasing maps onto Xamarin.Forms ones.
    /// </summary>
    public enum EasingType
    {
        BounceIn,
        BounceOut,
        CubicIn,
        CubicInOut,
        CubicOut,
        Linear,
        SinIn,
        SinInOut,
        SinOut,
        SpringIn,
        SpringOut
    }
}
