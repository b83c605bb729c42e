// Stand-in for RemoteWebCamDevice (the remote web-cam streaming add-on, not available here):
// one camera of the machine (a WebCamDevice) streamed through a WebCamTexture that StartStream
// makes and plays at the asked size and frame rate, and StopStream stops.
using UnityEngine;

public class RemoteWebCamDevice
{
    readonly WebCamDevice device;
    WebCamTexture texture;

    public RemoteWebCamDevice(WebCamDevice device) { this.device = device; }

    public string name { get { return device.name; } }

    /// <summary>True while the stream's texture plays (a device the machine lacks never plays).</summary>
    public bool IsStreaming { get { return texture != null && texture.isPlaying; } }

    public void StartStream(int width, int height, int fps)
    {
        StopStream();
        texture = new WebCamTexture(device.name, width, height, fps);
        texture.Play();
    }

    public void StopStream()
    {
        if (texture == null) return;
        texture.Stop();
        texture = null;
    }
}
