/*
 * Declares the sound cues, a device-availability record and the playback contract that
 * SoundManager implements.
 */
using System.Collections.Generic;

namespace CalteTor
{
    public enum Sound
    {
        /// <summary>
        /// SoundManager sizes its arrays by the member count and indexes them by (int)sound, so
        /// values must run from 0 without gaps.
        /// </summary>
        Passing = 0,        // MUST MATCH index
        HeadPassing = 1,
        StartRace = 2,
        EndRace = 3,
        Error = 4
    }

    public struct DeviceEvent
    {
        public string Id;
        public bool available;
    }

    public interface ISound
    {
        List<SoundDevice> EnumSoundDevices();
        string SoundDevice { get; set; }
        void Play(Sound sound);
        void SetVolume(Sound sound, int volume);
        void Terminate();
        void OnDeviceChanged(DeviceEvent ev);
    }
}
