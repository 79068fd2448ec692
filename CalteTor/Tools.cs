using System.Diagnostics;

namespace CalteTor
{
    public static class Tools
    {
        /// <summary>
        /// Milliseconds of a monotonic clock, for measuring intervals.
        /// </summary>
        public static long GetSysTimeMS() => Stopwatch.GetTimestamp() / (Stopwatch.Frequency / 1000);
    }
}
