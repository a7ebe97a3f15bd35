// Stand-in for the Unity engine: Selectable and the UI controls built on it (Button, Toggle, InputField, Slider, Scrollbar).
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityStandIn;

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

    /// <summary>A UI text field, shown with its text: setting text calls onValueChange. A click opens the on-screen keyboard, whose text it takes.</summary>
    public class InputField : Selectable, IPointerClickHandler, ITextDisplay
    {
        /// <summary>The listeners of a change of text.</summary>
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string _text = string.Empty;
        private OnChangeEvent _onValueChange = new OnChangeEvent();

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

        private TouchScreenKeyboard _keyboard;

        string ITextDisplay.DisplayedText
        {
            get { return _text; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
            {
                _keyboard = TouchScreenKeyboard.Open(_text);
            }
        }

        private void LateUpdate()
        {
            if (_keyboard == null)
            {
                return;
            }
            text = _keyboard.text;
            if (_keyboard.done || !_keyboard.active)
            {
                _keyboard = null;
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
