// Stand-in for the Unity engine: the GUI event being processed.
namespace UnityEngine
{
    /// <summary>
    /// A GUI event: its kind and, for a key event, the key and the shift state.
    /// </summary>
    public sealed class Event
    {
        private static Event _current = new Event();

        /// <summary>
        /// A blank event (of type Ignore).
        /// </summary>
        public Event()
        {
            type = EventType.Ignore;
        }

        /// <summary>The event being processed (a blank one when there is none).</summary>
        public static Event current
        {
            get { return _current; }
            set { _current = value ?? new Event(); }
        }

        /// <summary>Kind of the event.</summary>
        public EventType type { get; set; }

        /// <summary>The key of a key event.</summary>
        public KeyCode keyCode { get; set; }

        /// <summary>Whether shift was held.</summary>
        public bool shift { get; set; }
    }
}
