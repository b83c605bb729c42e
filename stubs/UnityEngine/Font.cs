// Stand-in for UnityEngine.Font and FontStyle (the Unity engine is not available here): a font is
// a name; no glyphs.
namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

    public sealed class Font : Object
    {
        public Font() { name = ""; }
        public Font(string name) { this.name = name; }
    }
}
