/*
 * Creates and destroys modal popups under the spawn canvas, keeping one field per kind of screen:
 * generic error, no-internet, downloading and update. Each Show method first hides any existing
 * screen of that kind, then instantiates a fresh prefab. The matching Hide method destroys the
 * instance and nulls the field, so a repeated hide does nothing. A shared last error message is
 * written into any ModalErrorDisplay found on a new error or no-internet screen. The update screen
 * stores a callback that runs when that screen is hidden.
 */
using PRIBEVAN.Utils;
using Lantaro.MyChild;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class ModalService : PRIBEVAN.Service<ModalService> {
    /// <summary>
    /// Both no-internet variants share this slot, so showing one replaces the other.
    /// </summary>
    private GameObject _noInternetInstance;

    [SerializeField]
    private Transform _spawnCanvas;
    private Transform _menuModalCanvas;
    private Transform _ingameModalCanvas;

    [Label("Generic screens")]
    private GameObject _genericErrorInstance;

    [SerializeField]
    private GameObject _genericErrorPrefab;
    [SerializeField]
    private GameObject _noGenericInternetPrefab;

    /// <summary>
    /// Overwritten by whichever error or no-internet screen was created last.
    /// </summary>
    private ModalErrorDisplay _modalErrorDisplay;

    private GameObject _downloadingInstance;
    private DownloadDisplay _downloadDisplay;
    /// <summary>
    /// Null until ShowDownloadingScreen runs; HideDownloadingScreen clears only the instance field,
    /// not this one.
    /// </summary>
    public DownloadDisplay ActiveDownloadDisplay { get { return _downloadDisplay; } }

    private GameObject _updateAvailableInstance;

    [Label("Language screens")]
    [SerializeField, FormerlySerializedAs("_noInternetPrefab")]
    private GameObject _noLanguageInternetPrefab;
    [SerializeField]
    private GameObject downloadingPrefab;
    [SerializeField]
    private GameObject _mandatoryUpdateAvailablePrefab;
    [SerializeField]
    private GameObject _updateAvailablePrefab;

    /// <summary>
    /// The message persists between screens until ClearErrorMessage runs. For example,
    /// ShowGenericErrorScreen("E1") followed by ShowGenericErrorScreen() shows E1 both times.
    /// </summary>
    private string _lastErrorMessage;
    private System.Action _updateScreenCloseCallback;

    private Transform GetActiveModalParent() {
        return _spawnCanvas;
    }

    #region MODAL_CONTROL

    public void SetErrorMessage(string errorMessage) {
        _lastErrorMessage = errorMessage;
    }

    public void ClearErrorMessage() {
        _lastErrorMessage = null;
    }

    /// <summary>
    /// A null or empty message keeps the stored one instead of clearing it.
    /// </summary>
    public void ShowGenericErrorScreen(string errorMessage = null, UnityAction onClickCallback = null) {
        if (!string.IsNullOrEmpty(errorMessage)) {
            _lastErrorMessage = errorMessage;
        }
        if (_genericErrorInstance != null) {
            HideGenericError();
        }
        _genericErrorInstance = Instantiate(_genericErrorPrefab, GetActiveModalParent());
        _modalErrorDisplay = _genericErrorInstance.GetComponent<ModalErrorDisplay>();
        if (_modalErrorDisplay != null) {
            _modalErrorDisplay.SetErrorCodeText(_lastErrorMessage);
        }
        // Listeners go on the first Button in the prefab hierarchy, so the prefab needs one;
        // without it, point is null and adding a listener throws.
        var point = _genericErrorInstance.GetComponentInChildren<UnityEngine.UI.Button>();
        // The caller's callback is registered before the close listener, so it runs first, while
        // the screen field still points at this instance.
        if (onClickCallback != null) {
            point.onClick.AddListener(onClickCallback);
        }
        // Captures this instance so the click handler hides the screen only while it is still the
        // current one, not a newer one that replaced it.
        var shownInstance = _genericErrorInstance;
        point.onClick.AddListener(() => {
            if (_genericErrorInstance == shownInstance) {
                HideGenericError();
            }
        });
    }

    public void HideGenericError() {
        if (_genericErrorInstance == null)
            return;

        Destroy(_genericErrorInstance);
        _genericErrorInstance = null;
    }

    public void ShowNoLanguageInternetScreen(string errorMessage = null) {
        if (!string.IsNullOrEmpty(errorMessage)) {
            _lastErrorMessage = errorMessage;
        }
        ShowNoInternetAccessScreen(_noLanguageInternetPrefab);
    }

    public void ShowNoGenericInternetScreen(string errorMessage = null) {
        if (!string.IsNullOrEmpty(errorMessage)) {
            _lastErrorMessage = errorMessage;
        }
        ShowNoInternetAccessScreen(_noGenericInternetPrefab);
    }

    /// <summary>
    /// Used by both no-internet variants; the first button always closes the screen.
    /// </summary>
    private void ShowNoInternetAccessScreen(GameObject displayPrefab) {
        if (_noInternetInstance != null) {
            HideNoInternetScreen();
        }
        
        _noInternetInstance = Instantiate(displayPrefab, GetActiveModalParent());
        _modalErrorDisplay = _noInternetInstance.GetComponent<ModalErrorDisplay>();
        if (_modalErrorDisplay != null) {
            _modalErrorDisplay.SetErrorCodeText(_lastErrorMessage);
        }
        _noInternetInstance.GetComponentInChildren<UnityEngine.UI.Button>().onClick.AddListener(HideNoInternetScreen);
    }

    public void HideNoInternetScreen() {
        if (_noInternetInstance == null)
            return;

        Destroy(_noInternetInstance);
        _noInternetInstance = null;
    }
    
    public void ShowDownloadingScreen() {
        if (_downloadingInstance != null) {
            HideDownloadingScreen();
        }

        _downloadingInstance = Instantiate(downloadingPrefab, GetActiveModalParent());
        _downloadDisplay = _downloadingInstance.GetComponent<DownloadDisplay>();
    }

    public void HideDownloadingScreen() {
        if (_downloadingInstance == null)
            return;

        Destroy(_downloadingInstance);
        _downloadingInstance = null;
    }

    /// <summary>
    /// If an update screen is already open, hiding it runs its old callback before the new callback
    /// is stored.
    /// </summary>
    public void ShowUpdateScreen(bool mandatory, System.Action onUpdatedCallback) {
        if (_updateAvailableInstance != null) {
            HideUpdateScreen();
        }

        _updateScreenCloseCallback = onUpdatedCallback;
        _updateAvailableInstance = Instantiate(mandatory ? _mandatoryUpdateAvailablePrefab : _updateAvailablePrefab, GetActiveModalParent());
    }

    public void HideUpdateScreen() {
        if (_updateAvailableInstance == null)
            return;

        Destroy(_updateAvailableInstance);
        _updateAvailableInstance = null;

        // The callback is cleared after it runs, so it fires at most once per screen shown.
        if (_updateScreenCloseCallback != null) {
            _updateScreenCloseCallback();
        }
        _updateScreenCloseCallback = null;
    }

    /// <summary>
    /// Only the no-internet and downloading screens are checked; generic error and update screens
    /// do not count.
    /// </summary>
    public bool IsShowingAnyScreen() {
        return _noInternetInstance != null || _downloadingInstance != null;
    }
    #endregion

}
