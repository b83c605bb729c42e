/*
 * Builds download addresses for asset bundles and holds the shared bundle format version. Each
 * address is a base address, then the platform folder, then the bundle name. The primary base is
 * fixed, while the fallback base starts as the placeholder "Undefined" until the service sets it
 * from remote settings. Example on Android: bundle fonts resolves to the primary base followed by
 * Android/fonts.
 */
using UnityEngine;

namespace Lantaro.MyChild
{
    public class AssetBundleUtilities
    {
        private const string DB_URL = "https://assets.example/gamedata/release_v5/";

        /// <summary>
        /// Stored with each bundle hash; raising it makes IsBundleIsCached reject bundles recorded
        /// with a lower value.
        /// </summary>
        public const int BUNDLE_VERSION = 2;
        
        private static string FALLBACK_URL = "Undefined";

        public static void SetFallbackUrl(string url)
        {
            FALLBACK_URL = url;
        }

        public static string GetPlatformName()
        {
            return GetPlatformForAssetBundles(Application.platform);
        }

        /// <summary>
        /// Platforms other than these three give null, which leaves the platform folder empty in
        /// built paths.
        /// </summary>
        private static string GetPlatformForAssetBundles(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                case RuntimePlatform.WindowsPlayer:
                    return "Windows";
            }
            return null;
        }

        public static bool HasFallbackUrl()
        {
            // The placeholder counts as no fallback, so loaders stay on the primary address until
            // a fallback address is set.
            return !string.IsNullOrEmpty(FALLBACK_URL) && FALLBACK_URL != "Undefined";
        }

        public static string GetPathFromProvidedBundleName(string bundleName)
        {
            return DB_URL + GetPlatformName() + "/" + bundleName;
        }

        public static string GetPath(string bundleName, bool primary = true)
        {
            if (primary)
            {
                return DB_URL + GetPlatformName() + "/" + bundleName;
            }

            return FALLBACK_URL + GetPlatformName() + "/" + bundleName;
        }

        public string GetPathRelativeToDatabase(string bundleName)
        {
            return GetPlatformName() + "/" + bundleName;
        }

        public static void PrintManifestDetails(AssetBundleManifest manifest)
        {
            var bundles = manifest.GetAllAssetBundles();
            foreach (var bundle in bundles)
            {
                var dependencies = manifest.GetAllDependencies(bundle);
                foreach (var dependency in dependencies)
                {

                }
            }
        }
    }
}
