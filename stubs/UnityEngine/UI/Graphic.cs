// Stand-in for the Unity engine: Graphic and MaskableGraphic, the bases of drawn UI elements.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A drawn UI element (nothing is drawn here).</summary>
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    /// <summary>A drawn UI element that a mask can clip.</summary>
    public abstract class MaskableGraphic : Graphic
    {
    }
}
