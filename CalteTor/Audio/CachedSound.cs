using CSCore;
using CSCore.Codecs.WAV;
using CSCore.Streams.SampleConverter;
using System.IO;

namespace CalteTor.Audio
{
    public class CachedSound
    {
        private float[] _buffer;
        private WaveFormat _format;

        /// <summary>
        /// Decodes the whole WAV stream into memory as float samples.
        /// </summary>
        public CachedSound(Stream stream, int rate)
        {
            using (WaveFileReader reader = new WaveFileReader(stream))
            {
                using (var source = reader.ToSampleSource())
                {
                    _buffer = new float[source.Length];
                    _format = source.WaveFormat;

                    int read = 0;
                    // Read may return fewer samples than requested, so it loops until the buffer
                    // is full, or until Read returns 0 because the file holds less than its header
                    // states. The missing samples stay silent.
                    while (read < source.Length)
                    {
                        int count = source.Read(_buffer, read, (int)source.Length - read);
                        if (count == 0)
                            break;
                        read += count;
                    }
                }
            }
        }

        /// <summary>
        /// Each access creates a new reader that starts at the beginning.
        /// </summary>
        public ISampleSource CloneInstance
        {
            get
            {
                return new CachedSoundInstance(_buffer, _format);
            }
        }
    }
}
