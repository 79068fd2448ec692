/*
 * Wraps a millisecond count as an immutable value. It can be built from seconds, compared with the
 * two non-strict operators, and converted implicitly to TimeSpan.
 */
using System;

namespace CalteTor
{
    /// <summary>
    /// A race time or duration in milliseconds.
    /// </summary>
    public struct EverTime
    {
        public EverTime(long ms)
        {
            MS = ms;
        }

        public long MS { get; }

        /// <summary>
        /// Seconds are scaled by 1000, so FromSeconds(5) gives MS 5000.
        /// </summary>
        public static EverTime FromSeconds(long seconds) => new EverTime(seconds * 1000);

        public static bool operator <=(EverTime a, EverTime b) => a.MS <= b.MS;
        public static bool operator >=(EverTime a, EverTime b) => a.MS >= b.MS;

        public static implicit operator TimeSpan(EverTime time) => TimeSpan.FromMilliseconds(time.MS);
    }
}
