// Stand-in for the tk2d SDK: the sprite animator and its clips (no frames are drawn).
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tk2d sprite animation clip: its name and frame rate.
/// </summary>
[System.Serializable]
public class tk2dSpriteAnimationClip
{
    /// <summary>Name the clip is found by.</summary>
    public string name;

    /// <summary>Frames per second.</summary>
    public float fps = 30f;
}

/// <summary>
/// Plays tk2d sprite animation clips. The game's clips loop, so a clip plays until another one starts.
/// <see cref="GetClipByName"/> answers the clip of that name, made on first ask, since there is no animation asset.
/// </summary>
public class tk2dSpriteAnimator : MonoBehaviour
{
    /// <summary>The clips, listed by the scene or made when first asked for.</summary>
    public List<tk2dSpriteAnimationClip> Clips = new List<tk2dSpriteAnimationClip>();

    private tk2dSpriteAnimationClip _currentClip;

    #region Methods

    /// <summary>The clip of that name.</summary>
    public tk2dSpriteAnimationClip GetClipByName(string clipName)
    {
        foreach (tk2dSpriteAnimationClip clip in Clips)
        {
            if (clip != null && clip.name == clipName)
            {
                return clip;
            }
        }

        var made = new tk2dSpriteAnimationClip { name = clipName };
        Clips.Add(made);
        return made;
    }

    /// <summary>Whether that clip is playing now.</summary>
    public bool IsPlaying(tk2dSpriteAnimationClip clip)
    {
        return clip != null && _currentClip == clip;
    }

    /// <summary>Plays the clip from a point in it (seconds from its start), at the given frame rate.</summary>
    public void Play(tk2dSpriteAnimationClip clip, float clipStartTime, float overrideFps)
    {
        _currentClip = clip;
    }

    #endregion
}
