// Stand-in for the Unity engine: the immediate-mode GUI of the debug scripts (nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// Immediate-mode GUI controls placed by rectangle. Nothing is drawn.
    /// </summary>
    public static class GUI
    {
        /// <summary>Draws a label (nothing here).</summary>
        public static void Label(Rect position, string text)
        {
        }
    }

    /// <summary>
    /// Immediate-mode GUI controls placed by layout. Nothing is drawn and nothing is clicked: a button answers
    /// false and a text area answers the text it was given.
    /// </summary>
    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal()
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical()
        {
        }

        public static void EndVertical()
        {
        }

        /// <summary>Draws a label (nothing here).</summary>
        public static void Label(string text)
        {
        }

        /// <summary>A button: never clicked here.</summary>
        public static bool Button(string text)
        {
            return false;
        }

        /// <summary>A text area: answers its text unchanged.</summary>
        public static string TextArea(string text)
        {
            return text;
        }
    }
}
