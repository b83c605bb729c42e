/*
 * Raises a singleton's target canvas to a configured overlay sort order on show and returns it to
 * the order captured at awake on hide, firing inspector-assigned events after each change, so the
 * canvas draws above or among sibling canvases.
 */
using UnityEngine;

public abstract class AbstractOverlayCanvas<T> : Singleton<T>, IOverlayCanvas where T : PRIBEVAN.ManagedBehaviour, ISingleton
{
    [SerializeField]
    protected int _overlaySortOrder = 5;
    [SerializeField]
    protected Canvas _targetCanvas;

    [SerializeField]
    protected UnityEngine.Events.UnityEvent OnShowEvent = new UnityEngine.Events.UnityEvent();
    [SerializeField]
    protected UnityEngine.Events.UnityEvent OnHideEvent = new UnityEngine.Events.UnityEvent();

    protected int _startingCanvasSortOrder;

    protected override void OnAwake()
    {
        base.OnAwake();
        // Captured once here, so HideOverlay restores the value from before any ShowOverlay; e.g.
        // awake order 0 and overlay 5 gives 5 on show and 0 on hide.
        _startingCanvasSortOrder = _targetCanvas.sortingOrder;
    }

    #region IOverlayCanvas

    public Canvas TargetCanvas => _targetCanvas;
    public int GetOverlaySortOrder => _overlaySortOrder;

    /// <summary>
    /// Calling it twice is harmless, because the saved starting order is never overwritten after
    /// awake.
    /// </summary>
    public void ShowOverlay()
    {
        TargetCanvas.sortingOrder = GetOverlaySortOrder;
        if (OnShowEvent != null) OnShowEvent.Invoke();
    }

    public void HideOverlay()
    {
        // If this runs before OnAwake, the field is still 0, so the canvas would drop to order 0.
        TargetCanvas.sortingOrder = _startingCanvasSortOrder;
        if (OnHideEvent != null)
            OnHideEvent.Invoke();
    }

    #endregion

}
