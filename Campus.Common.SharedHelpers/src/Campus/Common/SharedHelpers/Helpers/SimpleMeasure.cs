using System.Diagnostics;

namespace Campus.Common.SharedHelpers.Helpers
{
    /// <summary>
    /// A named stopwatch: Dump writes the time since the last Restart with a label to the debug output.
    /// </summary>
    public class SimpleMeasure
    {
        private readonly string name;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public SimpleMeasure(string name = null) => this.name = name;

        public SimpleMeasure Dump(string label)
        {
            Debug.WriteLine($"[{name ?? nameof(SimpleMeasure)}] {label}: {stopwatch.ElapsedMilliseconds} ms");
            return this;
        }

        public void Restart() => stopwatch.Restart();
    }
}
