/*
 * Sums any number of added sources into one continuous float stream, each source with its own
 * volume. Read first zeroes the requested region of the output. It then has each source fill a
 * shared scratch buffer, and adds those samples scaled by that source's volume. A source that
 * returns fewer samples than asked is mixed one last time and then dropped. Read always reports
 * the full count, so with no sources the output is silence and never ends.
 */
using CSCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalteTor.Audio
{
    /// <summary>
    /// A simple mixer that mixes different <see cref="ISampleSource"/> by using <see cref="AddSource"/> and 
    /// one single <see cref="ISampleSource"/> object that represents the mixed output.
    /// </summary>
    public class SimpleMixer: ISampleSource
    {
        private readonly WaveFormat _waveFormat;
        /// <summary>
        /// Scratch buffer reused across Read calls. CheckBuffer hands back an array that can hold
        /// count samples.
        /// </summary>
        private float[] sourceBuffer;

        /// <summary>
        /// Each entry pairs a source with the factor by which its samples are multiplied.
        /// </summary>
        private readonly List<Tuple<ISampleSource, float>> _sampleSources = new List<Tuple<ISampleSource, float>>();
        /// <summary>
        /// Guards the source list, because AddSource and Read may run on different threads.
        /// </summary>
        private readonly object _lockObj = new object();

        private long _position;

        public SimpleMixer(int channelCount, int sampleRate)
        {
            if (channelCount < 1)
                throw new ArgumentOutOfRangeException("channelCount");
            if (sampleRate < 1)
                throw new ArgumentOutOfRangeException("sampleRate");
            // The output is 32-bit IEEE float, matching the float samples the sources produce.
            _waveFormat = new WaveFormat(sampleRate, 32, channelCount, AudioEncoding.IeeeFloat);
        }

        /// <summary>
        /// Adds a new <see cref="ISampleSource"/> to the mixer.
        /// </summary>
        /// <param name="source">New <see cref="ISampleSource"/>.</param>
        public void AddSource(ISampleSource source, float volume)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            // Only channel count and rate are compared. No resampling or remixing happens here, so
            // mismatched sources are rejected.
            if (source.WaveFormat.Channels != WaveFormat.Channels || source.WaveFormat.SampleRate != WaveFormat.SampleRate)
                throw new ArgumentException("Invalid format.", "source");

            lock (_lockObj)
            {
                _sampleSources.Add(new Tuple<ISampleSource, float>(source, volume));
            }
        }

        public int Read(float[] buffer, int offset, int count)
        {
            _position += count;

            sourceBuffer = sourceBuffer.CheckBuffer(count);
            // The loop below adds into buffer with +=, so the region must start at zero.
            Array.Clear(buffer, offset, count);

            lock (_lockObj)
            {
                // Runs backwards so that RemoveAt(i) only shifts entries that were already
                // visited.
                for (int i = _sampleSources.Count - 1; i >= 0; i--)
                {
                    var source = _sampleSources[i];
                    var read = source.Item1.Read(sourceBuffer, 0, count);

                    int o = offset;
                    float vol = source.Item2;
                    for (int k = 0; k < read; k++)
                    {
                        // For example, volume 0.5 and a source sample of 0.8 add 0.4 to the output
                        // sample.
                        buffer[o++] += sourceBuffer[k] * vol;
                    }

                    // A short read means the source is exhausted. For example, with 100 samples
                    // left and a count of 256, those 100 are mixed and the source is then removed.
                    if (read < count)
                    {
                        _sampleSources.RemoveAt(i);
                    }
                }
            }

            // Reports count even when nothing was mixed, so the playback device never sees end of
            // stream.
            return count;
        }

        public bool CanSeek
        {
            get { return false; }
        }

        public WaveFormat WaveFormat
        {
            get { return _waveFormat; }
        }

        public long Position
        {
            get
            {
                return 0;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public long Length
        {
            get
            {
                return 1133110;
            }
        }

        public void Dispose()
        {
            lock (_lockObj)
            {
                // Iterates a copy because removing from a List while enumerating it throws.
                foreach (var source in _sampleSources.ToArray())
                {
                    source.Item1.Dispose();
                    _sampleSources.Remove(source);
                }
            }
        }
    }
}
