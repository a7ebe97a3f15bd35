using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the game between its views (wheel, slot machine, own island, steal, attack, viewed island).
/// A transition plays the camera clip that CameraManager picks for the pair of views, runs the view
/// changes that the clip's events stand for, and when the clip ends sets the new state, calls the
/// caller's callback and raises OnTransitionEnd.
/// </summary>
public class TransitionManager : JellySingleton<TransitionManager, TransitionManager>
{
    #region Types

    /// <summary>
    /// The views of the main scene. Finished is the value of TransitioningState while no transition
    /// runs, and the state OnTransitionEnd reports.
    /// </summary>
    public enum TransitionState
    {
        Wheel,
        SlotMachine,
        MyIslandView,
        ViewOwnIsland,
        Steal,
        Attack,
        ViewIsland,
        Finished
    }

    /// <summary>
    /// What asked for the transition, for the views that react differently to a menu or popup.
    /// </summary>
    public enum TransitionTrigger
    {
        None,
        MenuButton,
        DailyMiniPopup
    }

    #endregion

    #region Fields

    /// <summary>
    /// Length used when the camera has no clip for a transition.
    /// </summary>
    public float DefaultTransitionTime = 1f;

    /// <summary>
    /// Raised at the end of every transition with TransitionState.Finished.
    /// </summary>
    public event Action<TransitionState> OnTransitionEnd;

    #endregion

    #region Properties

    public TransitionState CurrentState { get; private set; }

    /// <summary>
    /// The target of the running transition, Finished when none runs.
    /// </summary>
    public TransitionState TransitioningState { get; private set; }

    public TransitionTrigger CurrentTrigger { get; private set; }

    public bool IsTransitioning { get; private set; }

    #endregion

    #region Public Methods

    public override void Init()
    {
        CurrentState = TransitionState.Wheel;
        TransitioningState = TransitionState.Finished;
        CurrentTrigger = TransitionTrigger.None;
        IsTransitioning = false;
    }

    /// <summary>
    /// Moves to the given view. A request made while another transition runs waits for it to end;
    /// a request for the current view only calls the callback.
    /// </summary>
    public IEnumerator TransitionTo(TransitionState state, TransitionTrigger trigger = TransitionTrigger.None, Action callback = null)
    {
        while (IsTransitioning)
        {
            yield return null;
        }

        if (state == CurrentState)
        {
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        TransitionState from = CurrentState;
        IsTransitioning = true;
        TransitioningState = state;
        CurrentTrigger = trigger;

        float duration = PlayCameraTransition(from, state);
        RunLeaveEvents(from, state);
        RunEnterEvents(from, state);

        yield return new WaitForSeconds(duration);

        CurrentState = state;
        TransitioningState = TransitionState.Finished;
        IsTransitioning = false;

        if (state == TransitionState.Wheel)
        {
            IWheel wheel = Wheel.Instance;
            if (wheel != null && wheel.WheelButton != null)
            {
                wheel.WheelButton.OnTransitionToWheelComplete();
            }
        }

        if (callback != null)
        {
            callback();
        }

        if (OnTransitionEnd != null)
        {
            OnTransitionEnd(TransitionState.Finished);
        }

        // The popups queued at login (news, promotion, daily bonus) show once the player is on his island.
        GUIManager.Instance.ShowQueuedPopups();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Starts the camera clip and returns its length. As in Unity, an error in the clip is logged
    /// and the transition goes on, with the default length.
    /// </summary>
    private float PlayCameraTransition(TransitionState from, TransitionState to)
    {
        if (CameraManager.Instance == null)
        {
            return DefaultTransitionTime;
        }

        try
        {
            return CameraManager.Instance.Animate(from, to);
        }
        catch (Exception e)
        {
            Debug.LogWarning("No camera clip for " + from + " -> " + to + ": " + e.Message);
            return DefaultTransitionTime;
        }
    }

    /// <summary>
    /// The view changes for the view left behind (the leading events of the camera clips).
    /// </summary>
    private void RunLeaveEvents(TransitionState from, TransitionState to)
    {
        switch (from)
        {
            case TransitionState.MyIslandView:
                CameraEvent("BeginAnimateIslandShop");
                break;
            case TransitionState.SlotMachine:
                CameraEvent("BeginAnimateDailyVisibility");
                break;
            case TransitionState.Attack:
                CameraEvent("BeginHideCannon");
                CameraEvent("DisableAttackIslandShallowWater");
                break;
            case TransitionState.ViewIsland:
                CameraEvent("DisableAttackIslandShallowWater");
                break;
            case TransitionState.Steal:
                CameraEvent("HideTopWoodGUI");
                break;
        }
    }

    /// <summary>
    /// The view changes for the view reached (the later events of the camera clips).
    /// </summary>
    private void RunEnterEvents(TransitionState from, TransitionState to)
    {
        switch (to)
        {
            case TransitionState.Wheel:
            case TransitionState.SlotMachine:
            case TransitionState.MyIslandView:
                CameraEvent("AnimateWheelVisibility");
                if (from == TransitionState.Attack || from == TransitionState.Steal || from == TransitionState.ViewIsland)
                {
                    CameraEvent("ShowSideMenu");
                    CameraEvent("ShowTopRightMenu");
                }
                if (to == TransitionState.MyIslandView)
                {
                    IslandShop.Instance.gameObject.SetActive(true);
                    CameraEvent("BeginAnimateIslandShop");
                }
                else if (to == TransitionState.SlotMachine)
                {
                    CameraEvent("BeginAnimateDailyVisibility");
                }
                break;
            case TransitionState.Steal:
                CameraEvent("HideSideMenu");
                CameraEvent("HideStealAnimation");
                CameraEvent("ShowTopWoodGUI");
                CameraEvent("ShowCashKingAvatar");
                break;
            case TransitionState.Attack:
                CameraEvent("HideSideMenu");
                CameraEvent("EnableAttackIslandShallowWater");
                CameraEvent("BeginAnimateAttackGUI");
                break;
            case TransitionState.ViewIsland:
                CameraEvent("HideSideMenu");
                CameraEvent("HideWheel");
                CameraEvent("EnableAttackIslandShallowWater");
                break;
        }
    }

    /// <summary>
    /// Calls an animation-event method of the camera by name, as a clip event does (an exception in
    /// it is logged and does not stop the transition).
    /// </summary>
    private void CameraEvent(string methodName)
    {
        CameraManager camera = CameraManager.Instance;
        if (camera == null)
        {
            return;
        }

        camera.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
    }

    #endregion
}
