namespace CalteTor
{
    /// <summary>
    /// An output device offered by ISound.EnumSoundDevices. An empty Id stands for the system
    /// default.
    /// </summary>
    public class SoundDevice
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public bool IsDefault { get; set; }
    }
}
