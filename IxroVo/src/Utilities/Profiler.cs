using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace IxroVo.Utilities
{
    /// <summary>
    /// Used to mark time points during application lifecycle.
    /// </summary>
    public static class Profiler
    {
        /// <summary>
        /// Marks a key point in time.
        /// </summary>
        /// <param name="marker">The name of the timing point.</param>
        public static void Mark( string marker )
        {
        }

        /// <summary>
        /// Gets all the established timings.
        /// </summary>
        public static ConcurrentDictionary<string, long> Timings { get; private set; } = new ConcurrentDictionary<string, long>();

        /// <summary>
        /// Gets the results of the timings.
        /// </summary>
        public static string Results
        {
            get
            {
                var sb = new StringBuilder();
                long prevTime = 0;
                // Entries are ordered by raw Stopwatch ticks, so the output follows the order in
                // which the marks occurred.
                foreach ( var timing in Timings.OrderBy( t => t.Value ) )
                {
                    // Ticks are converted to milliseconds. For example, 25,000,000 ticks at a
                    // frequency of 10,000,000 is 2500ms. Each duration is the gap from the
                    // previous entry, and the first is measured from zero.
                    var current = timing.Value * 1000 / Stopwatch.Frequency;
                    sb.AppendLine( $"[@{current}ms] {timing.Key} - Duration: {current - prevTime}ms" );
                    prevTime = current;
                }

                return sb.ToString();

            }
        }

        /// <summary>
        /// The timer instance used to measure the marked timings.
        /// </summary>
        private static readonly Stopwatch timer = new Stopwatch();
    }
}
