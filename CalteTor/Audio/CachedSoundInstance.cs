/*
 * Plays a sample array once from start to end. The array is shared with CachedSound, and each
 * instance keeps its own read position, so the mixer can play the same decoded cue several times
 * at once.
 */
using CSCore;
using System;
using System.Linq;

namespace CalteTor.Audio
{
    class CachedSoundInstance : ISampleSource
    {
        private float[] _buffer;
        private WaveFormat _waveFormat;
        /// <summary>
        /// Index into _buffer of the next sample to copy.
        /// </summary>
        private long _position;

        public CachedSoundInstance(float[] buffer, WaveFormat waveFormat)
        {
            _buffer = buffer;
            _waveFormat = waveFormat;
        }

        public int Read(float[] buffer, int offset, int count)
        {
            if (count == 0 || _position >= _buffer.Length)
            {
                return 0;
            }

            // Near the end this copies only what is left. With 1000 samples, position 900 and
            // count 256, it copies 100 and moves to 1000, and the next call returns 0.
            int samples = (int)Math.Min(count, _buffer.Length - _position);

            Array.Copy(_buffer, _position, buffer, offset, samples);
            _position += samples;
            return samples;
        }

        public bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public WaveFormat WaveFormat
        {
            get
            {
                return _waveFormat;
            }
        }

        public long Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
            }
        }

        public long Length
        {
            get
            {
                return _buffer.Length;
            }
        }

        /// <summary>
        /// Releases nothing, because the buffer belongs to CachedSound.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
