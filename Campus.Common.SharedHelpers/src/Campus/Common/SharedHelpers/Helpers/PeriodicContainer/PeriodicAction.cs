namespace Campus.Common.SharedHelpers.Helpers.PeriodicContainer
{
    /// <summary>
    /// A registered action: enabled or not, and paused while its container is suspended.
    /// </summary>
    public class PeriodicAction : IPeriodicAction
    {
        private readonly PeriodicTask task;
        private bool enabled;
        private bool suspended;

        public PeriodicAction(PeriodicTask task) => this.task = task;

        public void Reset(bool enabled)
        {
            this.enabled = enabled;
            Apply();
        }

        internal void Suspend()
        {
            suspended = true;
            Apply();
        }

        internal void Resume()
        {
            suspended = false;
            Apply();
        }

        // The first run comes one interval after (re)starting.
        private void Apply()
        {
            if (enabled && !suspended) task.Start();
            else task.Stop();
        }

        public void Dispose()
        {
            enabled = false;
            task.Dispose();
        }
    }
}
