using System;
using System.Threading.Tasks;

namespace Campus.Common.SharedHelpers.Helpers
{
    /// <summary>
    /// The first caller starts the action; callers that come while it runs wait for that same run.
    /// </summary>
    public class FirstActsIdlersWaitHandler
    {
        private readonly object sync = new object();
        private Task current;

        public Task Perform(Func<Task> action)
        {
            lock (sync)
            {
                if (current == null || current.IsCompleted)
                {
                    current = action();
                }

                return current;
            }
        }
    }
}
