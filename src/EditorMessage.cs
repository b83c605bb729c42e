/// <summary>
/// Message codes with explicit values, grouped as 1 to 3, 10, 20 to 21, and 255.
/// </summary>
public enum EditorMessage
{
    Invalid = 0,
    Hello = 1,
    GyroSettings = 2,
    ScreenOrientation = 3,
    ScreenStream = 10,
    WebCamStartStream = 20,
    WebCamStopStream = 21,
    Reserved = 255,
}
