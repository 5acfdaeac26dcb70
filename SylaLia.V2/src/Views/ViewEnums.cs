namespace SylaLia.V2.Views
{
    /// <summary>
    /// Colour of the status bar text: Light on dark pages, Dark on light ones.
    /// </summary>
    public enum StatusBarTone
    {
        Light,
        Dark
    }

    public enum WebNavigationType
    {
        Navigating,
        Navigated,
        Faulted,
        UserDismiss
    }
}
