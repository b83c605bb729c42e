/*
 * Wraps each webcam device present at construction in a RemoteWebCamDevice and starts or stops
 * streams by device name; devices connected later are not added.
 */
using System.Collections.Generic;

public class WebCamStreamer
{
	/// <summary>
	/// Returns a new array, so callers cannot add to or remove from the internal list.
	/// </summary>
	public RemoteWebCamDevice[] Devices { get { return devices.ToArray(); } }

	private List<RemoteWebCamDevice> devices = new List<RemoteWebCamDevice>();

	public WebCamStreamer()
	{
		foreach (var device in UnityEngine.WebCamTexture.devices)
			devices.Add(new RemoteWebCamDevice(device));
	}
	private RemoteWebCamDevice GetDevice(string deviceName)
	{
		foreach (var device in devices)
		{
			if (device.name == deviceName)
			{
				return device;
			}
		}
		return null;
	}
	public bool StartStream(string deviceName, int width, int height, int fps)
	{
		var device = GetDevice(deviceName);
		// An unknown device name returns false rather than throwing.
		if (device == null)
		{
			return false;
		}
		device.StartStream(width, height, fps);
		return true;
	}
	public void StopStream(string deviceName)
	{
		var device = GetDevice(deviceName);
		if (device == null)
		{
			return;
		}
		device.StopStream();
	}
	public void OnDisconnect()
	{
		foreach (var device in devices)
		{
			device.StopStream();
		}
	}
}
