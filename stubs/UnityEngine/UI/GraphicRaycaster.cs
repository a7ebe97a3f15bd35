// Stand-in for the Unity engine: GraphicRaycaster, the pointer's way into a canvas.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>Lets taps reach the UI elements below it while enabled.</summary>
    public class GraphicRaycaster : BaseRaycaster
    {
    }
}
