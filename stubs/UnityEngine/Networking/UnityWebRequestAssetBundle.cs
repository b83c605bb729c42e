// Stand-in for UnityEngine.Networking.UnityWebRequestAssetBundle (the Unity engine is not
// available here): a GET request with a DownloadHandlerAssetBundle; with a valid hash that the
// Caching folder holds, the bundle comes from the cache without any traffic.
namespace UnityEngine.Networking
{
    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc = 0)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAssetBundle(uri, hash, crc) };
        }
    }
}
