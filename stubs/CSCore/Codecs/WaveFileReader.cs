// Stand-in for CSCore's WAV reader (see Sources.cs): NAudio.Core parses the file.
using System.IO;

namespace CSCore.Codecs.WAV
{
    /// <summary>
    /// Encodings other than IEEE float become PCM here; CSCore's reader keeps the file's own
    /// format.
    /// </summary>
    public class WaveFileReader : IWaveSource
    {
        readonly NAudio.Wave.WaveFileReader _reader;

        public WaveFileReader(Stream stream)
        {
            _reader = new NAudio.Wave.WaveFileReader(stream);
            var format = _reader.WaveFormat;
            WaveFormat = new WaveFormat(format.SampleRate, format.BitsPerSample, format.Channels,
                format.Encoding == NAudio.Wave.WaveFormatEncoding.IeeeFloat ? AudioEncoding.IeeeFloat : AudioEncoding.Pcm);
        }

        public int Read(byte[] buffer, int offset, int count) => _reader.Read(buffer, offset, count);
        public bool CanSeek => true;
        public WaveFormat WaveFormat { get; }
        public long Position
        {
            get => _reader.Position;
            set => _reader.Position = value;
        }
        public long Length => _reader.Length;
        public void Dispose() => _reader.Dispose();
    }
}
