namespace SylaLia.V2.Views.Controls
{
    public enum HorizontalSwipeType
    {
        Previous,
        Next
    }

    public delegate void HorizontalSwipeHandler(object sender, HorizontalSwipeEventArgs e);

    /// <summary>
    /// Side of the button the busy indicator takes.
    /// </summary>
    public enum IndicatorPosition
    {
        Left,
        Right
    }
}
