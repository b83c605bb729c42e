// Stand-in for UnityEngine.Light (the Unity engine is not available here): keeps the values the
// code fades and flickers; nothing is lit.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1f;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public float intensity { get { return m_Intensity; } set { m_Intensity = value < 0f ? 0f : value; } }
    }
}
