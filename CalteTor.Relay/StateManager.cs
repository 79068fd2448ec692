/*
 * Turns race state and timing events into relay patterns on eight channels through a
 * RelayController. OnHeatInfo picks a pattern for each new state and records it, and OnHeatTime
 * then refines the pattern for that state as time passes; narration of a fastest lap pulses
 * channel 6. Patterns that begin with Reset replace every channel, while the rest change only the
 * channels they set.
 */
namespace CalteTor.Relay
{
    class StateManager
    {
        private RelayController _controller;

        private HeatState _currentState;
        /// <summary>
        /// Cleared by the pre-race states and set after RACE_START or RACE_RUNNING, so the
        /// two-second channel 7 pulse in RaceStart fires only on the first of those.
        /// </summary>
        private bool hornPlayed;

        public StateManager(IRelayBoard board)
        {
            _controller = new RelayController(8, board);
        }

        internal void OnHeatInfo(Core.HeatInfo heatState)
        {
            Log.Trace(heatState.state.ToString(), LogSection._HEAP);
            switch (heatState.state)
            {
                case HeatState.HEAT_INFO:
                case HeatState.RACE_START_TEST:
                    {
                        hornPlayed = false;
                        Red3();
                        break;
                    }
                case HeatState.RACE_START_PREPARE:
                    {
                        hornPlayed = false;
                        break;
                    }
                case HeatState.RACE_START:
                    {
                        RaceStart();
                        hornPlayed = true;
                        break;
                    }
                case HeatState.RACE_RUNNING:
                    {
                        RaceStart();
                        hornPlayed = true;
                        break;
                    }
                case HeatState.RACE_LAST_LAP:
                    {
                        LastLap();
                        break;
                    }
                case HeatState.RACE_STOP:
                    {
                        RaceStop();
                        break;
                    }
            }
            // Recorded after the switch so OnHeatTime knows which state its timings belong to;
            // states not listed keep the relays as they were.
            _currentState = heatState.state;
        }

        internal void OnHeatTime(EverTime stateRemaining, EverTime heatElapsed, EverTime heatTotal)
        {
            switch (_currentState)
            {
                case HeatState.RACE_START_PREPARE:
                    {
                        // Every call rebuilds the pattern, but Apply writes only when the mask
                        // changes: 12 s left gives channels 0–2, 8 s gives channels 1–2, and 3 s
                        // gives channel 2.
                        if (stateRemaining <= EverTime.FromSeconds(5))
                            Red1();
                        else if (stateRemaining <= EverTime.FromSeconds(10))
                            Red2();
                        else
                            Red3();
                        break;
                    }
                case HeatState.RACE_RUNNING:
                    {
                        // Integer thirds of the heat: with heatTotal.MS 300000, 90000 left gives
                        // Green1 and 150000 gives Green2; above 200000 the RaceStart pattern
                        // stays.
                        if (stateRemaining.MS <= heatTotal.MS / 3)
                            Green1();
                        else if (stateRemaining.MS <= (heatTotal.MS / 3) * 2)
                            Green2();
                        break;
                    }
            }
        }

        internal void OnNarration(Core.NarrationInfo info)
        {
            // Exact type match, so types derived from FastestLap do not count.
            if (info.GetType() == typeof(Narrator.FastestLap))
                FastestLap();
        }

        internal void Shutdown()
        {
            // Writes an all-off mask, unless the board already holds zero.
            _controller.Reset();
            _controller.Apply();
        }

        private void Red3()
        {
            _controller.Reset();

            _controller.SetChannel(0, true);
            _controller.SetChannel(1, true);
            _controller.SetChannel(2, true);
            _controller.Apply();
        }

        private void Red2()
        {
            _controller.Reset();

            _controller.SetChannel(1, true);
            _controller.SetChannel(2, true);
            _controller.Apply();
        }

        private void Red1()
        {
            _controller.Reset();

            _controller.SetChannel(2, true);
            _controller.Apply();
        }

        private void RaceStart()
        {
            _controller.Reset();

            _controller.SetChannel(3, true);
            _controller.SetChannel(4, true);
            _controller.SetChannel(5, true);
            if (!hornPlayed)
                _controller.SetChannel(7, true, 2000);
            _controller.Apply();
        }

        private void Green2()
        {
            _controller.SetChannel(3, false);
            _controller.SetChannel(4, true);
            _controller.SetChannel(5, true);
            _controller.Apply();
        }

        private void Green1()
        {
            _controller.SetChannel(3, false);
            _controller.SetChannel(4, false);
            _controller.SetChannel(5, true);
            _controller.Apply();
        }

        private void LastLap()
        {
            // No end time, so channels 3–5 keep blinking every 500 ms until a later Reset or
            // SetChannel replaces them.
            _controller.SetChannel(3, true, 0, 500);
            _controller.SetChannel(4, true, 0, 500);
            _controller.SetChannel(5, true, 0, 500);
            _controller.Apply();
        }

        private void RaceStop()
        {
            Red3();
            // Channel 7 toggles about every 166 ms for a second, then is left off once the last
            // period ends.
            _controller.SetChannel(7, true, 1000, 166);
            _controller.Apply();
        }

        private void Blue()
        {
            _controller.SetChannel(6, true, 1000);
            _controller.Apply();
        }

        private void FastestLap()
        {
            SignalOK();
        }

        private void SignalOK()
        {
            _controller.SetChannel(6, true, 1000);
            _controller.Apply();
        }

        private void SignalLow()
        {
            // Like SignalOK, but channel 6 also blinks every 250 ms during its second.
            _controller.SetChannel(6, true, 1000, 250);
            _controller.Apply();
        }
    }
}
