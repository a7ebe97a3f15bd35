// Stand-in for the Unity engine: RectTransform, the Transform of a UI element.
namespace UnityEngine
{
    /// <summary>
    /// The Transform of a UI element: a rectangle placed against its parent's anchors.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        internal RectTransform()
        {
        }

        /// <summary>The position of the pivot relative to the anchors.</summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>The size of the rectangle beyond the distance between the anchors.</summary>
        public Vector2 sizeDelta { get; set; }
    }
}
