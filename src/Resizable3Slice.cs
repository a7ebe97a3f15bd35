using UnityEngine;

/// <summary>
/// A background of three sprites (left cap, stretching middle, right cap) that can be resized
/// to a width: the middle is stretched and the caps are moved to its ends.
/// </summary>
public class Resizable3Slice : MonoBehaviour
{
    #region Nested Types

    /// <summary>
    /// One piece of the background: the object of one of its sprites.
    /// </summary>
    [RequireComponent(typeof(tk2dSprite))]
    public class Part : MonoBehaviour
    {
        public tk2dSprite Sprite
        {
            get { return GetComponent<tk2dSprite>(); }
        }
    }

    #endregion

    #region Fields

    public Part LeftBackground;
    public Part MidBackground;
    public Part RightBackground;

    #endregion

    #region Properties

    /// <summary>
    /// The bounds of the three pieces together, in world space.
    /// </summary>
    public Bounds Bounds
    {
        get
        {
            Bounds bounds = MidBackground.Sprite.GetBounds();
            bounds.Encapsulate(LeftBackground.Sprite.GetBounds());
            bounds.Encapsulate(RightBackground.Sprite.GetBounds());
            return bounds;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Makes the whole background the given world width (at least the two caps): the middle
    /// takes what the caps leave and stays where it is, the caps touch its ends.
    /// </summary>
    public void Resize(float width)
    {
        tk2dSprite left = LeftBackground.Sprite;
        tk2dSprite mid = MidBackground.Sprite;
        tk2dSprite right = RightBackground.Sprite;

        float leftWidth = left.GetBounds().size.x;
        float rightWidth = right.GetBounds().size.x;
        float midWidth = Mathf.Max(0f, width - leftWidth - rightWidth);

        // The middle's width is proportional to its scale, e.g. scale 2 over width 100 and a
        // wanted width of 300 gives scale 6.
        float oldMidWidth = mid.GetBounds().size.x;
        Vector3 scale = mid.scale;
        if (oldMidWidth > 0f)
        {
            scale.x = scale.x / oldMidWidth * midWidth;
            mid.scale = scale;
        }

        Vector3 center = mid.transform.position;
        Vector3 leftPosition = left.transform.position;
        leftPosition.x = center.x - (midWidth + leftWidth) * 0.5f;
        left.transform.position = leftPosition;

        Vector3 rightPosition = right.transform.position;
        rightPosition.x = center.x + (midWidth + rightWidth) * 0.5f;
        right.transform.position = rightPosition;
    }

    #endregion
}
