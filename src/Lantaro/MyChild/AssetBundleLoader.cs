/*
 * Downloads one asset bundle as a coroutine, first from the primary address and, when allowed,
 * once from the fallback address, then exposes the result through Bundle, Failed and ErrorMessage.
 * Download drives the whole process: it builds the primary request, polls it frame by frame in
 * DownloadInternal, and retries on the fallback in either of two cases. The first is mid-download,
 * when progress stalls past the timeout; the second is after the primary ends without a bundle.
 * The request is built by a coroutine started on the passed MonoBehaviour, so that argument must
 * be non-null. CancelDownload may be called at any time, and the polling loop notices it on its
 * next frame.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

namespace Lantaro.MyChild
{
    public class AssetBundleLoader
    {
        private string _bundleName;
        private bool _isManifest;
        private string _hash;
        private bool _useFallbackUrlIfPossible;
        private UnityWebRequest _downloadRequest;
        private bool _cancelledByUser;

        private bool _requestIsPrimary;

        /// <summary>
        /// Seconds before a stalled request is switched or abandoned; zero or negative disables
        /// both checks. DelayTimeout raises this value in place, so the extension carries over to a
        /// fallback request.
        /// </summary>
        private float _downloadTimeout = -1f;
        /// <summary>
        /// Seconds summed from Time.deltaTime while polling; reset to zero for each new request.
        /// </summary>
        private float _downloadTimer;
        /// <summary>
        /// Set once the 5 second grace has been granted, so the grace is given at most once per
        /// Download call.
        /// </summary>
        private bool _haveDelayedTimout;

        private MonoBehaviour assetbundleServ;

        public bool Failed { get; private set; }
        
        public AssetBundle Bundle { get; private set; }

        public string ErrorMessage { get; private set; }
        
        /// <summary>
        /// The passed useFallbackUrlIfPossible value is kept; while it is true, HasTimedOut never
        /// reports a timeout.
        /// </summary>
        public AssetBundleLoader(string bundleName, bool isManifest, string hash, float timeout = -1f,
            bool useFallbackUrlIfPossible = false, MonoBehaviour assetBundleService = null)
        {
            assetbundleServ = assetBundleService;
            _bundleName = bundleName;
            _isManifest = isManifest;
            Failed = false;
            _downloadTimeout = timeout;
            _hash = hash;
            _useFallbackUrlIfPossible = useFallbackUrlIfPossible;
        }

        public IEnumerator Download()
        {
            // Cleared so that a reused loader can get the near-completion grace again.
            _haveDelayedTimout = false;
            // Unity runs a started coroutine up to its first yield before StartCoroutine returns,
            // so _downloadRequest is already assigned when DownloadInternal starts polling.
            GeneratePrimaryDownloadRequest();
            float startTime = Time.realtimeSinceStartup;
            yield return DownloadInternal();
            // Second chance: the request ended without a bundle and is still the primary one.
            // Afterwards _requestIsPrimary is false, so no third attempt follows.
            if(!_cancelledByUser && !HasBundle() && CanCreateFallbackUrl())
            {
                GenerateFallbackRequest();
                yield return DownloadInternal();
            }

            // A cancelled download is neither logged nor marked failed, because the polling loop
            // reset Failed to false.
            if (_cancelledByUser)
            {
                _downloadRequest.Dispose();
                yield break;
            }

            // Failed is set only by the timeout branch of DownloadInternal. Either way, Failed
            // ends true here and the request is released.
            if(Failed || !string.IsNullOrEmpty(_downloadRequest.error))
            {
                ErrorMessage = _downloadRequest.error;
                if (Failed)
                {
                    PRIBEVAN.Log.Error("AssetBundle", "Download for " + _bundleName + " timed out");
                }
                else
                {
                    PRIBEVAN.Log.Error("AssetBundle", _downloadRequest.error);
                }

                Failed = true;
                _downloadRequest.Dispose();
                yield break;
            }

            float finalDownloadTime = Time.realtimeSinceStartup - startTime;
            string logString = "Finished request for bundle \"" + _bundleName + "\"!\n";
            logString += "Loading time : " + finalDownloadTime + " seconds.";

            // Reached without an error but possibly without content, for example when GetContent
            // gave null.
            if(Bundle == null)
            {
                PRIBEVAN.Log.Error("AssetBundle", "Unable to get content from bundle \"" + _bundleName + "\"!");
            }
            else
            {
                LogBundleContent();
            }
        }

        private void LogCurrentBundles()
        {
            AssetBundle[] loadedAssetBundles = Resources.FindObjectsOfTypeAll<AssetBundle>();
            PRIBEVAN.Log.Warn("AssetBundle", "number of bundles " + loadedAssetBundles.Length);
            for (int i = 0; i < loadedAssetBundles.Length; i++)
            {
                PRIBEVAN.Log.Warn("AssetBundle", "Bundle: " + loadedAssetBundles[i].name);
            }
        }

        private void GeneratePrimaryDownloadRequest()
        {
            _requestIsPrimary = true;
            assetbundleServ.StartCoroutine(GenerateDownloadRequest());
        }

        private void GenerateFallbackDownloadRequest()
        {
            _requestIsPrimary = false;
            assetbundleServ.StartCoroutine(GenerateDownloadRequest(false));
        }

        /// <summary>
        /// Builds the request for the primary or fallback address and sends it; this coroutine only
        /// waits, while progress and timeouts are watched by DownloadInternal. A manifest request
        /// carries no hash. Other bundles pass their hash to Unity's hash-based bundle caching, and
        /// a null or empty hash throws before any request is built.
        /// </summary>
        private IEnumerator GenerateDownloadRequest(bool primary=true)
        {
            string path = AssetBundleUtilities.GetPath(_bundleName, primary);


            if (_isManifest)
            {
                _downloadRequest = new UnityWebRequest(AssetBundleUtilities.GetPath(_bundleName, primary));
                _downloadRequest.downloadHandler =
                    new DownloadHandlerAssetBundle(AssetBundleUtilities.GetPath(_bundleName, primary), 0);
                
               yield return _downloadRequest.SendWebRequest();

            }
            else if (!string.IsNullOrEmpty(_hash))
            {
                _downloadRequest = UnityWebRequestAssetBundle.GetAssetBundle(AssetBundleUtilities.GetPath(_bundleName, primary), Hash128.Parse(_hash));
                _downloadRequest.downloadHandler = new DownloadHandlerAssetBundle(AssetBundleUtilities.GetPath(_bundleName, primary), Hash128.Parse(_hash), 0);
                yield return _downloadRequest.SendWebRequest();
            }
            else
            {
                throw new NullReferenceException("Hash is null for bundle loading in " + _bundleName);
            }
        }

        /// <summary>
        /// Polls the current request once per frame until it is done, cancelled or timed out, then
        /// reads the bundle only if the request reports no error.
        /// </summary>
        private IEnumerator DownloadInternal()
        {
            _downloadTimer = 0f;
            float previousProgress = 0;

            while (!_downloadRequest.isDone)
            {
                if (_cancelledByUser)
                {
                    Failed = false;
                    yield break;
                }

                // Progress above 0.95 is not forwarded, so the shared display stays at its last
                // value at or below 0.95.
                if (_downloadRequest.downloadProgress <= 0.95f)
                {
                    Singleton<AssetBundleService>.Instance.CurrentDownloadProgress = _downloadRequest.downloadProgress;
                }

                // Computed as current minus previous, so it is positive while bytes arrive.
                float stepProgress = _downloadRequest.downloadProgress - previousProgress;
                previousProgress = _downloadRequest.downloadProgress;

                // Example with a 10 second timeout: after about 10 seconds of frames, a frame that
                // added less than 0.01 progress switches a primary request to the fallback, resets
                // the timer and waits one frame for the new request.
                if (ShouldAttemptFallbackUrl(stepProgress))
                {
                    GenerateFallbackRequest();
                    yield return null;
                    continue;
                }
                else if (HasTimedOut())
                {
                    // HasTimedOut is false whenever fallback use was requested, so this branch
                    // only fails downloads made without it.
                    if (ShouldDelaySinceCloseToCompletion())
                    {
                        // Grants 5 more seconds, once, when at least 0.75 of the download is done.
                        // The continue skips the timer update and the frame yield, so the loop
                        // re-checks at once.
                        DelayTimeout();
                        continue;
                    }

                    // Leaves with the request still unfinished; Download then logs a timeout and
                    // disposes the request.
                    Failed = true;
                    break;
                }
                
                _downloadTimer += Time.deltaTime;
                yield return null;
            }

            if(_downloadRequest != null && string.IsNullOrEmpty(_downloadRequest.error))
            {
                Bundle = DownloadHandlerAssetBundle.GetContent(_downloadRequest);
            }
        }
        
        /// <summary>
        /// A fallback is possible only on the first, primary request, only when the caller asked
        /// for it, and only once a fallback address has been set.
        /// </summary>
        private bool CanCreateFallbackUrl()
        {
            if (!_requestIsPrimary)
            {
                return false;
            }

            if (!_useFallbackUrlIfPossible)
            {
                return false;
            }

            if (!AssetBundleUtilities.HasFallbackUrl())
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// True once the timer passes the timeout on the primary request while progress has not
        /// advanced by 0.01 or more.
        /// </summary>
        private bool ShouldAttemptFallbackUrl(float stepProgress)
        {
            if (!CanCreateFallbackUrl())
            {
                return false;
            }

            if (_downloadTimeout <= 0f || _downloadTimer < _downloadTimeout)
            {
                return false;
            }

            // stepProgress covers the last frame only, so a single slow frame after the timeout is
            // enough to switch.
            if (stepProgress >= 0.01f)
            {
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Releases the current request before replacing it; the timer restarts so that the
        /// fallback gets its own full timeout.
        /// </summary>
        private void GenerateFallbackRequest()
        {
            _downloadRequest.Dispose();
            GenerateFallbackDownloadRequest();
            _downloadTimer = 0f;
        }

        private bool HasTimedOut()
        {
            if (_useFallbackUrlIfPossible)
            {
                return false;
            }

            return _downloadTimeout > 0f && _downloadTimer > _downloadTimeout;
        }

        private bool ShouldDelaySinceCloseToCompletion()
        {
            return !_haveDelayedTimout && _downloadRequest.downloadProgress >= 0.75;
        }

        private void DelayTimeout()
        {
            _haveDelayedTimout = true;
            _downloadTimeout += 5f;
        }

        /// <summary>
        /// Only sets a flag: DownloadInternal stops on its next frame and Download disposes the
        /// request.
        /// </summary>
        public void CancelDownload()
        {
            _cancelledByUser = true;
        }

        private bool HasBundle()
        {
            return Bundle != null;
        }


        private void LogBundleContent()
        {
            string logString = "Bundle \"" + Bundle.name + "\" contains:";
            foreach (var assetName in Bundle.GetAllAssetNames())
            {
                logString += "\nAsset: " + assetName;
            }


            foreach (var sceneName in Bundle.GetAllScenePaths())
            {
                logString += "\nScene: " + sceneName;
            }
            
        }
    }
}
