/// <summary>
/// Byte-backed codes in which Hello through DeviceOrientation take 1 to 4, TouchInput through
/// GyroInput take 10 to 14, and the webcam codes take 20 and 21.
/// </summary>
public enum RemoteMessage : byte
{
    Invalid = 0,

    Hello,
    Options,

    // Device
    GyroSettings,

    DeviceOrientation,

    // Input Events
    TouchInput = 10,
    AccelerometerInput,
    TrackBallInput,
    Key,
    GyroInput,
    WebCamDeviceList = 20,
    WebCamStream = 21,

    Reserved = 255,
}
