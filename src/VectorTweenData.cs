using Easing;
using UnityEngine;

/// <summary>
/// Settings of one Vector3 tween (target, time, ease), kept together so a screen can hold a show
/// and a hide tween as fields and play them with Vector3JellyTween.Play(data).
/// </summary>
[System.Serializable]
public class VectorTweenData
{
    public Vector3 Target;
    public float Time = 1f;
    public EaseType EaseType = EaseType.Linear;
}
