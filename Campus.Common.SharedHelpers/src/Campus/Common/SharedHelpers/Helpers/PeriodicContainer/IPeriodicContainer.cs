using System;
using System.Threading.Tasks;
using Campus.Common.SharedHelpers.Models;

namespace Campus.Common.SharedHelpers.Helpers.PeriodicContainer
{
    /// <summary>
    /// Periodic action container, use it if you want to periodically execute some action or multiple actions in the background.
    /// </summary>
    public interface IPeriodicContainer : IDisposable, ISuspendable
    {
        /// <summary>
        /// Registers async action that should be periodically executed on specfied interval
        /// </summary>
        IPeriodicAction Register(TimeSpan interval, Func<Task> action, bool autorun = true, bool performOnMainThread = false);

        /// <summary>
        /// Registers sync action that should be periodically executed on specfied interval
        /// </summary>
        IPeriodicAction Register(TimeSpan interval, Action action, bool autorun = true, bool performOnMainThread = false);
    }
}
