// Stand-in for UnityEngine.Texture, Texture2D and Sprite (the Unity engine is not available here):
// sizes and the sprite's rectangle are kept; there are no pixels.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            name = "";
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        Sprite() { name = ""; }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>The pivot in pixels from the rectangle's bottom-left corner, as Unity gives it.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>pivot is normalised (0..1) within the rectangle.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                name = texture == null ? "" : texture.name,
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit
            };
        }
    }
}
