// Stand-in for the Unity engine: the 3D text component (its text is what the host lists on screen).
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>
    /// Text shown in the world. Its text is listed by the host's screen command.
    /// </summary>
    public sealed class TextMesh : Component, ITextDisplay
    {
        private string _text = string.Empty;

        /// <summary>The text shown.</summary>
        public string text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <inheritdoc/>
        public string DisplayedText { get { return _text; } }
    }
}
