using System;
using Campus.Common.SharedHelpers.Models;

namespace Campus.Common.SharedHelpers.Helpers.PeriodicContainer
{
    /// <summary>
    /// Periodic action registered in a periodic container, executed in the background on an interval.
    /// </summary>
    public interface IPeriodicAction : IDisposable
    {
        /// <summary>
        /// Allows you to enable/disable periodic action and reset its state.
        /// </summary>
        /// <param name="enabled">Enable periodic action. Please note initialized action will not execute immiediatly</param>
        void Reset(bool enabled);
    }
}
