// Stand-in for the Unity engine: EventSystem, the sender of UI events (the loop sends clicks itself).
namespace UnityEngine.EventSystems
{
    /// <summary>The UI event sender. Taps on UI elements are sent by the stand-in's loop; this only names the current one.</summary>
    public class EventSystem : UIBehaviour
    {
        /// <summary>The enabled EventSystem, or null.</summary>
        public static EventSystem current
        {
            get { return FindObjectOfType<EventSystem>(); }
        }
    }
}
