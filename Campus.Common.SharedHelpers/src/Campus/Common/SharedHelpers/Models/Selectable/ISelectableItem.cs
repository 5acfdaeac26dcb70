namespace Campus.Common.SharedHelpers.Models.Selectable
{
    /// <summary>
    /// Basic interface to provide item that should be available to be selected.
    /// </summary>
    public interface ISelectableItem
    {
        /// <summary>
        /// Text will be used on selectioon page.
        /// </summary>
        string Value { get; }
    }
}
