using System;
using UnityEngine;

/// <summary>
/// A countdown on engine time: Init sets the time left, Run starts or resumes it, Pause freezes
/// it. While it runs, OnTimerTick gets the time left each time a whole second passes (and at
/// Run); when it reaches the end time, OnTimerDone is raised once and it stops.
/// </summary>
public class TimeCounter : MonoBehaviour
{
    #region Events, Properties + Fields

    public event Action<TimeSpan> OnTimerTick;
    public event Action OnTimerDone;

    private float _secondsLeft;
    private float _endSeconds;
    private bool _isRunning;
    private bool _isDone;
    private int _lastTickSecond = -1;

    #endregion

    #region Public Methods

    /// <summary>
    /// Sets the countdown to run from seconds down to endSeconds, paused. Answers false when
    /// there is nothing to count (seconds not above endSeconds); then Run ends it at once.
    /// </summary>
    public bool Init(float seconds, float endSeconds = 0f)
    {
        _secondsLeft = seconds;
        _endSeconds = endSeconds;
        _isRunning = false;
        _isDone = false;
        _lastTickSecond = -1;
        return seconds > endSeconds;
    }

    /// <summary>
    /// Starts or resumes the countdown.
    /// </summary>
    public void Run()
    {
        if (_isDone)
        {
            return;
        }

        _isRunning = true;
        _lastTickSecond = -1;
        Advance(0f);
    }

    /// <summary>
    /// Freezes the countdown where it is.
    /// </summary>
    public void Pause()
    {
        _isRunning = false;
    }

    #endregion

    #region Unity Methods

    private void Update()
    {
        if (_isRunning)
        {
            Advance(Time.deltaTime);
        }
    }

    #endregion

    #region Private Methods

    private void Advance(float deltaTime)
    {
        _secondsLeft -= deltaTime;

        if (_secondsLeft <= _endSeconds)
        {
            _secondsLeft = _endSeconds;
            _isRunning = false;
            _isDone = true;
            if (OnTimerDone != null)
            {
                OnTimerDone();
            }
            return;
        }

        // Shown time is rounded up, so 59.2 seconds left reads 1:00 until it drops to 59.
        int second = Mathf.CeilToInt(_secondsLeft);
        if (second != _lastTickSecond)
        {
            _lastTickSecond = second;
            if (OnTimerTick != null)
            {
                OnTimerTick(TimeSpan.FromSeconds(second));
            }
        }
    }

    #endregion
}
