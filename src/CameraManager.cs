/*
 * Drives the camera's state-to-state transitions by playing named clips on its Animation
 * component, and holds screen-space conversion helpers. The public Animate(from, to) turns a state
 * pair into a clip name, a direction and a speed. The private overload then rewinds the clip,
 * plays it through AnimationUtil, reports the end through OnAnimationComplete and returns the
 * scaled length. The small private methods switch menus, the wheel, clouds, waves and other
 * singletons; two of them flip stored flags on each call, so their calls must alternate. Other
 * entry points play the slot-result, chest and enemy-island clips or tween the camera, and static
 * methods map points between the main and tk2d cameras.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class CameraManager : JellySingleton<CameraManager, CameraManager>
{
    /// <summary>
    /// These strings are clip names looked up in the camera's Animation component, so each must
    /// match a clip exactly, including spaces and the "(Return)" suffix.
    /// </summary>
    private const string WHEEL_TO_SLOT = "WheelToSlot";
    private const string WHEEL_TO_MY_ISLAND = "WheelToMyIsland";
    private const string MY_ISLAND_TO_SLOT = "MyIslandToSlot";
    private const string WHEEL_TO_STEAL_POINT = "WheelToIslandsPoint";
    private const string STEAL_POINT_TO_WHEEL = "PointToWheel";
    private const string WHEEL_TO_ATTACK = "WheelToAttack";
    private const string ATTACK_TO_WHEEL = "WheelToAttack (Return)";

    private const string SLOT_RESULT_ANIMATION = "Slot Machine Result";
    private const string ZOOM_ON_CHEST_ANIMATION = "Zoom On Chest";
    private const string ZOOM_ON_CHEST_ANIMATION_RETURN = "Zoom On Chest (return)";

    /// <summary>
    /// Format string for the enemy-island zoom clips; {0} gets the 1-based island number, so index
    /// 0 gives "PointToIsland1".
    /// </summary>
    private const string SPOT_TO_ISLAND = "PointToIsland{0}";
    private const string MY_ISLAND_TO_WHEEL = "MyIslandToWheel";
    private const string SLOT_TO_WHEEL = "SlotToWheel";


    public const string ZOOM_IN_PAYTABLE = "Zoom In Paytable";
    public const string ZOOM_OUT_PAYTABLE = "Zoom Out Paytable";

    /// <summary>
    /// Invoked each time a transition clip started by the private Animate finishes; a handler stays
    /// attached until the caller removes it.
    /// </summary>
    public System.Action OnAnimationComplete;

    public MoveTween MainCamera;
    private bool _isIslandShopBookmarkShowing;
    private bool _isDailyVisible;

    public bool PausedZoomOnSlot { get; private set; }

    /// <summary>
    /// Added on top of the clouds' current movement values in SpeedUpClouds, not used as absolute
    /// speeds.
    /// </summary>
    public float FrontCloudSpeedUp = 1000f;
    public float BackCloudSpeedUp = 400f;

    /// <summary>
    /// Animate between 2 states of the game
    /// </summary>
    /// <returns>The Animation Total Time</returns>
    public float Animate(TransitionManager.TransitionState from,
        TransitionManager.TransitionState to)
    {
        // Every case returns or throws; a pair not listed throws ArgumentOutOfRangeException named
        // "to", with the from-state as the message.
        switch (from)
        {
            case TransitionManager.TransitionState.Wheel:
                switch (to)
                {
                    case TransitionManager.TransitionState.SlotMachine:
                        return Animate(WHEEL_TO_SLOT);
                    case TransitionManager.TransitionState.MyIslandView:
                        return Animate(WHEEL_TO_MY_ISLAND);
                    case TransitionManager.TransitionState.Steal:
                        return Animate(WHEEL_TO_STEAL_POINT);
                    case TransitionManager.TransitionState.Attack:
                        return Animate(WHEEL_TO_ATTACK);
                    case TransitionManager.TransitionState.ViewIsland:
                        // ViewIsland reuses the attack clip at double speed, so a 3-second clip
                        // returns 1.5 seconds.
                        return Animate(WHEEL_TO_ATTACK, false, 2);
                    default:
                        throw new System.ArgumentOutOfRangeException("to", "Wheel");
                }
            case TransitionManager.TransitionState.SlotMachine:
                switch (to)
                {
                    case TransitionManager.TransitionState.Wheel:
                        // Returning to the wheel from the slot machine or from my island plays
                        // that clip backwards instead of a separate return clip.
                        return Animate(SLOT_TO_WHEEL, true);
                    case TransitionManager.TransitionState.MyIslandView:
                        return Animate(MY_ISLAND_TO_SLOT, true);
                    default:
                        throw new System.ArgumentOutOfRangeException("to", "SlotMachine");
                }
            case TransitionManager.TransitionState.MyIslandView:
                switch (to)
                {
                    case TransitionManager.TransitionState.Wheel:
                        return Animate(MY_ISLAND_TO_WHEEL, true);
                    case TransitionManager.TransitionState.SlotMachine:
                        return Animate(MY_ISLAND_TO_SLOT);
                    default:
                        throw new System.ArgumentOutOfRangeException("to", "MyIslandView");
                }
            case TransitionManager.TransitionState.Steal:
                switch (to)
                {
                    case TransitionManager.TransitionState.Wheel:
                        return Animate(STEAL_POINT_TO_WHEEL);
                    default:
                        throw new System.ArgumentOutOfRangeException("to", "Steal");
                }
            case TransitionManager.TransitionState.Attack:
                switch (to)
                {
                    case TransitionManager.TransitionState.Wheel:
                        // Attack and ViewIsland return on the same reversed clip, at speed 1 and 2
                        // to match the speeds they went out with.
                        return Animate(ATTACK_TO_WHEEL, true, 1);
                    default:
                        throw new System.ArgumentOutOfRangeException("to", "Attack");
                }
            case TransitionManager.TransitionState.ViewIsland:
                switch (to)
                {
                    case TransitionManager.TransitionState.Wheel:
                        return Animate(ATTACK_TO_WHEEL, true, 2);
                    default:
                        throw new System.ArgumentOutOfRangeException("to", "ViewIsland");
                }
        }
        // Reached only when from matches none of the cases above.
        throw new System.ArgumentOutOfRangeException("from");
    }

    /// <summary>
    /// Play the defined animation on this camera
    /// </summary>
    /// <param name="animation">The name of the animation in the animation component of the camera</param>
    /// <param name="animationSpeed">Determines the speed of the camera animation.</param>
    /// <returns>The animation length</returns>
    private float Animate(string animation, bool isReversed = false, float animationSpeed = 1)
    {
        // A zero or negative speed would make the returned length infinite or negative, so it
        // logs, returns 0 and plays nothing; OnAnimationComplete is then never raised.
        if (animationSpeed <= 0)
        {
            Debugger.Log("Error: animation speed must be larger than 0.", Debugger.LogLevelType.Error);
            return 0;
        }

        // Rewinding first makes a clip that already played start again from its beginning instead
        // of resuming.
        GetComponent<Animation>().Rewind(animation);

        StartCoroutine(AnimationUtil.Play(GetComponent<Animation>(), animation, isReversed, animationSpeed, AnimationComplete));

        // The duration scales inversely with speed; for example, a 2-second clip at speed 2
        // returns 1 second.
        return GetComponent<Animation>()[animation].length/animationSpeed;
    }

    /// <summary>
    /// Reverse starts at the last frame with speed -1 so the clip runs backwards to time 0; forward
    /// starts at 0 with speed 1.
    /// </summary>
    private void SetAnimationDirection(string animationName, bool reverse)
    {
        if (reverse)
        {
            GetComponent<Animation>()[animationName].time = GetComponent<Animation>()[animationName].length;
            GetComponent<Animation>()[animationName].speed = -1;
        }
        else
        {
            GetComponent<Animation>()[animationName].time = 0;
            GetComponent<Animation>()[animationName].speed = 1;
        }
    }

    private void AnimationComplete()
    {
        // The null check lets the clip finish with no subscriber without throwing.
        if (OnAnimationComplete != null)
            OnAnimationComplete();
    }

    private void EnableWaves()
    {
        IslandManager.Instance.Waves.Play();
    }

    private void DisableWaves()
    {
        IslandManager.Instance.Waves.Stop();
    }

    private void BeginAnimateIslandShop()
    {
        // The flag starts false and flips before use, so the first call shows the shop, the second
        // hides it, and so on.
        _isIslandShopBookmarkShowing = !_isIslandShopBookmarkShowing;

        StartCoroutine(IslandShop.Instance.SetIslandShopVisibility(_isIslandShopBookmarkShowing));
    }

    private void BeginAnimateDailyVisibility()
    {
        // The flag is read before it is flipped, so the daily view and the sea level both get the
        // new state; the first call passes true.
        DailySpin.Instance.AnimateVisibility(!_isDailyVisible);
        IslandManager.Instance.SetSeaLevel(!_isDailyVisible);
        _isDailyVisible = !_isDailyVisible;
    }

    private void ShowSideMenu()
    {
        GUIManager.Instance.ShowSideMenu();
    }

    private void HideSideMenu()
    {
        GUIManager.Instance.HideSideMenu(true);
    }

    private void ShowTopRightMenu()
    {
        GUIManager.Instance.ShowTopRightMenu();
    }

    private void HideTopRightMenu()
    {
        GUIManager.Instance.HideTopRightMenu(true);
    }

    private void ShowStealButtons()
    {

    }

    private void BeginAnimateAttackGUI()
    {
        // The attack menu is skipped when heading into ViewIsland, which reuses the attack clip.
        if (TransitionManager.Instance.TransitioningState == TransitionManager.TransitionState.ViewIsland)
        {
            return;
        }
        StartCoroutine(AttackMenu.Instance.Show());
    }

    private void BeginHideCannon()
    {
        // This checks the current state, not the target state, so the cannon stays visible while
        // leaving ViewIsland.
        if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.ViewIsland)
        {
            return;
        }
        
        
        CannonAnimations.Instance.HideCannon();
    }

    private void AnimateWheelVisibility()
    {
        // Only the wheel state shows the wheel; slot machine and my island hide it, and any other
        // target leaves it unchanged.
        switch (TransitionManager.Instance.TransitioningState)
        {
            case TransitionManager.TransitionState.Wheel:
                Wheel.Instance.SetWheelAndButtonVisibility(true);
                break;
            case TransitionManager.TransitionState.SlotMachine:
                Wheel.Instance.SetWheelAndButtonVisibility(false);
                break;
            case TransitionManager.TransitionState.MyIslandView:
                Wheel.Instance.SetWheelAndButtonVisibility(false);
                break;
        }
    }

    private void ShowWheel()
    {
        Wheel.Instance.SetWheelAndButtonVisibility(true);
    }

    private void HideWheel()
    {
        Wheel.Instance.SetWheelAndButtonVisibility(false);
    }

    private void ShowBreakLockText()
    {
        GUIManager.Instance.ShowBreakLockText();
    }

    private void SpeedUpClouds()
    {
        // For example, a front movement of 200 becomes 1200 with the default FrontCloudSpeedUp;
        // SlowDownClouds undoes this through ResetSpeed.
        Clouds.Instance.ChangeSpeed(
            Clouds.Instance.FrontCloudsMovement + FrontCloudSpeedUp,
            Clouds.Instance.BackCloudsMovement + BackCloudSpeedUp,
            true);
    }

    private void SlowDownClouds()
    {
        Clouds.Instance.ResetSpeed();
    }

    private void MoveCashKingAvatar()
    {
        StealCashKingAvatar.Instance.MoveToTopBar(false);
    }

    private void ShowCashKingAvatar()
    {
        StealCashKingAvatar.Instance.Show();
    }

    private void ShowTopWoodGUI()
    {
        StartCoroutine(StealMenu.Instance.Show());
    }

    private void HideTopWoodGUI()
    {
        StealMenu.Instance.Hide();
    }

    private void EnableShip()
    {
        Clouds.Instance.IsShipActive = true;
    }

    private void DisableShip()
    {
        Clouds.Instance.IsShipActive = false;
    }

    private void ChangeCashKing()
    {

    }

    private void HideStealAnimation()
    {
        WheelAnimationManager.Instance.HideWheelAnimation(WheelAnimationType.Steal);
    }

    private void StopConfetti()
    {
        ConfettiEffect.Instance.Stop();
    }

    public void PlaySlotResultAnimation()
    {
        PausedZoomOnSlot = false;
        GetComponent<Animation>().Play(SLOT_RESULT_ANIMATION);
    }

    public void PauseSlotResultAnimation()
    {
        PausedZoomOnSlot = true;
        // Disabling the clip's state stops it from advancing, and PausedZoomOnSlot records that so
        // callers can tell the zoom is halted.
        GetComponent<Animation>()[SLOT_RESULT_ANIMATION].enabled = false;
    }

    public IEnumerator ZoomOnChest(bool reverse, System.Action callback = null)
    {
        if (reverse)
        {
            // The return clip goes through AnimationUtil reversed with no completion callback, and
            // the forward zoom plays directly; neither path raises OnAnimationComplete.
            StartCoroutine(AnimationUtil.Play(GetComponent<Animation>(), ZOOM_ON_CHEST_ANIMATION_RETURN, true, callback : null));
        }
        else
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.TreasureChestZoom);
            GetComponent<Animation>().Play(ZOOM_ON_CHEST_ANIMATION);
        }

        // Dust visibility follows the direction: hidden while zooming in, shown on the way back.
        DailySpin.Instance.SetDustVisibility(reverse);

        if (callback != null)
        {
            // With a callback, both directions wait for the length of the forward zoom clip before
            // calling it; without one, the coroutine ends at once.
            yield return new WaitForSeconds(GetComponent<Animation>()[ZOOM_ON_CHEST_ANIMATION].length);

            callback();
        }
    }

    public void MoveCameraToPosition(Vector3 position, bool localPosition = true, JellyTween.TweenCompleteHandler callback = null)
    {
        // Setting the handler before Play ties it to this move and replaces any earlier handler,
        // so passing null clears it.
        MainCamera.OnTweenComplete = callback;

        MainCamera.Play(position, 0.5f, Easing.EaseType.Linear, localPosition:localPosition);


    }

    public void ZoomEnemyIsland(int islandIndex, bool reverse)
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.StealIslandZoom);
        // The caller's index is 0-based and the clip names are 1-based.
        string animationName = string.Format(SPOT_TO_ISLAND, islandIndex + 1);

        // The direction must be set before Play so a reversed zoom starts at its end and runs
        // back.
        SetAnimationDirection(animationName, reverse);
        GetComponent<Animation>().Play(animationName);
    }

    public float GetZoomEnemyIslandTime(int islandIndex)
    {
        string animationName = string.Format(SPOT_TO_ISLAND, islandIndex + 1);
        // Returns the clip length at normal speed, which holds in either direction because
        // SetAnimationDirection uses a speed of 1 or -1.
        return GetComponent<Animation>()[animationName].length;
    }

    public void EnableAttackIslandShallowWater()
    {
        IslandManager.Instance.AttackIslandShallowWater.SetActive(true);
    }

    public void DisableAttackIslandShallowWater()
    {
        IslandManager.Instance.AttackIslandShallowWater.SetActive(false);
    }

    public static Vector3 WorldPointToGUIPoint(Vector3 worldPoint)
    {
        // Projects with the main camera to pixels and unprojects with the tk2d camera; the screen
        // z from the main camera becomes the depth for the tk2d camera.
        return tk2dCamera.Instance.GetComponent<Camera>().ScreenToWorldPoint(Camera.main.WorldToScreenPoint(worldPoint));
    }

    public static Vector3 GUIPointToWorldPoint(Vector3 guiPoint)
    {
        // The inverse of WorldPointToGUIPoint: tk2d camera to pixels, then main camera back to
        // world space.
        return Camera.main.ScreenToWorldPoint(tk2dCamera.Instance.GetComponent<Camera>().WorldToScreenPoint(guiPoint));
    }

    public override void Init()
    {
        
    }

    /// <summary>
    /// Returns the screenspace offset between p2 projected with camera2 and p1 projected with camera1
    /// </summary>
    public static Vector2 GetScreenDelta(Vector3 p1, Vector3 p2, Camera c1, Camera c2)
    {
        Vector2 c1screenCenter = c1.WorldToScreenPoint(p1);
        // Depth is dropped when converting to Vector2; for example, points at (100,50) and
        // (130,40) give (30,-10).
        Vector2 c2screenCenter = c2.WorldToScreenPoint(p2);
        return c2screenCenter - c1screenCenter;
    }

    /// <summary>
    /// Moves a position in world space so that when projected to screen with the given camera, its screenspace position is moved by a defined pixel value
    /// </summary>
    public static Vector3 MoveByScreenPixels(Vector3 pos, Vector2 pixelDelta, Camera cam)
    {
        Vector3 originalScreenPos = cam.WorldToScreenPoint(pos);
        Vector3 movedScreenPos = originalScreenPos + (Vector3)pixelDelta;
        // Keeping the original screen z holds the point at the same depth in front of the camera,
        // so only its on-screen x and y shift.
        movedScreenPos.z = originalScreenPos.z;

        return cam.ScreenToWorldPoint(movedScreenPos);
    }

    /// <summary>
    /// Moves a position in world space by a defined inch value on screen.
    /// </summary>
    public static Vector3 MoveByScreenInch(Vector3 pos, Vector2 inchDelta, Camera cam)
    {
        // Inches become pixels through the reported DPI; 0.5 inch at 326 dpi is 163 pixels, and a
        // DPI of 0 leaves the point where it is.
        return MoveByScreenPixels(pos, inchDelta * Screen.dpi, cam);
    }
}
