// Stand-in for the Unity engine: TouchScreenKeyboard, the on-screen keyboard; the start types into it.
namespace UnityEngine
{
    /// <summary>
    /// The on-screen keyboard. Nobody types on it here but the start (UnityStandIn.Engine.TypeText): the text
    /// appears at once and the keyboard is done one frame later.
    /// </summary>
    public class TouchScreenKeyboard
    {
        /// <summary>The keyboard opened last, while it is open.</summary>
        internal static TouchScreenKeyboard _current;

        private string _text;
        private bool _active;
        internal bool _done;
        internal int _doneCountdown;

        private TouchScreenKeyboard(string text)
        {
            _text = text ?? string.Empty;
            _active = true;
        }

        /// <summary>Opens the keyboard with that text.</summary>
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = 0, bool autocorrection = true,
            bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
        {
            TouchScreenKeyboard keyboard = new TouchScreenKeyboard(text);
            _current = keyboard;
            return keyboard;
        }

        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        /// <summary>True once the user finished typing.</summary>
        public bool done
        {
            get { return _done; }
        }

        /// <summary>True while shown; false closes it.</summary>
        public bool active
        {
            get { return _active; }
            set
            {
                _active = value;
                if (!value && _current == this)
                {
                    _current = null;
                }
            }
        }

        /// <summary>Called by the loop at the start of each frame: a typed keyboard is done one frame after the text came.</summary>
        internal static void BeginFrame()
        {
            TouchScreenKeyboard keyboard = _current;
            if (keyboard == null || keyboard._doneCountdown <= 0)
            {
                return;
            }
            keyboard._doneCountdown--;
            if (keyboard._doneCountdown == 0)
            {
                keyboard._done = true;
                keyboard._active = false;
                _current = null;
            }
        }
    }
}
