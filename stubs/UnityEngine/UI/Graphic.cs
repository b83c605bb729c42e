// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (uGUI's drawable base; the Unity engine
// is not available here): a component keeping its colour and raycast flag. Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public abstract class MaskableGraphic : Graphic { }
}
