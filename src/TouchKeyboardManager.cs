/*
 * A singleton that runs one text-entry session for an ITouchKeyboardTarget. Open records the
 * target and length limit, then opens the OS keyboard (IsMobile is true) or seeds the text for the
 * PC path. Each Update copies the keyboard text through the Text setter, which forwards every
 * change to the target. ProcessText then filters and truncates the text, and the cleaned result
 * goes back to the keyboard and the target. Close drops the keyboard and the target.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class TouchKeyboardManager : JellySingleton<TouchKeyboardManager, TouchKeyboardManager>
{
    [SerializeField] private string _text;

    public static readonly bool IsMobile = true;
    private TouchScreenKeyboard _mobileKeyboard;
    private bool _capsLockOn;
    private int _maxLength = -1;

    public ITouchKeyboardTarget Target { get; private set; }

    public string Text
    {
        get
        {
            return _text;
        }
        // An equal value returns early, so the target is notified only when the text really
        // changes.
        private set
        {
            if (value.Equals(_text))
            {
                return;
            } 

            _text = value;
            if (Target != null)
            {
                Target.OnInputChanged(value);
            }
        }
    }




    /// <summary>
    /// Removes every character that is not an ASCII letter, digit or whitespace, so "Hi, Bob!"
    /// becomes "Hi Bob". Truncation applies only when _maxLength is above -1: a limit of 5 turns
    /// "Hello World" into "Hello".
    /// </summary>
    private string ProcessText(string text)
    {
        string processedText = Regex.Replace(text, "[^A-Za-z0-9\\s]", string.Empty);
        if (_maxLength > -1 && _maxLength < processedText.Length)
        {
            processedText = processedText.Substring(0, _maxLength);
        }

        return processedText;
    }

    private void Update()
    {
        if (!IsMobile)
        {
            return;
        }

        // Nothing is read once the keyboard reports done or has been released by Close.
        if (_mobileKeyboard == null || _mobileKeyboard.done)
        {
            return;
        }

        // The raw text goes to the target before filtering, so typing "a!" first reports "a!" and
        // then "a". The cleaned text is also written back to the OS keyboard.
        Text = _mobileKeyboard.text;
        var processedText = ProcessText(_mobileKeyboard.text);
        if (!_mobileKeyboard.text.Equals(processedText))
        {
            _mobileKeyboard.text = processedText;
        }

        if (Text != processedText)
        {
            Text = processedText;
        }
    }

    private void PCKeyboard()
    {
        if (Event.current.type == EventType.KeyDown)
        {
            // Key names are single letters such as "A" or "AlphaN" for top-row digits. Cast to
            // char, Unity's letter codes are lowercase ASCII, so shift or caps lock appends the
            // uppercase name instead.
            string s = Event.current.keyCode.ToString();
            if (s.Length == 1 || s.Contains("Alpha"))
            {
                if (char.IsLetter((char)Event.current.keyCode))
                {
                    if (Event.current.shift || _capsLockOn)
                    {
                        Text += Event.current.keyCode.ToString();
                    }
                    else
                    {
                        Text += (char)Event.current.keyCode;
                    }
                }
                else if (char.IsNumber((char)Event.current.keyCode))
                {
                    Text += (char)Event.current.keyCode;
                }
            }

            if (Input.GetKeyUp(KeyCode.CapsLock))
            {
                _capsLockOn = !_capsLockOn;
            }

            // A space is added only after some text, so the input never starts with one.
            if (Event.current.keyCode == KeyCode.Space)
            {
                if (_text.Length > 0)
                {
                    Text += " ";
                }
            }
            else if (Event.current.keyCode == KeyCode.Backspace)
            {
                if (Text.Length > 0)
                {
                    Text = _text.Remove(Text.Length - 1);
                }
            }
        }

        // Every OnGUI pass re-filters and truncates the text, whatever event it was.
        Text = ProcessText(Text);
    }



    private void OnGUI()
    {
        if (!IsMobile)
        {
            PCKeyboard();
        }
    }

    public override void Init()
    {
        
    }

    public void Open(ITouchKeyboardTarget inputTarget, string initialText, string placeHolderText = "",  int maxLength = -1)
    {
        if (IsMobile)
        {
            // The keyboard opens as ASCII-capable with autocorrection, multiline and secure input
            // off, alert mode on, and the given placeholder.
            _mobileKeyboard = TouchScreenKeyboard.Open(initialText, TouchScreenKeyboardType.ASCIICapable, false, false, false, true, placeHolderText);
        }
        else
        {
            // Assigned to the field directly, so the target is not notified of the initial text.
            _text = initialText;
        }

        Target = inputTarget;
        _maxLength = maxLength;
    }

    /// <summary>
    /// The field is cleared before the keyboard is deactivated, so Update stops reading it at once.
    /// Passing clear empties the text without notifying the target.
    /// </summary>
    public void Close(bool clear = false)
    {
        if (IsMobile && _mobileKeyboard != null)
        {
            TouchScreenKeyboard key = _mobileKeyboard;
            _mobileKeyboard = null;
            key.active = false;
        } 

        if (clear)
        {
            _text = string.Empty;
        }
        Target = null;
    }
}
