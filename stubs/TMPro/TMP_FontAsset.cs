// Stand-in for TMPro.TMP_FontAsset (TextMeshPro font asset; the add-on is not available here): a
// named ScriptableObject, loaded through Resources or an asset bundle. It holds no glyphs.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }
}
