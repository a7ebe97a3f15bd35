/*
 * Maps each WheelAnimationType to one of three WheelAnimation fields set in the scene and drives
 * it. Showing activates the animation's object, rewinds it, and starts its Play coroutine; hiding
 * only deactivates the object. A per-type query counts as playing only while the object is active
 * in the hierarchy, so a hidden animation reads as stopped even before its clip end time. A null
 * field makes show and hide do nothing, and length and playing queries return 0 and false.
 */
using UnityEngine;

/// <summary>
/// Plays the wheel's result animations (the spin bottle, the steal map, the shield) and tells
/// whether any of them is still playing.
/// </summary>
public class WheelAnimationManager : JellySingleton<IWheelAnimationManager, WheelAnimationManager>, IWheelAnimationManager
{
    #region Fields

    public StealAnimation StealAnimation;
    public SpinAnimation SpinAnimation;
    public ShieldAnimation ShieldAnimation;

    #endregion

    #region Public Methods

    public override void Init()
    {
    }

    /// <summary>
    /// Shows the animation's object and plays it from its start.
    /// </summary>
    public void ShowWheelAnimation(WheelAnimationType wheelAnimationType)
    {
        WheelAnimation animation = GetAnimation(wheelAnimationType);
        if (animation == null)
        {
            return;
        }

        // The object goes active first because a coroutine cannot start on an inactive GameObject.
        animation.gameObject.SetActive(true);
        // The rewind and cleared end time let a repeated show restart the clip from its first
        // frame.
        animation.ResetAnimation();
        // The coroutine runs on the animation's own component, so deactivating that object stops
        // it.
        animation.StartCoroutine(animation.Play());
    }

    public void HideWheelAnimation(WheelAnimationType wheelAnimationType)
    {
        WheelAnimation animation = GetAnimation(wheelAnimationType);
        if (animation == null)
        {
            return;
        }

        animation.gameObject.SetActive(false);
    }

    /// <summary>
    /// True while any of the result animations plays.
    /// </summary>
    public bool IsPlaying()
    {
        return IsPlaying(WheelAnimationType.Steal) || IsPlaying(WheelAnimationType.Spins) || IsPlaying(WheelAnimationType.Shield);
    }

    public bool IsPlaying(WheelAnimationType wheelAnimationType)
    {
        WheelAnimation animation = GetAnimation(wheelAnimationType);
        return animation != null && animation.gameObject.activeInHierarchy && animation.IsPlaying();
    }

    public float GetAnimationLength(WheelAnimationType wheelAnimationType)
    {
        WheelAnimation animation = GetAnimation(wheelAnimationType);
        return animation == null ? 0 : animation.GetAnimationLength();
    }

    #endregion

    #region Private Methods

    private WheelAnimation GetAnimation(WheelAnimationType wheelAnimationType)
    {
        switch (wheelAnimationType)
        {
            case WheelAnimationType.Steal:
                return StealAnimation;
            case WheelAnimationType.Spins:
                return SpinAnimation;
            case WheelAnimationType.Shield:
                return ShieldAnimation;
            default:
                // Only values outside the three cases throw; an unassigned field for a listed type
                // returns null instead.
                throw new System.ArgumentOutOfRangeException("wheelAnimationType");
        }
    }

    #endregion
}
