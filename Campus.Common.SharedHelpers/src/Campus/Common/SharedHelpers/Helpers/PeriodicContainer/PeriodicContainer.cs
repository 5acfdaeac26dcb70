/*
 * Holds periodic actions so that their owner can pause, restart and dispose them together.
 * Register wraps the work in a PeriodicTask timer inside a PeriodicAction, keeps it in the list
 * and starts it when autorun is set. Suspend and Resume pass through to every kept action, and
 * each action runs its timer only while it is enabled and not suspended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Campus.Common.SharedHelpers.Helpers.PeriodicContainer
{
    /// <summary>
    /// Keeps the registered periodic actions; Suspend stops them all, Resume restarts those that were
    /// enabled.
    /// </summary>
    public class PeriodicContainer : IPeriodicContainer
    {
        private readonly List<PeriodicAction> actions = new List<PeriodicAction>();
        private readonly object sync = new object();

        public IPeriodicAction Register(TimeSpan interval, Func<Task> action, bool autorun = true, bool performOnMainThread = false)
        {
            var periodic = new PeriodicAction(new PeriodicTask(interval, action, performOnMainThread));
            lock (sync)
            {
                actions.Add(periodic);
            }

            periodic.Reset(autorun);
            return periodic;
        }

        /// <summary>
        /// Wraps synchronous work as a task that has already completed.
        /// </summary>
        public IPeriodicAction Register(TimeSpan interval, Action action, bool autorun = true, bool performOnMainThread = false)
            => Register(interval, () => { action(); return Task.CompletedTask; }, autorun, performOnMainThread);

        public void Suspend()
        {
            lock (sync) actions.ForEach(x => x.Suspend());
        }

        public void Resume()
        {
            lock (sync) actions.ForEach(x => x.Resume());
        }

        public void Dispose()
        {
            lock (sync)
            {
                actions.ForEach(x => x.Dispose());
                // Cleared so that later Suspend or Resume calls reach no disposed action.
                actions.Clear();
            }
        }
    }
}
