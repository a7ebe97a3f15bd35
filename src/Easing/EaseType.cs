namespace Easing
{
    /// <summary>
    /// How a tween moves from its start to its end. A value is a curve (Quad, Cubic, Quart, Quint,
    /// Expo, Circular, Back, Elastic, Bounce) combined with a direction (In, Out, InOut), so
    /// <c>Out | Bounce</c> is a valid ease. The named values are such combinations under the names
    /// the game uses. Linear has neither part. A direction without a curve eases quadratically; a
    /// curve without a direction eases out.
    /// </summary>
    public enum EaseType
    {
        Linear = 0,

        #region Curves

        Quad = 1,
        Cubic = 2,
        Quart = 3,
        Quint = 4,
        Expo = 5,
        Circular = 6,
        Back = 7,
        Elastic = 8,
        Bounce = 9,

        #endregion

        #region Directions

        In = 0x100,
        Out = 0x200,
        InOut = In | Out,

        #endregion

        #region Named combinations

        EaseInCubic = In | Cubic,
        EaseInQuart = In | Quart,
        EaseInExpo = In | Expo,
        ExpoIn = In | Expo,
        InExpo = In | Expo,
        EaseInBack = In | Back,
        OutQuad = Out | Quad,
        easeOutQuart = Out | Quart,
        EaseOutQuint = Out | Quint,
        EaseOutExpo = Out | Expo,
        EaseOutCirc = Out | Circular,
        EaseOutBack = Out | Back,
        easeOutBack = Out | Back,
        EaseOutElastic = Out | Elastic,
        OutBounce = Out | Bounce,
        EaseInOutQuad = InOut | Quad,
        easeInOutQuad = InOut | Quad,
        EaseInOutCubic = InOut | Cubic,
        InOutBack_Island = InOut | Back,

        #endregion
    }
}
