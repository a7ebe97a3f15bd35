// Stand-in for the Unity engine: the UI canvas and canvas group (nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// The root of a Unity UI hierarchy.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
    }

    /// <summary>
    /// Fades and blocks the UI elements below it.
    /// </summary>
    public sealed class CanvasGroup : Behaviour
    {
        private float _alpha = 1f;
        private bool _blocksRaycasts = true;

        /// <summary>Opacity of the group in [0, 1].</summary>
        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }

        /// <summary>Whether the group's elements take taps.</summary>
        public bool blocksRaycasts
        {
            get { return _blocksRaycasts; }
            set { _blocksRaycasts = value; }
        }
    }
}
