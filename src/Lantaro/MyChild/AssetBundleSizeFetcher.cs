/*
 * Looks up and caches the download size of bundles by sending a HEAD request to the primary
 * address and reading its Content-Length header. Only one request is tracked at a time: starting a
 * new lookup cancels the previous one, and the superseded coroutine notices this and exits. Sizes
 * are cached per bundle name for the session, and SizeSuffix turns a byte count into text such as
 * 1.5 KB.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using PRIBEVAN;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace Lantaro.MyChild
{
    public class AssetBundleSizeFetcher
    {
        private static Dictionary<string, long> _cachedBundleSizes = new Dictionary<string, long>();
        private static UnityWebRequest _fileSizeWebRequest;

        public static bool HasCachedBundleSize(string bundleName)
        {
            return _cachedBundleSizes.ContainsKey(bundleName);
        }

        /// <summary>
        /// Throws when the name is absent, so check HasCachedBundleSize first.
        /// </summary>
        public static long GetCachedBundleSize(string bundleName)
        {
            return _cachedBundleSizes[bundleName];
        }

        public static IEnumerator GetFileSize(string bundleName)
        {
            // A new lookup replaces any lookup still running.
            if (_fileSizeWebRequest != null)
            {
                CancelFileSizeDownload();
            }
            
            UnityWebRequest request = UnityWebRequest.Head(AssetBundleUtilities.GetPath(bundleName, true));
            _fileSizeWebRequest = request;
            _fileSizeWebRequest.timeout = 2; // Cut off time after 2 seconds
           
            yield return request.SendWebRequest();
            // Another call replaced this request while it was waiting, so its result is discarded.
            if (_fileSizeWebRequest != request)
            {
                yield break;
            }
            

            if (_fileSizeWebRequest.result != UnityWebRequest.Result.Success)
            {
                Log.Error("AssetBundle", "Error getting content length for file: " + _fileSizeWebRequest.error);
            }
            else
            {
                // Convert.ToInt64 returns 0 for a null string, so a missing header also lands in
                // the zero branch and nothing is cached.
                long size = Convert.ToInt64(_fileSizeWebRequest.GetResponseHeader("Content-Length"));
                if (size == 0L)
                {
                    Log.Error("AssetBundle", "Got 0 as content-length for bundle: " +  bundleName);
                    yield break;
                }

                _cachedBundleSizes[bundleName] = size;
            }
        }
        
        /// <summary>
        /// Aborts an unfinished request, disposes it, and clears the field so that a waiting
        /// coroutine sees it has been replaced.
        /// </summary>
        public static void CancelFileSizeDownload()
        {
            if (_fileSizeWebRequest != null)
            {
                if (_fileSizeWebRequest.isDone)
                {
                    _fileSizeWebRequest.Dispose();
                }
                else
                {
                    _fileSizeWebRequest.Abort();
                    _fileSizeWebRequest.Dispose();
                }

                _fileSizeWebRequest.Dispose();
            }
            
            _fileSizeWebRequest = null;
        }

        /// <summary>
        /// Example: 1536 gives a line break followed by (1.5 KB).
        /// </summary>
        public static string GetSizeText(long size)
        {
            return "\n(" + SizeSuffix(size) + ")";
        }

        private static readonly string[] SizeSuffixes =
            { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        /// <summary>
        /// Example: 1536 gives magnitude 1 and 1.5, printed as 1.5 KB. 1048000 gives 1023.4375 KB,
        /// which rounds to 1000 or more, so it becomes about 0.99945 MB, printed as 1.0 MB.
        /// </summary>
        private static string SizeSuffix(long value, int decimalPlaces = 1)
        {
            if (decimalPlaces < 0)
            {
                throw new ArgumentOutOfRangeException("decimalPlaces");
            }

            if (value < 0) { return "-" + SizeSuffix(-value); }
            if (value == 0) { return string.Format("{0:n" + decimalPlaces + "} bytes", 0); }

            // magnitude is 0 for bytes, 1 for KB, 2, for MB, etc.
            int magnitude = (int)Math.Log(value, 1024);

            // 1L << (magnitude * 10) == 2 ^ (10 * magnitude) 
            // [i.e. the number of bytes in the unit corresponding to magnitude]
            decimal adjustedSize = (decimal)value / (1L << (magnitude * 10));

            // make adjustment when the value is large enough that
            // it would round up to 1000 or more
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                magnitude += 1;
                adjustedSize /= 1024;
            }

            return string.Format("{0:n" + decimalPlaces + "} {1}",
                adjustedSize,
                SizeSuffixes[magnitude]);
        }
    }
}
