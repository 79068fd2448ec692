/*
 * Compares race standings, where each entry is a lap count, a sector number and a time.
 */
namespace CalteTor
{
    /// <summary>
    /// helper structure
    /// </summary>
    public class SectorLaps
    {
        /// <summary>
        /// lap number
        /// </summary>
        public int laps;
        /// <summary>
        /// sector number
        /// </summary>
        public int sector;
        /// <summary>
        /// time
        /// </summary>
        public int time;
    };

    public static class Helper
    {
        /// <summary>
        /// Returns how many laps entry 1 leads entry 2 (negative if it trails). Example: laps 5 in
        /// sector 2 against laps 3 in sector 3 gives dLap 1, and the lower sector keeps it at 1.
        /// </summary>
        public static int IsLapped(int laps1, int sector1, int time1, int laps2, int sector2, int time2)
        {
            if (laps1 == laps2) return 0;

            // Swapping the arguments and negating the result keeps laps1 greater than laps2 below.
            if (laps1 < laps2) return -IsLapped(laps2, sector2, time2, laps1, sector1, time1);

            int dLap = laps1 - laps2 - 1;
            if (sector1 < sector2) return dLap;
            if (sector1 > sector2) return dLap + 1;
            // In the same sector, the larger time does not count as a full extra lap.
            if (time1 > time2) return dLap;
            return dLap + 1;
        }

        /// <summary>
        /// Comparer that puts more laps first, then the higher sector, then the lower time.
        /// </summary>
        public static int OrderPositionsForReading(SectorLaps u1, SectorLaps u2)
        {
            if (u1.laps > u2.laps) return -1;
            if (u1.laps < u2.laps) return 1;

            if (u1.sector > u2.sector) return -1;
            if (u1.sector < u2.sector) return 1;

            if (u1.time < u2.time) return -1;
            if (u1.time > u2.time) return 1;

            return 0;
        }
    }
}
