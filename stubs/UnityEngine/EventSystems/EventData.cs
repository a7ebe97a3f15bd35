// Stand-in for the Unity engine: the data of UI events and the click handler interface.
namespace UnityEngine.EventSystems
{
    /// <summary>Marks a UI event handler.</summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>Receives a click (press and release on the same element).</summary>
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>The data of a UI event.</summary>
    public class BaseEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            _eventSystem = eventSystem;
        }

        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }
    }

    /// <summary>The data of a pointer event.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }
    }
}
