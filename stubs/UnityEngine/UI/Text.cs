// Stand-in for the Unity engine: Text, a UI label; the host lists its text as shown on screen.
using UnityStandIn;

namespace UnityEngine.UI
{
    /// <summary>A UI label. Its text counts as shown while it is active and enabled, and not faded out (its colour's alpha or a parent CanvasGroup's alpha at 0).</summary>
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
            get { return IsFadedOut() ? null : _text; }
        }

        private bool IsFadedOut()
        {
            if (color.a <= 0f)
            {
                return true;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && group.alpha <= 0f)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
