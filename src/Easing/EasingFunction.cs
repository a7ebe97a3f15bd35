namespace Easing
{
    /// <summary>
    /// An ease: the value between start and end at the given progress (0 at the start, 1 at the
    /// end). Back and Elastic eases overshoot, so the result can leave the start..end range.
    /// </summary>
    public delegate float EasingFunction(float start, float end, float value);
}
