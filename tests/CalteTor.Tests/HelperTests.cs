/*
 * Pins Helper's race-order arithmetic. IsLapped gives the number of whole laps by which one car
 * leads another, and the sign shows which car leads. OrderPositionsForReading sorts the car
 * furthest on first.
 */
using CalteTor;
using Xunit;

namespace CalteTor.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Fourth row: five laps against three at the same sector 2, but the first car got there at
        /// 900 against 800, so its second lap is not complete and the result is 1. With equal times
        /// (fifth row) the result is 2.
        /// </summary>
        [Theory]
        [InlineData(5, 1, 0, 5, 2, 0, 0)]
        [InlineData(5, 1, 0, 3, 2, 0, 1)]
        [InlineData(5, 3, 0, 3, 2, 0, 2)]
        [InlineData(5, 2, 900, 3, 2, 800, 1)]
        [InlineData(5, 2, 800, 3, 2, 800, 2)]
        [InlineData(3, 2, 0, 5, 3, 0, -2)]
        public void IsLappedCountsWholeLapsBySectorThenTime(int laps1, int sector1, int time1, int laps2, int sector2, int time2, int expected)
        {
            // Last row: the second car leads by two whole laps (five laps at sector 3 against
            // three at sector 2), which gives -2.
            Assert.Equal(expected, Helper.IsLapped(laps1, sector1, time1, laps2, sector2, time2));
        }

        [Fact]
        public void OrderPositionsForReadingPutsLeadersFirst()
        {
            var a = new SectorLaps { laps = 4, sector = 1, time = 500 };
            var b = new SectorLaps { laps = 4, sector = 2, time = 900 };
            var c = new SectorLaps { laps = 4, sector = 2, time = 700 };
            var d = new SectorLaps { laps = 5, sector = 0, time = 999 };
            var list = new System.Collections.Generic.List<SectorLaps> { a, b, c, d };

            // The order is more laps first, then the higher sector, then the earlier time. So d
            // leads on laps, c beats b at sector 2 with 700 against 900, and a trails on sector.
            list.Sort(Helper.OrderPositionsForReading);

            Assert.Equal(new[] { d, c, b, a }, list);
            // Equal laps, sector and time compare as 0, so the unstable List.Sort keeps no fixed
            // order among such ties.
            Assert.Equal(0, Helper.OrderPositionsForReading(a, new SectorLaps { laps = 4, sector = 1, time = 500 }));
        }
    }
}
