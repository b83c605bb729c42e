/// <summary>
/// An empty subclass that gives the main-menu overlay canvas its own AbstractOverlayCanvas type.
/// </summary>
public class OverlayMainMenuCanvas : AbstractOverlayCanvas<OverlayMainMenuCanvas> {
}
