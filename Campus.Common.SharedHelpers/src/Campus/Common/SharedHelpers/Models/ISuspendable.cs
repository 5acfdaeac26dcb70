namespace Campus.Common.SharedHelpers.Models
{
    /// <summary>
    /// Interface to implement in order to provide ability to suspend and resume execution of a working item.
    /// </summary>
    public interface ISuspendable
    {
        /// <summary>
        /// Pauses the work item until Resume is called.
        /// </summary>
        public void Suspend();

        /// <summary>
        /// Continues work that Suspend paused.
        /// </summary>
        public void Resume();
    }
}
