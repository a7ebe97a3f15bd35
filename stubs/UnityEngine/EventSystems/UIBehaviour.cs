// Stand-in for the Unity engine: UIBehaviour, the base of UI components.
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        /// <summary>Active and enabled.</summary>
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}
