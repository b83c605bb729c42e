/*
 * Coordinates asset bundle downloads: it fetches the platform manifest on setup, then downloads a
 * bundle and its dependencies in order through AssetBundleLoader. Loaded bundles are kept in
 * memory, and each bundle's hash, format version and dependency list are persisted to player
 * prefs. The call chain runs Initialize to DownloadManifest, then DownloadBundle to
 * DownloadDependencies to DownloadBundleInternal, each a coroutine run on this service. Progress
 * and file counts are pushed to the modal's active DownloadDisplay through property setters, and
 * errors go to the modal's message. The persisted hashes let HasAssetBundleCached,
 * IsUpdateAvailable and LoadCachedBundle decide whether a download is needed.
 */
using PRIBEVAN;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Lantaro.MyChild
{
    public class AssetBundleService : Service<AssetBundleService>
    {
        /// <summary>
        /// Backing field for CurrentDownloadProgress, which AssetBundleLoader feeds with request
        /// progress capped at 0.95.
        /// </summary>
        public float _currentDownloadProgress;

        /// <summary>
        /// Total files for the current DownloadBundle call: 1 for the bundle plus 1 for each of its
        /// dependencies.
        /// </summary>
        public int DownloadFilesMax;

        // Represents the number of files that have been downloaded.
        private int _downloadFilesCurrent;
        public int DownloadFilesCurrent
        {
            get
            {
                return _downloadFilesCurrent;
            }
            // Each assignment refreshes the counter text, so an open display shows values such as
            // 2/4 as files finish.
            set
            {
                _downloadFilesCurrent = value;
                if (ModalService.Instance != null)
                {
                    if(ModalService.Instance.ActiveDownloadDisplay != null)
                    {
                        ModalService.Instance.ActiveDownloadDisplay.UpdateSliderNumbers(value, DownloadFilesMax);
                    }
                }
            }
        }

        public float CurrentDownloadProgress
        {
            get
            {
                return _currentDownloadProgress;
            }
            // Unlike DownloadFilesCurrent, this setter reads ModalService.Instance without a null
            // check, so a ModalService must exist whenever progress is set.
            set
            {
                _currentDownloadProgress = value;
                if(ModalService.Instance.ActiveDownloadDisplay != null)
                {
                    ModalService.Instance.ActiveDownloadDisplay.UpdateSlider(value);
                }
            }
        }

        [SerializeField]
        private bool _printManifestDetails;

        public const string PLAYER_PREFS_CLEAN_CACHE = "MCL_CLEAN_CACHE_BOOT";
        private const string PLAYER_PREFS_BUNDLE_HASHES = "MCL_BUNDLE_HASHES";
        private const string PLAYER_PREFS_BUNDLE_DEPENDENCIES = "MCL_BUNDLE_DEPENDENCIES";

        /// <summary>
        /// Loaded by DownloadManifest and null until then. IsReady reports this state, and in it
        /// GetAssetBundleHash returns null.
        /// </summary>
        private AssetBundleManifest _assetBundleManifest;
        /// <summary>
        /// Holds the running manifest coroutine so that concurrent Initialize calls wait on one
        /// download; every exit of DownloadManifest clears it.
        /// </summary>
        private Coroutine _downloadManifestCoroutine;
        private Transform _ingameMenuCanvas;

        private bool _hasInitialized;
        private Coroutine _initializeCoroutine;

        /// <summary>
        /// Loader of the bundle currently downloading, and the only one CancelActiveBundleDownload
        /// can stop.
        /// </summary>
        private AssetBundleLoader _activeBundleLoader;

        // The key is the bundle name, the value is the bundle and its hash as key
        private Dictionary<string, KeyValuePair<string, AssetBundle>> _loadedAssetBundles = new Dictionary<string, KeyValuePair<string, AssetBundle>>();

        private bool _userCancelledDownload;
        public bool UserCancelledDownload => _userCancelledDownload;

        public bool IsReady()
        {
            return _assetBundleManifest != null;
        }

        public bool HasInitialized()
        {
            return _hasInitialized;
        }
        
        /// <summary>
        /// Yielding a Coroutine waits for it to finish. _hasInitialized becomes true even if the
        /// manifest failed, so IsReady is the check for a usable manifest.
        /// </summary>
        public IEnumerator Initialize()
        {
            _hasInitialized = false;
            if(_downloadManifestCoroutine == null)
            {
                _downloadManifestCoroutine = StartCoroutine(DownloadManifest());
            }
            
            yield return _downloadManifestCoroutine;
            
            _hasInitialized = true;
            _initializeCoroutine = null;
        }

        /// <summary>
        /// Hashes are loaded in Awake so that cache checks work before the manifest arrives.
        /// </summary>
        protected override void OnAwake()
        {
            base.OnAwake();
            RegisterForRemoteSettingsURL();
            LoadBundleHashes();
        }

        private void RegisterForRemoteSettingsURL()
        {
            RemoteSettings.Updated += RemoteSettingsOnUpdated;
        }

        /// <summary>
        /// Replaces the fallback base address from remote settings, or uses a built-in default when
        /// the key is absent; until this runs, loaders have no fallback.
        /// </summary>
        private void RemoteSettingsOnUpdated()
        {
            AssetBundleUtilities.SetFallbackUrl(RemoteSettings.GetString("AssetBundleFallbackURL_V5", "https://fallback-assets.example/release_v5/"));
        }

        protected override void OnSetup()
        {
            base.OnSetup();            
            _initializeCoroutine = StartCoroutine(Initialize());
        }

        [ContextMenu("Clear asset bundles")]
        private void CheckForCleanCache()
        {
        }

        /// <summary>
        /// Needs the manifest, so call it only once IsReady is true. A stored hash equal to the
        /// manifest's means no update; otherwise a pre-packaged language is compared against its
        /// packaged Android hash. Example: a pre-packaged language with no stored hash and a
        /// packaged hash matching the manifest gives false.
        /// </summary>
        public bool IsUpdateAvailable(PRIBEVAN.Localisation.ILocalisationLanguage language)
        {
            // If not pre-packaged and no cache is available we can assume update is always available
            if(!language.IsPrePackaged && !IsBundleIsCached(language.AssetBundleName))
            {
                return true;
            }

            bool updateAvailable = true;

            if(_bundleHashes.ContainsKey(language.AssetBundleName))
            {
                updateAvailable = Hash128.Parse(_bundleHashes[language.AssetBundleName].Key) != _assetBundleManifest.GetAssetBundleHash(language.AssetBundleName);
            }
            
            if(updateAvailable && language.IsPrePackaged)
            {
                updateAvailable = Hash128.Parse(language.PackagedHashStringAndroid) != _assetBundleManifest.GetAssetBundleHash(language.AssetBundleName);
            }
 
            return updateAvailable;
        }

        /// <summary>
        /// Reads the persisted name-to-(hash, version) and name-to-dependencies maps; an empty or
        /// missing pref starts an empty map. Both maps are static and are saved together by
        /// SaveBundledHashes.
        /// </summary>
        private void LoadBundleHashes()
        {
            // By default this will store the data in PlayerPrefs only as a cache
            string bundleHashesString = AppSettings.GetPlayerPref<string>(PLAYER_PREFS_BUNDLE_HASHES, "", true);
            if(string.IsNullOrEmpty(bundleHashesString))
            {
                _bundleHashes = new Dictionary<string, KeyValuePair<string, int>>();
            }
            else
            {
                _bundleHashes = JsonConvert.DeserializeObject<Dictionary<string, KeyValuePair<string, int>>>(bundleHashesString);
                foreach (var pair in _bundleHashes)
                {
                }
            }


            // By default this will store the data in PlayerPrefs only as a cache
            string bundleDepenenciesString = AppSettings.GetPlayerPref<string>(PLAYER_PREFS_BUNDLE_DEPENDENCIES, "", true);
            if(string.IsNullOrEmpty(bundleDepenenciesString))
            {
                _assetBundleDependencies = new Dictionary<string, List<string>>();
            }
            else
            {
                _assetBundleDependencies = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(bundleDepenenciesString);
                foreach (var pair in _assetBundleDependencies)
                {
                }
            }


        }

        private IEnumerator DownloadManifest()
        {
            // The manifest bundle is named after the platform, has no hash, and uses a 10 second
            // timeout with fallback allowed.
            AssetBundleLoader bundleLoader = new AssetBundleLoader(AssetBundleUtilities.GetPlatformName(), true, null, 10f, true, this);

            yield return bundleLoader.Download();
            if (bundleLoader.Failed)
            {
                ModalService.Instance.SetErrorMessage("Unable to get manifest, error msg : " + bundleLoader.ErrorMessage);
                Log.Error("AssetBundle", "Unable to get manifest, error message is :" + bundleLoader.ErrorMessage);
                _downloadManifestCoroutine = null;
                yield break;
            }

            if (bundleLoader.Bundle == null)
            {
                ModalService.Instance.SetErrorMessage("Unable to download manifest bundle, no error logged");
                _downloadManifestCoroutine = null;
                yield break;
            }
            
            AssetBundle currentBundle = bundleLoader.Bundle;
            // The manifest object is read before Unload(false), which frees the bundle but keeps
            // objects already loaded from it.
            _assetBundleManifest = currentBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            currentBundle.Unload(false);

            if (_printManifestDetails)
            {
                AssetBundleUtilities.PrintManifestDetails(_assetBundleManifest);
            }

            _downloadManifestCoroutine = null;
        }

        public IEnumerator DownloadBundle(string bundleName, bool downloadDependencies = true)
        {
            // Reset first so that a previous cancel does not stop this download.
            _userCancelledDownload = false;
            ModalService.Instance.ClearErrorMessage();

            // Waits for a setup already in progress, or starts a new one; the second check catches
            // a manifest that still failed to load.
            if (!IsReady())
            {
                if (_initializeCoroutine != null)
                {
                    yield return _initializeCoroutine;
                }
                else
                {
                    yield return StartCoroutine(Initialize());
                }
            }

            if (!IsReady())
            {
                Log.Error("AssetBundle", "Unable to initialize AssetBundleService, won't process with download for " + bundleName);
                yield break;
            }
                   
            // Resets progress and counts before anything downloads; the yield below gives the
            // display one frame to show them.
            UpdateDownloadProgressAndFilesToDownload(bundleName, downloadDependencies);
            yield return null;

            if (downloadDependencies)
            {
                //Download bundle dependencies first
                yield return DownloadDependencies(bundleName);
            }

            // If we cancelled download of dependencies we won't download the actual bundle
            if (_userCancelledDownload) yield break;

            // Without a manifest the hash would be null, which makes the loader throw; the IsReady
            // check above prevents that.
            yield return DownloadBundleInternal(bundleName, GetAssetBundleHash(bundleName));
        }

        /// <summary>
        /// Has an effect only while a loader is active. The flag makes DownloadBundle,
        /// DownloadBundleInternal and the loader stop without reporting an error.
        /// </summary>
        public void CancelActiveBundleDownload()
        {
            if (_activeBundleLoader == null)
            {
                return;
            }
            _userCancelledDownload = true;
            _activeBundleLoader.CancelDownload();
        }

        public void UpdateDownloadProgressAndFilesToDownload(string bundleName, bool downloadDependencies = true)
        {
            CurrentDownloadProgress = 0;
            DownloadFilesCurrent = 0;
            DownloadFilesMax = 1;

            if (downloadDependencies)
            {
                // Example: a bundle with 3 dependencies gives a maximum of 4 files.
                var dependencies = _assetBundleManifest.GetAllDependencies(bundleName);
                foreach (var dependency in dependencies)
                {
                    DownloadFilesMax++;
                }
            }

            if(ModalService.Instance.ActiveDownloadDisplay != null)
            {
                ModalService.Instance.ActiveDownloadDisplay.FetchData();
            }
        }

        /// <summary>
        /// Downloads the dependencies one after another and records each under bundleName whether
        /// or not its download succeeded. The list is persisted by the next SaveBundledHashes.
        /// </summary>
        private IEnumerator DownloadDependencies(string bundleName)
        {
            
            
            var dependencies = _assetBundleManifest.GetAllDependencies(bundleName);            
            foreach (var dependency in dependencies)
            {
                yield return DownloadBundleInternal(dependency, GetAssetBundleHash(dependency));
                
                if (!_assetBundleDependencies.ContainsKey(bundleName))
                {
                    _assetBundleDependencies[bundleName] = new List<string>();
                }

                _assetBundleDependencies[bundleName].AddOrUpdate(dependency);
            }
        }

        /// <summary>
        /// Returns the manifest's hash for the bundle in its text form.
        /// </summary>
        private string GetAssetBundleHash(string bundleName)
        {
            if(_assetBundleManifest == null)
            {
                return null;
            }

            return _assetBundleManifest.GetAssetBundleHash(bundleName).ToString();
        }

        /// <summary>
        /// This method downloads an asset bundle from the server.
        /// This is where the actual download and caching of the assetbundle takes place
        /// </summary>
        /// <param name="bundleName"></param> The name of the asset bundle
        /// <param name="bundleHash"></param> The hash of the asset bundle. Will be used to determine if an older one should be updated
        /// <returns></returns>
        private IEnumerator DownloadBundleInternal(string bundleName, string bundleHash)
        {
            if (_loadedAssetBundles == null)
            {
                _loadedAssetBundles = new Dictionary<string, KeyValuePair<string, AssetBundle>>();
            }

            if (_loadedAssetBundles.ContainsKey(bundleName))
            {
                var bundle = _loadedAssetBundles[bundleName];
                // An entry is reused only when it has a hash and its bundle does not compare equal
                // to null; UnityEngine.Object equality treats a destroyed object as null.
                if (!bundle.Equals(default(KeyValuePair<string, AssetBundle>)) && !string.IsNullOrEmpty(bundle.Key) && !bundle.Value.Equals(null))
                {
                    // We don't need to download the asset bundle as it's already downloaded
                    if (bundle.Key == bundleHash)
                    {
                        // A reused bundle still counts toward the file counter, for example 3/4
                        // after two dependencies and this one.
                        DownloadFilesCurrent++;
                        yield break;
                    }

                    // The engine refuses a second copy of the same bundle while the old one is loaded.
                    bundle.Value.Unload(false);
                }

            }

            // Each bundle uses a 10 second timeout with fallback allowed, and the loader is kept
            // so that it can be cancelled.
            _activeBundleLoader = new AssetBundleLoader(bundleName, false, bundleHash, 10f, true, this);

            yield return _activeBundleLoader.Download();
            // A cancelled download leaves the stored entries and the counters as they were.
            if (_userCancelledDownload) yield break;

            if (_activeBundleLoader.Failed)
            {
                if(ModalService.Instance != null) 
                {
                    ModalService.Instance.SetErrorMessage(_activeBundleLoader.ErrorMessage);
                }
                _activeBundleLoader = null;
                yield break;
            }


            AssetBundle loadedAssetBundle = _activeBundleLoader.Bundle;
            _activeBundleLoader = null;

            // We found no asset bundle to load
            if (loadedAssetBundle == null)
            {
                // A download that ended without error but without content is neither counted nor
                // stored.
                yield break;
            }

            DownloadFilesCurrent++;
            // Stored with the hash it was requested with, which is what the same-hash check above
            // compares against; it replaces the entry of an older version, unloaded before the request.
            _loadedAssetBundles[bundleName] = new KeyValuePair<string, AssetBundle>(bundleHash, loadedAssetBundle);

            // Persisting here means only bundles that actually loaded get a hash on disk.
            StoreBundleHash(bundleName, bundleHash);
        }

        /// <summary>
        /// Static, so the persisted maps are shared by all instances and reachable from the static
        /// SaveBundledHashes.
        /// </summary>
        private static Dictionary<string, KeyValuePair<string, int>> _bundleHashes = new Dictionary<string, KeyValuePair<string, int>>();
        private static Dictionary<string, List<string>> _assetBundleDependencies = new Dictionary<string, List<string>>();

        /// <summary>
        /// Pairs the hash with the current BUNDLE_VERSION, which IsBundleIsCached later compares
        /// against.
        /// </summary>
        private void StoreBundleHash(string bundleName, string bundleHash)
        {
        
            var pair = new KeyValuePair<string, int>(bundleHash, AssetBundleUtilities.BUNDLE_VERSION);
            if (_bundleHashes.ContainsKey(bundleName))
            {
                _bundleHashes[bundleName] = pair;
            }
            else
            {
                _bundleHashes.Add(bundleName, pair);
            }

            SaveBundledHashes();
        }

        /// <summary>
        /// Writes both maps, so dependency lists recorded by DownloadDependencies are saved
        /// whenever a hash is stored.
        /// </summary>
        public static void SaveBundledHashes()
        {
            string hashValueString = JsonConvert.SerializeObject(_bundleHashes);
            string hashDependenciesString = JsonConvert.SerializeObject(_assetBundleDependencies);

            // By default this will store the data in PlayerPrefs only as a cache
            AppSettings.SetPlayerPref(PLAYER_PREFS_BUNDLE_HASHES, hashValueString);
            AppSettings.SetPlayerPref(PLAYER_PREFS_BUNDLE_DEPENDENCIES, hashDependenciesString);
            AppSettings.Save();
        }

        /// <summary>
        /// True only when every recorded dependency and the bundle itself pass IsBundleIsCached; a
        /// bundle with no recorded dependencies is judged on itself alone.
        /// </summary>
        public bool HasAssetBundleCached(string bundleName)
        {
            // Check if all dependencies are cached
            if (_assetBundleDependencies.ContainsKey(bundleName))
            {
                var dependencies = _assetBundleDependencies[bundleName];
                foreach (var dependency in dependencies)
                {
                    if (!IsBundleIsCached(dependency))
                    {
                        return false;
                    }
                }
            }

            // Check if bundle is cached 
            return IsBundleIsCached(bundleName);
        }

        /// <summary>
        /// Requires three things: a recorded hash, that hash's version in Unity's bundle cache, and
        /// a stored version not below BUNDLE_VERSION. Example: a hash stored with version 1 fails
        /// once BUNDLE_VERSION is 2.
        /// </summary>
        private bool IsBundleIsCached(string bundleName)
        {
            if (!_bundleHashes.ContainsKey(bundleName))
            {
                return false;
            }

            KeyValuePair<string, int> hashAndVersion = _bundleHashes[bundleName];
            if (!Caching.IsVersionCached(bundleName, Hash128.Parse(hashAndVersion.Key)))
            {
                return false;
            }

            if (hashAndVersion.Value < AssetBundleUtilities.BUNDLE_VERSION)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads through the same path as a download, passing the stored hashes to the loader.
        /// Every dependency and the bundle must have a stored hash, or the dictionary lookup
        /// throws. Unlike DownloadBundle, it does not reset the file counters.
        /// </summary>
        public IEnumerator LoadCachedBundle(string bundleName)
        {
            _userCancelledDownload = false;
            // Get bundle dependencies from cache
            if (_assetBundleDependencies.ContainsKey(bundleName))
            {
                var dependencies = _assetBundleDependencies[bundleName];
                foreach (var dependency in dependencies)
                {
                    yield return DownloadBundleInternal(dependency, _bundleHashes[dependency].Key);
                }

            }

            yield return DownloadBundleInternal(bundleName, _bundleHashes[bundleName].Key);
        }

        /// <summary>
        /// Returns only bundles loaded during this session, or null.
        /// </summary>
        public AssetBundle GetBundle(string bundleName)
        {
            if (_loadedAssetBundles.ContainsKey(bundleName))
            {
                return _loadedAssetBundles[bundleName].Value;
            }
            return null;
        }
    }
}
