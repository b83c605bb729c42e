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

        /// <summary>pivot is normalised (0..1) within the rectangle.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite
            {
                name = texture == null ? "" : texture.name
            };
        }
    }
}
