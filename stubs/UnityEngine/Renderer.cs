// Stand-in for UnityEngine.Renderer and SpriteRenderer (the Unity engine is not available here):
// they keep what is set on them; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }
}
