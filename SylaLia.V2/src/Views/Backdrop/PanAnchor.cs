namespace SylaLia.V2.Views.Backdrop
{
    /// <summary>
    /// A resting height of a front layer. A struct, so FirstOrDefault over anchors gives the
    /// default anchor rather than null.
    /// </summary>
    public struct PanAnchor
    {
        public double Value { get; set; }

        /// <summary>
        /// Value is the visible height of the layer rather than its translation.
        /// </summary>
        public bool IsLayoutHeight { get; set; }

        /// <summary>
        /// The anchor the layer takes when the page appears.
        /// </summary>
        public bool Appearing { get; set; }

        /// <summary>
        /// The layer's TranslationY for this anchor.
        /// </summary>
        public double Y => IsLayoutHeight ? LayoutEx.HeightTopSafe - Value : Value;
    }
}
