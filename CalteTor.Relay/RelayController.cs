/*
 * Keeps an in-memory bit mask of relay channels and pushes it to an IRelayBoard when it changes.
 * SetChannel sets a bit at once and can add a timed end or a blink interval; a DispatcherTimer
 * then flips or ends those channels and calls Apply on every tick. Callers must call Apply
 * themselves after SetChannel, and because the timer binds to the dispatcher of the constructing
 * thread, all calls must come from that thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace CalteTor.Relay
{
    public class RelayController
    {
        /// <summary>
        /// start, end and last are readings of Tools.GetSysTimeMS; an end or last of 0 means unset.
        /// </summary>
        private class ChannelConfig
        {
            public long start;
            public long end;
            public long interval;
            public long last;
            public bool value;
            public bool currentValue;
        }

        private DispatcherTimer _relayTimer;
        private ChannelConfig[] _channels;
        private int _status;
        private int _lastStatus;
        private IRelayBoard _board;

        private HashSet<int> _timedChannels;
        /// <summary>
        /// Channels that finish are collected here and removed after the loop, since a HashSet
        /// cannot be changed while it is being enumerated.
        /// </summary>
        private List<int> _toRemove;

        private const int TIMER_MARGIN = 20;

        public RelayController(int channels, IRelayBoard board)
        {
            _board = board;
            _channels = new ChannelConfig[channels];
            _relayTimer = new DispatcherTimer(DispatcherPriority.Send);
            _relayTimer.Tick += RelayTimer_Tick;
            _relayTimer.Interval = new EverTime(100);
            _relayTimer.Start();
            for (int i = 0; i < _channels.Length; i++)
            {
                _channels[i] = new ChannelConfig();
            }
            _timedChannels = new HashSet<int>();
            _toRemove = new List<int>();
        }

        private void RelayTimer_Tick(object sender, EventArgs e)
        {
            if (_timedChannels.Count == 0)
                return;
            long now = Tools.GetSysTimeMS();
            foreach (var ch in _timedChannels)
            {
                var config = _channels[ch];
                int b = ChannelToByte(ch);
                // A finished channel is left in its opposite state, so a channel set on ends off.
                // With an interval, it waits until the current blink period is over before ending.
                if (config.end > 0 && now >= config.end)
                {
                    if (config.interval <= 0 || config.last <= 0 || now - config.last >= (config.interval - TIMER_MARGIN))
                    {
                        config.end = 0;
                        config.interval = 0;
                        _status = config.value ? _status & ~b : _status | b;
                        _toRemove.Add(ch);
                    }
                }
                else if (config.interval > 0)
                {
                    if (config.last == 0)
                        config.last = now;
                    // TIMER_MARGIN lets a tick fire a little early, e.g. an interval of 500
                    // toggles once 480 ms have passed.
                    if (now - config.last >= (config.interval - TIMER_MARGIN))
                    {
                        config.last = now;
                        config.currentValue = !config.currentValue;
                        _status = config.currentValue ? _status | b : _status & ~b;
                    }
                }
            }
            if (_toRemove.Count > 0)
            {
                foreach (var ch in _toRemove)
                    _timedChannels.Remove(ch);
                _toRemove.Clear();
            }
            Apply();
        }

        public void Reset()
        {
            // Only stops timing; the channel configs stay, and _lastStatus is kept so the next
            // Apply writes the cleared mask.
            for (int i = 0; i < _channels.Length; i++)
            {
                _timedChannels.Remove(i);
            }
            _status = 0;
        }

        public void SetChannel(int channel, bool value, int time = 0, int interval = 0)
        {
            if (channel >= _channels.Length)
                return;
            var config = _channels[channel];
            config.start = Tools.GetSysTimeMS();
            config.last = 0;
            config.end = time > 0 ? config.start + time : 0;
            config.interval = interval;
            config.value = value;
            config.currentValue = value;
            if (time == 0 && interval == 0)
                _timedChannels.Remove(channel);
            else
                _timedChannels.Add(channel);
            int b = ChannelToByte(channel);
            _status = value ? _status | b : _status & ~b;
        }

        public void Apply()
        {
            // Skips the board write when nothing changed, so repeated ticks and reapplying the
            // same pattern send nothing.
            if (_status != _lastStatus)
            {
                _board.SetPort(_status);
                _lastStatus = _status;
            }
        }

        private int ChannelToByte(int channel)
        {
            return 1 << channel;
        }
    }
}
