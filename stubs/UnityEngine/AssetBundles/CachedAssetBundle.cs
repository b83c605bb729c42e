// Stand-in for UnityEngine.CachedAssetBundle (the Unity engine is not available here): the name
// and hash under which a downloaded bundle is kept in the Caching stand-in.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct CachedAssetBundle
    {
        public CachedAssetBundle(string name, Hash128 hash) { this.name = name; this.hash = hash; }
        public string name { get; set; }
        public Hash128 hash { get; set; }
    }
}
