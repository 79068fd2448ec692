// Stand-in for CSCore's sample converters (see Sources.cs): NAudio.Core turns the samples of a wave
// source into floats, and floats go out as 32-bit IEEE float bytes.
using System;
using NAudio.Wave;

namespace CSCore.Streams.SampleConverter
{
    public class WaveToSampleSource : ISampleSource
    {
        readonly IWaveSource _source;
        readonly ISampleProvider _provider;
        readonly int _bytesPerSample;

        public WaveToSampleSource(IWaveSource source)
        {
            _source = source;
            _provider = new WaveProvider(source).ToSampleProvider();
            _bytesPerSample = source.WaveFormat.BitsPerSample / 8;
            WaveFormat = new WaveFormat(source.WaveFormat.SampleRate, 32, source.WaveFormat.Channels, AudioEncoding.IeeeFloat);
        }

        public int Read(float[] buffer, int offset, int count) => _provider.Read(buffer, offset, count);
        public bool CanSeek => _source.CanSeek;
        public WaveFormat WaveFormat { get; }
        public long Position
        {
            get => _source.Position / _bytesPerSample;
            set => _source.Position = value * _bytesPerSample;
        }
        public long Length => _source.Length / _bytesPerSample;
        public void Dispose() => _source.Dispose();

        sealed class WaveProvider : IWaveProvider
        {
            readonly IWaveSource _source;

            public WaveProvider(IWaveSource source)
            {
                _source = source;
                var format = source.WaveFormat;
                WaveFormat = format.WaveFormatTag == AudioEncoding.IeeeFloat
                    ? NAudio.Wave.WaveFormat.CreateIeeeFloatWaveFormat(format.SampleRate, format.Channels)
                    : new NAudio.Wave.WaveFormat(format.SampleRate, format.BitsPerSample, format.Channels);
            }

            public NAudio.Wave.WaveFormat WaveFormat { get; }
            public int Read(byte[] buffer, int offset, int count) => _source.Read(buffer, offset, count);
        }
    }

    public class SampleToIeeeFloat32 : IWaveSource
    {
        readonly ISampleSource _source;
        float[] _samples;

        public SampleToIeeeFloat32(ISampleSource source)
        {
            _source = source;
            WaveFormat = new WaveFormat(source.WaveFormat.SampleRate, 32, source.WaveFormat.Channels, AudioEncoding.IeeeFloat);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            _samples = _samples.CheckBuffer(count / 4);
            int read = _source.Read(_samples, 0, count / 4);
            Buffer.BlockCopy(_samples, 0, buffer, offset, read * 4);
            return read * 4;
        }

        public bool CanSeek => _source.CanSeek;
        public WaveFormat WaveFormat { get; }
        public long Position
        {
            get => _source.Position * 4;
            set => _source.Position = value / 4;
        }
        public long Length => _source.Length * 4;
        public void Dispose() => _source.Dispose();
    }
}
