/*
 * Plays short cue sounds through WASAPI from a dedicated worker thread. The constructor decodes
 * each cue, builds a mono 22050 Hz SimpleMixer and starts the worker. Play, the SoundDevice setter
 * and Terminate each queue a cue or set a flag, then release the semaphore once. On every release
 * the worker wakes once and either shuts down, reopens the output device, or adds one queued cue
 * to the mixer. The WasapiOut plays the mixer continuously, so an added cue starts sounding right
 * away.
 */
using CSCore;
using CSCore.CoreAudioAPI;
using CSCore.SoundOut;
using CSCore.Streams.SampleConverter;
using CSCore.Win32;
using CalteTor.Audio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Threading;
using System.Windows.Threading;
using static System.Net.Mime.MediaTypeNames;

namespace CalteTor
{
    public sealed class SoundManager : ISound, IDisposable, IMMNotificationClient
    {
        // Thread for sound

        private Thread _thread;

        /// <summary>
        /// This is the semaphore's maximum count. Play refuses to queue once 491 cues are waiting,
        /// which leaves room for the Release calls made by the device setter and Terminate.
        /// </summary>
        const int MAX_ITEMS = 500;
        /// <summary>
        /// Set by the calling thread and read by the worker after it wakes from the semaphore.
        /// </summary>
        bool _shutdown = false;
        bool _changeDevice = false;

        /// <summary>
        /// An empty string means the system default render device, matching the key used by
        /// RefreshDevicesFromWorkThread.
        /// </summary>
        private string _soundDevice = string.Empty;

        const DataFlow FLOW = DataFlow.Render;
        const Role ROLE = Role.Console;

        /// <summary>
        /// Indexed by (int)sound, with one slot per Sound member.
        /// </summary>
        readonly CachedSound[] mSounds = new CachedSound[Enum.GetNames(typeof(Sound)).Length];
        readonly float[] mVolumes = new float[Enum.GetNames(typeof(Sound)).Length];

        /// <summary>
        /// Starts at zero, so the worker blocks until the first request. Each Release allows
        /// exactly one loop iteration.
        /// </summary>
        readonly Semaphore _semaphore = new Semaphore(0, MAX_ITEMS);

        /// <summary>
        /// AddSource rejects any cue whose decoded format is not mono at this rate; Play_Internal
        /// logs the resulting exception.
        /// </summary>
        const int FREQ = 22050;
        const int CHANNELS = 1;
        CalteTor.Audio.SimpleMixer _mixer;

        /// <summary>
        /// Shared between callers of Play and the worker, and locked on itself.
        /// </summary>
        readonly Queue<Sound> _toPlay = new Queue<Sound>();

        /// <summary>
        /// Created, replaced and closed only on the worker thread, by OpenDevice and CloseDevice.
        /// </summary>
        WasapiOut _wasapiOut;

        public SoundManager()
        {
            ChkM();

            EnumSoundDevices();

            LoadSounds();
            // 1.0 leaves cue samples unscaled.
            for (int i = 0; i < mVolumes.Length; i++)
                mVolumes[i] = 1.0f;

            // Created before the thread starts, because DoWork's OpenDevice hands this mixer to
            // the output.
            _mixer = new CalteTor.Audio.SimpleMixer(CHANNELS, FREQ);

            _thread = new Thread(DoWork);
            _thread.Name = "SOUND";
            _thread.Priority = ThreadPriority.AboveNormal;
            _thread.Start();
        }

        public void Dispose()
        {
            if (_semaphore != null)
                _semaphore.Dispose();
        }

        public void Terminate()
        {
            ChkM();
            // The flag is set before Release so the worker sees it when it wakes. The worker
            // checks it first, so cues still queued are never played.
            _shutdown = true;
            _semaphore.Release();
        }

        void DoWork()
        {
            ChkT();

            Dispatcher.CurrentDispatcher.UnhandledException += delegate (object sender, DispatcherUnhandledExceptionEventArgs e)
            {
                Log.ErrorException("SoundDispatcher", e.Exception, LogSection.Sound);
                e.Handled = true;
            };

            // register to get device enumerator notifications
            MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
            // Registering this object makes the endpoint notification methods below receive device
            // events.
            enumerator.RegisterEndpointNotificationCallback(this);

            // open in work thread. No dispatcher loop runs on this thread, so a failure here is
            // logged and the worker goes on without output until the device changes.
            try
            {
                OpenDevice(enumerator);
            }
            catch (System.Exception ex)
            {
                Log.ErrorException("SoundManager::OpenDevice", ex, LogSection.Sound);
            }

            // Each wake consumes one release. For example, two Play calls and then a device change
            // give a count of 3. One pass reopens the device and continues, and the next two
            // passes each play one cue.
            while (_semaphore.WaitOne())
            {
                try
                {
                    if (_shutdown)
                    {
                        CloseDevice();
                        break;
                    }

                    if (_changeDevice)
                    {
                        // Cleared before opening, so an OpenDevice failure caught below is not
                        // retried on every later wake.
                        _changeDevice = false;
                        OpenDevice(enumerator);
                        continue;
                    }

                    // The lock is held while the cue is added, so concurrent Play callers wait for
                    // AddSource to finish.
                    lock (_toPlay)
                    {
                        if (_toPlay.Count > 0)
                        {
                            var sound = _toPlay.Dequeue();
                            Play_Internal(sound);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Log.ErrorException("SoundManager::Dowork", ex, LogSection.Sound);
                }
            }

            enumerator.UnregisterEndpointNotificationCallback(this);
            enumerator.Dispose();
        }

        private void LoadSounds()
        {
            ChkM();

            // Each cue is stored at its Sound value, because Play_Internal indexes this array by
            // (int)sound.
            mSounds[(int)Sound.Passing] = new CachedSound(Resources.count, FREQ);
            mSounds[(int)Sound.HeadPassing] = new CachedSound(Resources.counthead, FREQ);
            mSounds[(int)Sound.StartRace] = new CachedSound(Resources.start, FREQ);
            mSounds[(int)Sound.EndRace] = new CachedSound(Resources.finish, FREQ);
            mSounds[(int)Sound.Error] = new CachedSound(Resources.badtrans, FREQ);
        }

        public void OnDeviceStateChanged(string deviceId, DeviceState newState)
        {
            Log.Trace("OnDeviceStateChanged: " + deviceId + " [" + newState.ToString() + "]", LogSection.Sound);
        }

        public void OnDeviceAdded(string deviceId)
        {
            Log.Trace("OnDeviceAdded: " + deviceId, LogSection.Sound);
        }

        public void OnDeviceRemoved(string deviceId)
        {
            Log.Trace("OnDeviceRemoved: " + deviceId, LogSection.Sound);
        }

        /// <summary>
        /// Only logged. The worker is not woken and the open device is left as it is.
        /// </summary>
        public void OnDefaultDeviceChanged(DataFlow flow, Role role, string defaultDeviceId)
        {
            Log.Trace("OnDefaultDeviceChanged: " + defaultDeviceId + " [" + flow.ToString() + " " + role.ToString() + "]", LogSection.Sound);
        }

        public void OnPropertyValueChanged(string deviceId, PropertyKey key)
        {
            Log.Trace($"OnPropertyValueChange:{deviceId} [{key.PropertyID}]", LogSection.Sound);
        }

        public void OnDeviceChanged(DeviceEvent ev)
        {

        }

        /// <summary>
        /// List all possible sound devices that software can use
        /// </summary>
        public List<SoundDevice> EnumSoundDevices()
        {
            ChkM();

            // The list starts with a "Default" entry keyed by the empty string, if a default
            // endpoint exists, followed by every active render device. The default device can
            // therefore appear twice.
            List<SoundDevice> SoundDeviceList = new List<SoundDevice>();

            // Add default device
            var defaultAudioEndpoint = MMDeviceEnumerator.TryGetDefaultAudioEndpoint(DataFlow.Render, Role.Console);
            if (defaultAudioEndpoint != null)
            {
                var item = new SoundDevice();
                item.Id = string.Empty; // "" = use default device
                item.Name = "Default";
                item.Enabled = defaultAudioEndpoint.DeviceState == DeviceState.Active;
                item.IsDefault = true;
                SoundDeviceList.Add(item);

                Log.Trace(defaultAudioEndpoint.DeviceID + " DEFAULT", LogSection.General);
                // Only strings and flags were copied into the list, so the endpoint can be
                // released here.
                defaultAudioEndpoint.Dispose();
            }

            // Add all other devices
            foreach (var device in MMDeviceEnumerator.EnumerateDevices(DataFlow.Render, DeviceState.Active))
            {
                var item = new SoundDevice();
                item.Id = device.DeviceID;
                item.Name = device.FriendlyName;
                // The enumeration is filtered to active devices, so this is true for every entry.
                item.Enabled = device.DeviceState == DeviceState.Active;
                item.IsDefault = false;
                SoundDeviceList.Add(item);

                Log.Trace(device.DeviceID + " " + device.FriendlyName, LogSection.General);
                device.Dispose();
            }

            return SoundDeviceList;
        }


        public string SoundDevice
        {
            get
            {
                ChkM();
                return _soundDevice;
            }

            set
            {
                ChkM();
                // Null selects the default device. Assigning the current value does not wake the
                // worker.
                var val = (value == null) ? string.Empty : value;
                if (_soundDevice != val)
                {
                    _soundDevice = val;
                    Log.Warning("Set Device: " + val, LogSection.General);
                    _changeDevice = true;
                    _semaphore.Release(); // trigger work event
                }
            }
        }

        public void Play(Sound sound)
        {
            lock (_toPlay)
            {
                if (_toPlay.Count > MAX_ITEMS - 10)
                {
                    Log.Warning("Discarding audio play because queue is full", LogSection.Sound);
                    return;
                }

                _toPlay.Enqueue(sound);
                // One release per queued cue, so the worker dequeues exactly one cue per wake.
                _semaphore.Release();
            }
        }

        void Play_Internal(Sound sound, bool retryIfFail = true)
        {
            ChkT();

            try
            {
                // CloneInstance gives a new read position, so a cue can overlap itself. The volume
                // is read now, so a later SetVolume does not change a cue that is already playing.
                _mixer.AddSource(mSounds[(int)sound].CloneInstance, mVolumes[(int)sound]);
            }
            catch (System.Exception ex)
            {
                Log.ErrorException("PlaySound", ex, LogSection.Sound);
            }
        }

        /// <summary>
        /// Read all possible devices, needs to be done in sound work thread
        /// </summary>
        Dictionary<string, MMDevice> RefreshDevicesFromWorkThread()
        {
            ChkT();

            // Keyed by device ID, with the empty string for the default endpoint.
            Dictionary<string, MMDevice> devices = new Dictionary<string, MMDevice>();

            // Get default device, "" means use default system device
            var defaultAudioEndpoint = MMDeviceEnumerator.TryGetDefaultAudioEndpoint(DataFlow.Render, Role.Console);
            if (defaultAudioEndpoint != null)
            {
                devices[string.Empty] = defaultAudioEndpoint;
            }

            // Get other devices
            foreach (var device in MMDeviceEnumerator.EnumerateDevices(DataFlow.Render, DeviceState.Active))
            {
                devices[device.DeviceID] = device;
            }

            return devices;
        }

        void OpenDevice(MMDeviceEnumerator enumerator)
        {
            // CloseDevice leaves _wasapiOut null, so a new WasapiOut is created on every open.
            CloseDevice();

            if (_wasapiOut == null)
            {
                // Shared mode with 50 ms latency, not event-driven.
                _wasapiOut = new WasapiOut(false, CSCore.CoreAudioAPI.AudioClientShareMode.Shared, 50);
                _wasapiOut.StreamRoutingOptions = StreamRoutingOptions.All;
            }

            // Get all possible devices, needs to be done in sound work thread
            var devices = RefreshDevicesFromWorkThread();

            // Set device
            if (devices.ContainsKey(_soundDevice))
                _wasapiOut.Device = devices[_soundDevice];
            else if (devices.ContainsKey(string.Empty))
                _wasapiOut.Device = devices[string.Empty];
            else
                return;

            // Reached only when the selected ID, or else the default key, was found. Otherwise the
            // method returned with no output open until the next device change. The same mixer is
            // reused, so cues still playing continue on the new device.
            _wasapiOut.Initialize(_mixer.ToWaveSource());
            _wasapiOut.Play();
        }

        private void CloseDevice()
        {
            if (_wasapiOut != null)
            {
                if (_wasapiOut.PlaybackState != PlaybackState.Stopped)
                    _wasapiOut.Stop();

                // Dispose errors are logged so that _wasapiOut is still cleared and a later
                // OpenDevice starts fresh.
                try
                {
                    _wasapiOut.Dispose();
                }
                catch (System.Exception ex)
                {
                    Log.Error(ex.ToString(), LogSection.Sound);
                }

                _wasapiOut = null;
            }
        }

        public void SetVolume(Sound sound, int volume)
        {
            ChkM();
            // Takes a percentage: 50 gives 0.5 and 150 gives 1.5. It applies to cues added after
            // this call.
            mVolumes[(int)sound] = volume / 100.0f;
        }


        private void ChkM()
        {
            // Must be called from main thread
        }

        private void ChkT()
        {
            // Must be called from sound thread
        }
    }
}
