/*
 * Tests the audio path from WAV bytes to output. CachedSound decodes a whole file into float
 * samples and hands out readers that each start at the beginning. SimpleMixer adds sources scaled
 * by their volumes and drops a source once it returns fewer samples than asked. SoundManager plays
 * through the output without logging errors. Wav writes a minimal mono 16-bit PCM file in memory,
 * so no sound files are needed, and ShortSource imitates a source that has run dry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CalteTor.Audio;
using CSCore;
using DryIoc;
using Xunit;

namespace CalteTor.Tests
{
    public class SoundTests
    {
        static Stream Wav(int rate, params short[] samples)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            // The first size field, 36 + 2n, counts the 36 remaining header bytes plus the data.
            // The byte rate is rate * 2 and the block align is 2, because each frame is one 16-bit
            // mono sample.
            w.Write(0x46464952); w.Write(36 + samples.Length * 2); w.Write(0x45564157);
            w.Write(0x20746d66); w.Write(16); w.Write((short)1); w.Write((short)1);
            w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
            w.Write(0x61746164); w.Write(samples.Length * 2);
            foreach (var s in samples) w.Write(s);
            // Rewound so that a reader starts at the header.
            stream.Position = 0;
            return stream;
        }

        static float[] Read(ISampleSource source, int count)
        {
            var buffer = new float[count];
            // Asserting the count makes a short read fail the test instead of silently leaving
            // zeros in the buffer.
            Assert.Equal(count, source.Read(buffer, 0, count));
            return buffer;
        }

        [Fact]
        public void CachedSoundDecodesTheWavAndEachInstanceStartsAtTheBeginning()
        {
            // 16384 is half of 32768, so the samples decode to 0.5, -0.5 and 0.
            var sound = new CachedSound(Wav(22050, 16384, -16384, 0), 22050);

            var first = sound.CloneInstance;
            Assert.Equal(22050, first.WaveFormat.SampleRate);
            Assert.Equal(1, first.WaveFormat.Channels);
            // Length is counted in samples: three 16-bit samples, not six bytes.
            Assert.Equal(3, first.Length);
            Assert.Equal(new[] { 0.5f, -0.5f, 0f }, Read(first, 3));
            // A drained instance reads 0, while the fresh CloneInstance on the next line starts
            // again at 0.5.
            Assert.Equal(0, first.Read(new float[3], 0, 3));
            Assert.Equal(new[] { 0.5f, -0.5f }, Read(sound.CloneInstance, 2));

            // A truncated file: the header states two samples more than it holds.
            var truncated = (MemoryStream)Wav(22050, 16384, 16384, 0, 0);
            truncated.SetLength(truncated.Length - 4);
            // Loading runs on a task, so a reader that waits for the missing bytes fails the
            // five-second wait instead of stalling the test run.
            var load = Task.Run(() => new CachedSound(truncated, 22050));
            Assert.True(load.Wait(5000), "loading a truncated WAV file hangs");
            // The missing samples come back as zeros, and the length stays the four samples the
            // header states.
            Assert.Equal(new[] { 0.5f, 0.5f, 0f, 0f }, Read(load.Result.CloneInstance, 4));
        }

        /// <summary>
        /// Always one sample short of the request, so the mixer takes it as finished.
        /// </summary>
        sealed class ShortSource : ISampleSource
        {
            public ShortSource(int rate) { WaveFormat = new WaveFormat(rate, 32, 1, AudioEncoding.IeeeFloat); }
            public int Read(float[] buffer, int offset, int count)
            {
                // Fills count - 1 values of 1f, so a request for 4 gets 3.
                for (int i = 0; i < count - 1; i++) buffer[offset + i] = 1f;
                return count - 1;
            }
            public bool CanSeek => false;
            public WaveFormat WaveFormat { get; }
            public long Position { get; set; }
            public long Length => 0;
            public void Dispose() { }
        }

        [Fact]
        public void MixerSumsSourcesWithTheirVolumesAndDropsFinishedOnes()
        {
            // One channel at 22050 Hz; every added source must match this format.
            var mixer = new SimpleMixer(1, 22050);
            mixer.AddSource(new CachedSound(Wav(22050, 16384, 16384, 16384, 16384, 16384, 16384), 22050).CloneInstance, 1f);
            mixer.AddSource(new ShortSource(22050), 0.25f);

            var buffer = new float[5];
            // The first read fills offsets 1 to 4. The cached sound adds 0.5 to each slot, and
            // ShortSource adds 1 * 0.25 to the first three, giving 0.75, 0.75, 0.75 and 0.5. Slot
            // 0 stays 0.
            Assert.Equal(4, mixer.Read(buffer, 1, 4));
            Assert.Equal(new[] { 0f, 0.75f, 0.75f, 0.75f, 0.5f }, buffer);
            // ShortSource fell short, so it has been dropped. The cached sound has two of its six
            // samples left, giving 0.5, 0.5 and then zeros, yet the mixer still reports 4. Slot 4
            // keeps its 0.5 from the first read.
            Assert.Equal(4, mixer.Read(buffer, 0, 4));
            Assert.Equal(new[] { 0.5f, 0.5f, 0f, 0f, 0.5f }, buffer);

            // A 44100 Hz source does not match the mixer's 22050 Hz and is refused with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => mixer.AddSource(new ShortSource(44100), 1f));
        }

        [Fact]
        public void SoundManagerLoadsItsCuesListsTheDevicesAndPlays()
        {
            var container = new Container();
            container.Register<ILog, RecordingLog>(Reuse.Singleton);
            // Registered before SoundManager is created, so that Log.Instance, cast at the end, is
            // this RecordingLog.
            Globals.Container = container;

            var sound = new SoundManager();
            try
            {
                var devices = sound.EnumSoundDevices();
                Assert.Equal(2, devices.Count);
                Assert.True(devices[0].IsDefault && devices[0].Id == "" && devices[0].Enabled);
                Assert.False(devices[1].IsDefault);
                Assert.Equal("Stand-in output", devices[1].Name);

                sound.Play(Sound.StartRace);
                sound.Play(Sound.Error);
                // The sleep gives both cues time to play before Terminate.
                Thread.Sleep(300);
            }
            finally
            {
                // Terminate sits in finally, so output stops even when an assertion fails.
                sound.Terminate();
            }
            // Errors are read only after Terminate, so no playback work can still be adding to the
            // list.
            Assert.Empty(((RecordingLog)Log.Instance).Errors);
        }
    }
}
