// Stand-in for the uSequencer SDK (WellFired): a cut-scene sequence that plays for its duration on the engine's clock (nothing is animated).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A uSequencer sequence. <see cref="Play"/> runs it for <see cref="Duration"/> seconds of engine time (0 by
/// default: it ends on the next frame), then raises <see cref="PlaybackFinished"/>; a looping sequence starts
/// over instead of stopping. <see cref="Stop"/> stops and rewinds it. On the way it sends its timeline's
/// <see cref="Events"/> (a message to an object under the sequence's parent, by path) as their times pass.
/// </summary>
public class USSequencer : MonoBehaviour
{
    /// <summary>An event of the sequence's timeline: a message sent to an object when the time is reached.</summary>
    [Serializable]
    public class TimelineEvent
    {
        public float FireTime;
        public string ReceiverPath;
        public string Message;
    }

    /// <summary>The timeline's events, as the scene set them.</summary>
    public List<TimelineEvent> Events = new List<TimelineEvent>();

    /// <summary>Length of the sequence in seconds.</summary>
    [SerializeField]
    private float _duration;

    [SerializeField]
    private bool _isLooping;

    private bool _isPlaying;
    private float _runningTime;

    /// <summary>Raised each time the sequence reaches its end.</summary>
    public event Action<USSequencer> PlaybackFinished;

    #region Properties

    /// <summary>Whether the sequence starts over when it ends.</summary>
    public bool IsLopping
    {
        get { return _isLooping; }
        set { _isLooping = value; }
    }

    /// <summary>Length of the sequence in seconds.</summary>
    public float Duration
    {
        get { return _duration; }
        set { _duration = value; }
    }

    /// <summary>Whether the sequence is playing.</summary>
    public bool IsPlaying
    {
        get { return _isPlaying; }
    }

    /// <summary>Seconds into the sequence.</summary>
    public float RunningTime
    {
        get { return _runningTime; }
        set { _runningTime = Mathf.Max(0f, value); }
    }

    #endregion

    #region Methods

    /// <summary>Plays the sequence from where it is (its start, unless it was set part way).</summary>
    public void Play()
    {
        _isPlaying = true;
        Debug.Log("uSequencer: " + (transform.parent == null ? name : transform.parent.name) + " plays for " + _duration + " s" + (_isLooping ? ", looping" : string.Empty));
    }

    /// <summary>Stops the sequence and rewinds it to its start.</summary>
    public void Stop()
    {
        _isPlaying = false;
        _runningTime = 0f;
    }

    private void Update()
    {
        if (!_isPlaying)
        {
            return;
        }

        float before = _runningTime;
        _runningTime += Time.deltaTime;
        foreach (TimelineEvent e in Events)
        {
            if (e.FireTime >= before && e.FireTime < _runningTime)
            {
                Transform receiver = transform.parent == null ? null : transform.parent.Find(e.ReceiverPath);
                if (receiver != null)
                {
                    receiver.gameObject.SendMessage(e.Message, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
        if (_runningTime < _duration)
        {
            return;
        }

        _runningTime = 0f;
        if (!_isLooping)
        {
            _isPlaying = false;
        }

        Action<USSequencer> handler = PlaybackFinished;
        if (handler != null)
        {
            handler(this);
        }
    }

    #endregion
}
