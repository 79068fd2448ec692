// Stand-in for the CSCore package, which no registry here serves: the audio formats, sources and
// conversions that CalteTor's cue sounds call. WAV decoding and PCM to float conversion are handed
// on to NAudio.Core.
using System;
using CSCore.Streams.SampleConverter;

namespace CSCore
{
    public enum AudioEncoding
    {
        Pcm = 1,
        IeeeFloat = 3
    }

    public class WaveFormat
    {
        public WaveFormat(int sampleRate, int bits, int channels, AudioEncoding encoding)
        {
            SampleRate = sampleRate;
            BitsPerSample = bits;
            Channels = channels;
            WaveFormatTag = encoding;
        }

        public int SampleRate { get; }
        public int BitsPerSample { get; }
        public int Channels { get; }
        public AudioEncoding WaveFormatTag { get; }
        public int BlockAlign => BitsPerSample / 8 * Channels;
    }

    public interface IAudioSource : IDisposable
    {
        bool CanSeek { get; }
        WaveFormat WaveFormat { get; }
        long Position { get; set; }
        long Length { get; }
    }

    /// <summary>
    /// Position and Length count bytes.
    /// </summary>
    public interface IWaveSource : IAudioSource
    {
        int Read(byte[] buffer, int offset, int count);
    }

    /// <summary>
    /// Position and Length count samples, over all channels.
    /// </summary>
    public interface ISampleSource : IAudioSource
    {
        int Read(float[] buffer, int offset, int count);
    }

    public static class FluentExtensions
    {
        public static ISampleSource ToSampleSource(this IWaveSource source)
        {
            return new WaveToSampleSource(source);
        }

        /// <summary>
        /// 32-bit IEEE float samples.
        /// </summary>
        public static IWaveSource ToWaveSource(this ISampleSource source)
        {
            return new SampleToIeeeFloat32(source);
        }

        /// <summary>
        /// The same buffer when it holds size elements, else a new one.
        /// </summary>
        public static float[] CheckBuffer(this float[] buffer, long size)
        {
            return buffer == null || buffer.Length < size ? new float[size] : buffer;
        }
    }
}
