// Stand-in for CSCore's WASAPI output (see Sources.cs). The sound card is not rebuilt: Play pulls
// the initialized source on a background thread at real-time pace, one latency-sized block at a
// time, and discards the data.
using System;
using System.Diagnostics;
using System.Threading;
using CSCore.CoreAudioAPI;

namespace CSCore.SoundOut
{
    public enum PlaybackState
    {
        Stopped,
        Playing
    }

    public enum StreamRoutingOptions
    {
        All = 7
    }

    public class WasapiOut : IDisposable
    {
        readonly int _latency;
        IWaveSource _source;
        Thread _thread;
        volatile bool _stop;

        /// <summary>
        /// eventSync and shareMode are ignored in this stub; CSCore uses them to set up the audio
        /// client.
        /// </summary>
        public WasapiOut(bool eventSync, AudioClientShareMode shareMode, int latency)
        {
            _latency = latency;
        }

        public StreamRoutingOptions StreamRoutingOptions { get; set; }
        /// <summary>
        /// Device is stored but never used here, while CSCore plays to the chosen device.
        /// </summary>
        public MMDevice Device { get; set; }
        public PlaybackState PlaybackState { get; private set; }

        public void Initialize(IWaveSource source)
        {
            _source = source;
        }

        public void Play()
        {
            if (PlaybackState == PlaybackState.Playing)
                return;
            _stop = false;
            _thread = new Thread(Pull) { IsBackground = true, Name = "WasapiOut" };
            PlaybackState = PlaybackState.Playing;
            _thread.Start();
        }

        void Pull()
        {
            var format = _source.WaveFormat;
            int frames = format.SampleRate * _latency / 1000;
            var block = new byte[frames * format.BlockAlign];
            var clock = Stopwatch.StartNew();
            long played = 0;
            while (!_stop)
            {
                _source.Read(block, 0, block.Length);
                played += frames;
                long ahead = played * 1000 / format.SampleRate - clock.ElapsedMilliseconds;
                Thread.Sleep((int)Math.Max(ahead, 1));
            }
        }

        public void Stop()
        {
            _stop = true;
            _thread?.Join();
            PlaybackState = PlaybackState.Stopped;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
