// Stand-in for the Unity engine: Selectable and the UI controls built on it (Button, Toggle, InputField, Slider, Scrollbar).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A UI control the user can act on while interactable.</summary>
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>Active, enabled and interactable.</summary>
        public virtual bool IsInteractable()
        {
            return interactable && IsActive();
        }
    }

    /// <summary>A UI button: a click calls onClick.</summary>
    public class Button : Selectable, IPointerClickHandler
    {
        /// <summary>The listeners of a click.</summary>
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
            {
                _onClick.Invoke();
            }
        }
    }

    /// <summary>A UI check box: a click flips isOn, which calls onValueChanged.</summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        /// <summary>The listeners of a change of isOn.</summary>
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        private bool _isOn = true;
        private ToggleEvent _onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                _onValueChanged.Invoke(value);
            }
        }

        public ToggleEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }

    /// <summary>A UI text field: setting text calls onValueChange; a tap opens the on-screen keyboard, whose text comes into the field.</summary>
    public class InputField : Selectable, IPointerClickHandler
    {
        /// <summary>The listeners of a change of text.</summary>
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = string.Empty;
        private OnChangeEvent _onValueChange = new OnChangeEvent();
        private TouchScreenKeyboard _keyboard;

        public string text
        {
            get { return _text; }
            set
            {
                string v = value ?? string.Empty;
                if (_text == v)
                {
                    return;
                }
                _text = v;
                _onValueChange.Invoke(v);
            }
        }

        public OnChangeEvent onValueChange
        {
            get { return _onValueChange; }
            set { _onValueChange = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            _keyboard = TouchScreenKeyboard.Open(_text);
        }

        private void Update()
        {
            if (_keyboard != null)
            {
                text = _keyboard.text;
                _keyboard = _keyboard.done ? null : _keyboard;
            }
        }
    }

    /// <summary>A UI slider.</summary>
    public class Slider : Selectable
    {
        public float value { get; set; }
    }

    /// <summary>A UI scroll bar.</summary>
    public class Scrollbar : Selectable
    {
    }
}
