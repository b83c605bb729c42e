// Stand-in for UnityEngine.WebCamTexture and WebCamDevice (the Unity engine is not available
// here): there is no camera. The device list is what the host or a test sets
// (StandInSetDevices); a texture keeps the device, requested size and frame rate it was made
// with and whether it is playing. Cleared on UnityStandIn.Reset.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct WebCamDevice
    {
        internal string m_Name;

        public string name { get { return m_Name; } }
    }

    public sealed class WebCamTexture : Texture
    {
        static readonly List<WebCamDevice> deviceList = new List<WebCamDevice>();

        static WebCamTexture() { UnityStandIn.WorldReset += () => deviceList.Clear(); }

        /// <summary>Stand-in: the cameras the machine has, by name.</summary>
        public static void StandInSetDevices(params string[] names)
        {
            deviceList.Clear();
            foreach (string n in names) deviceList.Add(new WebCamDevice { m_Name = n });
        }

        public static WebCamDevice[] devices { get { return deviceList.ToArray(); } }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            name = "";
            this.deviceName = string.IsNullOrEmpty(deviceName) && deviceList.Count > 0 ? deviceList[0].name : deviceName;
            width = requestedWidth > 0 ? requestedWidth : 16;
            height = requestedHeight > 0 ? requestedHeight : 16;
        }

        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>Plays only when the device exists, as a missing camera gives no picture.</summary>
        public void Play() { isPlaying = deviceList.Any(d => d.name == deviceName); }
        public void Stop() { isPlaying = false; }
    }
}
