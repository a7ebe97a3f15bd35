// Stand-in for the Unity engine: Text, a UI label; the host lists its text as shown on screen.
using UnityStandIn;

namespace UnityEngine.UI
{
    /// <summary>A UI label. Its text counts as shown while it is active and enabled.</summary>
    public class Text : MaskableGraphic, ITextDisplay
    {
        private string _text = string.Empty;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }

        string ITextDisplay.DisplayedText
        {
            get { return _text; }
        }
    }
}
