namespace SylaLia.V2.Views.Layouts
{
    /// <summary>
    /// The RootLayout layer a compensation is made for.
    /// </summary>
    public enum LayoutLevel
    {
        Main,
        Fabs,
        Overlays
    }
}
