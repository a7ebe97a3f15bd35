// Stand-in for the Unity engine: BaseRaycaster, what lets the pointer reach UI elements.
namespace UnityEngine.EventSystems
{
    /// <summary>Lets the pointer reach the UI elements below it; a disabled one stops taps on them.</summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
