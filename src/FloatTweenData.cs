using Easing;

/// <summary>
/// Settings of one number tween (from, to, time, ease), held in the inspector.
/// </summary>
[System.Serializable]
public class FloatTweenData
{
    public float From;
    public float To = 1f;
    public float Time = 1f;
    public EaseType EaseType = EaseType.Linear;
}
