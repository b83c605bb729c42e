/*
 * Contract for an overlay on a canvas, with sort order and show/hide.
 */
using UnityEngine;

public interface IOverlayCanvas
{
    Canvas TargetCanvas { get; }
    int GetOverlaySortOrder { get; }
    void ShowOverlay();
    void HideOverlay();
}
