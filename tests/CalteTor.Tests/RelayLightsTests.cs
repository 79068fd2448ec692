/*
 * Drives a relay StateManager with heat states, heat times and narrations, then checks which bytes
 * it wrote to a fake board and when. Lights runs the manager on a thread of its own inside a WPF
 * dispatcher loop. Each call is posted to that dispatcher, and the test waits up to two seconds
 * for it to finish. RecordingBoard stamps every SetPort value with the milliseconds since it was
 * created. Step notes the board's count and clock before a step, so a test looks only at what that
 * step wrote and how long after it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using CalteTor.Relay;
using Xunit;

namespace CalteTor.Tests
{
    public class RelayLightsTests
    {
        /// <summary>
        /// Open and Shutdown do nothing, so only port writes are recorded.
        /// </summary>
        sealed class RecordingBoard : IRelayBoard
        {
            readonly Stopwatch _clock = Stopwatch.StartNew();
            /// <summary>
            /// Each entry is the milliseconds since creation and the value written. SetPort runs on
            /// the lights thread while the test thread reads, hence the locks.
            /// </summary>
            readonly List<Tuple<long, int>> _ports = new List<Tuple<long, int>>();

            public void SetPort(int status) { lock (_ports) _ports.Add(Tuple.Create(_clock.ElapsedMilliseconds, status)); }
            public void Open(string name) { }
            public void Shutdown() { }

            public int Count { get { lock (_ports) return _ports.Count; } }
            public long Now => _clock.ElapsedMilliseconds;
            /// <summary>
            /// Returns a copy, so the test can inspect it while timed writes keep arriving.
            /// </summary>
            public List<Tuple<long, int>> Since(int index) { lock (_ports) return _ports.Skip(index).ToList(); }
        }

        /// <summary>
        /// A StateManager on its own thread running the dispatcher loop, as RelayManager does.
        /// </summary>
        sealed class Lights : IDisposable
        {
            public readonly RecordingBoard Board = new RecordingBoard();
            readonly Thread _thread;
            Dispatcher _dispatcher;
            StateManager _manager;

            /// <summary>
            /// The dispatcher and manager must be created on the new thread, so the constructor
            /// waits on ready before returning. Dispatcher.Run then keeps that thread processing
            /// posted work until Dispose ends it.
            /// </summary>
            public Lights()
            {
                var ready = new ManualResetEventSlim();
                _thread = new Thread(() =>
                {
                    _dispatcher = Dispatcher.CurrentDispatcher;
                    _manager = new StateManager(Board);
                    ready.Set();
                    Dispatcher.Run();
                });
                _thread.Start();
                ready.Wait();
            }

            public void Run(Action<StateManager> action)
            {
                var done = new ManualResetEventSlim();
                // The action runs on the lights thread and then sets done. The two-second wait
                // turns a hang into a failed assertion.
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { action(_manager); done.Set(); }));
                Assert.True(done.Wait(2000));
            }

            public void Heat(HeatState state) => Run(m => m.OnHeatInfo(new Core.HeatInfo { state = state }));
            /// <summary>
            /// Time(12000, 300000) passes remaining 12000, elapsed 288000 and total 300000.
            /// </summary>
            public void Time(long remaining, long total) => Run(m => m.OnHeatTime(new EverTime(remaining), new EverTime(total - remaining), new EverTime(total)));

            public void Dispose()
            {
                // ExitAllFrames acts on the current thread's dispatcher, so it is posted to the
                // lights thread instead of being called here. Join then waits for Dispatcher.Run
                // to return.
                _dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(Dispatcher.ExitAllFrames));
                _thread.Join();
            }
        }

        static int[] Values(List<Tuple<long, int>> ports) => ports.Select(p => p.Item2).ToArray();

        [Fact]
        public void RedsCountDownBeforeTheStart()
        {
            using (var lights = new Lights())
            {
                lights.Heat(HeatState.RACE_START_PREPARE);
                lights.Time(12000, 300000);
                lights.Time(11000, 300000);
                lights.Time(10000, 300000);
                lights.Time(5000, 300000);
                lights.Heat(HeatState.HEAT_INFO);

                // Six calls give four writes. The low three bits clear one at a time (0x07, 0x06,
                // 0x04), and the last write sets all three again.
                Assert.Equal(new[] { 0x07, 0x06, 0x04, 0x07 }, Values(lights.Board.Since(0)));
            }
        }

        /// <summary>
        /// The index of the first entry that one step wrote, and the board time when it ran.
        /// </summary>
        static int Step(Lights lights, Action step, out long at)
        {
            // The count is read before the step runs, so Since(index) returns only what the step,
            // and any delayed write it causes, put on the board.
            int index = lights.Board.Count;
            at = lights.Board.Now;
            step();
            return index;
        }

        [Fact]
        public void RaceLightsFollowTheHeat()
        {
            using (var lights = new Lights())
            {
                var board = lights.Board;
                int start = Step(lights, () => lights.Heat(HeatState.RACE_START), out long startAt);
                // The sleep leaves time for the delayed write. Bit 0x80 is set at the start and
                // cleared about two seconds later, within 1900 to 2400 ms.
                Thread.Sleep(2500);
                var horn = board.Since(start);
                Assert.Equal(new[] { 0xB8, 0x38 }, Values(horn));
                Assert.InRange(horn[1].Item1 - startAt, 1900, 2400);

                int running = Step(lights, () =>
                {
                    lights.Heat(HeatState.RACE_RUNNING);
                    lights.Time(250000, 300000);
                    lights.Time(200000, 300000);
                    lights.Time(100000, 300000);
                }, out _);
                // Four calls give two writes, 0x30 then 0x20, each clearing one more of the bits
                // 0x38 set by the start.
                Assert.Equal(new[] { 0x30, 0x20 }, Values(board.Since(running)));

                int lastLap = Step(lights, () => lights.Heat(HeatState.RACE_LAST_LAP), out _);
                Thread.Sleep(1300);
                var flashing = Values(board.Since(lastLap));
                // The last lap alternates between 0x38 and 0x00, beginning with 0x38. In 1.3 s at
                // least three writes must occur, and no other value may appear.
                Assert.Equal(new[] { 0x38, 0x00, 0x38 }, flashing.Take(3));
                Assert.All(flashing, v => Assert.Contains(v, new[] { 0x38, 0x00 }));

                int stop = Step(lights, () => lights.Heat(HeatState.RACE_STOP), out long stopAt);
                Thread.Sleep(1500);
                var pulses = board.Since(stop);
                var values = Values(pulses);
                Assert.Equal(new[] { 0x07, 0x87, 0x07, 0x87 }, values.Take(4));
                Assert.Equal(0x07, values.Last());
                // Each neighbouring pair differing by exactly 0x80 means the stop only pulses that
                // bit over 0x07. The last write, 0x07, must fall 900 to 1400 ms after the stop.
                Assert.All(values.Zip(values.Skip(1), (a, b) => a ^ b), d => Assert.Equal(0x80, d));
                Assert.InRange(pulses.Last().Item1 - stopAt, 900, 1400);
            }
        }

        [Fact]
        public void FastestLapLightsBlueForASecond()
        {
            using (var lights = new Lights())
            {
                lights.Heat(HeatState.HEAT_INFO);
                // The plain narration runs before the step is marked, so only FastestLap's writes
                // are examined.
                lights.Run(m => m.OnNarration(new Core.NarrationInfo()));
                int fastest = Step(lights, () => lights.Run(m => m.OnNarration(new Narrator.FastestLap())), out long at);
                Thread.Sleep(1400);

                var blue = lights.Board.Since(fastest);
                // Bit 0x40 is set over the 0x07 already shown and cleared about a second later,
                // within 900 to 1300 ms.
                Assert.Equal(new[] { 0x47, 0x07 }, Values(blue));
                Assert.InRange(blue[1].Item1 - at, 900, 1300);
            }
        }
    }
}
