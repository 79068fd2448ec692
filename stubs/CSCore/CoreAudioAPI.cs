// Stand-in for CSCore's Windows Core Audio device API (see Sources.cs). The sound card is a device
// and is not rebuilt: the enumerator offers one active stand-in output device, which is also the
// default, and it never changes, so no notification is ever sent. It holds no native object, so
// Dispose has nothing to release.
using System;
using System.Collections.Generic;
using System.Linq;
using CSCore.Win32;

namespace CSCore.CoreAudioAPI
{
    public enum DataFlow
    {
        Render
    }

    public enum Role
    {
        Console
    }

    public enum DeviceState
    {
        Active = 1
    }

    public enum AudioClientShareMode
    {
        Shared
    }

    public class MMDevice : IDisposable
    {
        internal MMDevice(string id, string friendlyName)
        {
            DeviceID = id;
            FriendlyName = friendlyName;
        }

        public string DeviceID { get; }
        public string FriendlyName { get; }
        public DeviceState DeviceState => DeviceState.Active;
        public void Dispose() { }
    }

    public interface IMMNotificationClient
    {
        void OnDeviceStateChanged(string deviceId, DeviceState newState);
        void OnDeviceAdded(string deviceId);
        void OnDeviceRemoved(string deviceId);
        void OnDefaultDeviceChanged(DataFlow dataFlow, Role role, string deviceId);
        void OnPropertyValueChanged(string deviceId, PropertyKey key);
    }

    public class MMDeviceEnumerator : IDisposable
    {
        static readonly MMDevice[] Devices = { new MMDevice("stand-in-output", "Stand-in output") };

        /// <summary>
        /// The stand-in device never changes, so the client is never called.
        /// </summary>
        public void RegisterEndpointNotificationCallback(IMMNotificationClient client)
        {
        }

        public void UnregisterEndpointNotificationCallback(IMMNotificationClient client)
        {
        }

        public void Dispose() { }

        public static MMDevice TryGetDefaultAudioEndpoint(DataFlow dataFlow, Role role)
        {
            return Devices[0];
        }

        public static IEnumerable<MMDevice> EnumerateDevices(DataFlow dataFlow, DeviceState stateMask)
        {
            return Devices.Where(d => (d.DeviceState & stateMask) != 0).ToList();
        }
    }
}

namespace CSCore.Win32
{
    public struct PropertyKey
    {
        public int PropertyID;
    }
}
