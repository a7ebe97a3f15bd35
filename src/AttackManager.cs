/*
 * Runs the client side of one cannon attack, from the spin result to the return to the wheel.
 * BeginAttackSequence checks the spin result, starts loading the target island and shows the
 * cannon. A chain of callbacks then waits for the island to load and shows the attack buttons:
 * cannon shown, LoadCannon, the transition, then FinishAttackBeginSequence. Attack sends the
 * server request, aims the cannon and waits for OnAttackCallback to fill _attackResponse. It then
 * plays either a hit or a shield-block sequence and opens a result popup, whose close handler
 * clears the response and calls ReturnToWheel. _attackResponse and _currentTarget are shared by
 * these coroutines, and Attack dereferences _currentTarget, so a target must be set before it
 * runs.
 */
using System;
using System.Collections;
using Assets.Scripts.Managers;
using MideRel.Utils;
using PirateKings.Input;
using UnityEngine;
using MideRel;

public class AttackManager : JellySingleton<AttackManager, AttackManager>
{
    #region Members

    /// <summary>
    /// Name of the cannon's shoot clip, used both to read the clip's length and to play it.
    /// </summary>
    private const string SHOOT_ANIMATION = "Fire";

    // Gained "Booty" (gold) on hits and on blocks
    private const int ATTACK_HIT_GOLD_REWORD = 300000;
    /// <summary>
    /// Both reward constants are only passed to AnalyticsManager.AddEarnings; the gold shown to the
    /// player comes from the response's GoldGained.
    /// </summary>
    private const int ATTACK_BLOCK_GOLD_REWORD = 100000;

    /// <summary>
    /// Set by OnAttackCallback and polled by Attack, where null means no answer yet. It is
    /// therefore cleared before each attack sequence and after each finished or aborted attack.
    /// </summary>
    private AttackResponse _attackResponse;
    /// <summary>
    /// Target of the next Attack call; replaced by SetNewTarget and read after the response for
    /// analytics, achievements, the avatar and the result popup.
    /// </summary>
    private SimplePlayer _currentTarget;
    /// <summary>
    /// Kept from BeginAttackSequence so the attack-ended analytics event can report it.
    /// </summary>
    bool _forcedAfterDisconnection;
    #endregion

    private void Start()
    {
        // Links the end of ShowCannon, started last in BeginAttackSequence, to the cannon-loading
        // step.
        CannonAnimations.Instance.OnShowComplete += OnCannonShowComplete;
    }


    /// <summary>
    /// Entry point after a spin that yields an attack. It switches the shared attack island into
    /// attack mode, then starts the cannon, the camera transition and the island loading, all of
    /// which run at the same time.
    /// </summary>
    public void BeginAttackSequence(SpinWheelResponse result, bool forcedAfterDisconnection)
    {
        // Set the island (so the actual items of the island are displayed)
        IslandManager.Instance.AttackIsland.gameObject.SetActive(true);

        // With no island or no target, input is reopened to All and the method returns before any
        // attack state is touched; the attack island object stays active.
        if (result.RandomAttackIsland == null || result.RandomAttackTarget == null)
        {
            // There is no island to attack
            // Show a simple prompt to notify users
            Debug.LogError("Island is null", gameObject);

            GUIManager.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.ServerError);
            LegacyInputManager.Instance.SetInputMode(InputMode.All, false);

            return;
        }
        IslandManager.Instance.AttackIsland.Type = Island.IslandType.AttackIsland;
        // Both flags are reset so FinishAttackBeginSequence waits for this island's load and not a
        // previous one; DidReachIslandView becomes true once the transition ends.
        OtherPlayerIslandManager.Instance.DidReachIslandView = OtherPlayerIslandManager.Instance.ViewIslandLoaded = false;
        StartCoroutine(OtherPlayerIslandManager.Instance.ChangeIslandState(true, true));

        _forcedAfterDisconnection = forcedAfterDisconnection;

        // Log the attack start
        AnalyticsManager.LogAttackStarted(forcedAfterDisconnection);

        // Cleared so that Attack's polling loop cannot pick up an earlier response.
        _attackResponse = null;

        IslandManager.Instance.AttackIsland.Shield.HideShield();

        // Lock the input
        LegacyInputManager.Instance.SetInputMode(InputMode.None, true);

        OtherPlayerIslandManager.Instance.CurrentPlayer = result.RandomAttackTarget;
        OtherPlayerIslandManager.Instance.RandomIsland = result.RandomAttackIsland;

        // Items load in a coroutine alongside the cannon animation; FinishAttackBeginSequence
        // keeps the loading icon up until ViewIslandLoaded is set.
        StartCoroutine(IslandManager.Instance.AttackIsland.SetItems(result.RandomAttackIsland, OtherPlayerIslandManager.Instance.OnLoadedIslandItems));


        // Set the flag of the player on the attack flag that is shown at the attack target island (the player that will be attacked)
        IslandManager.Instance.AttackIsland.SetFlag(result.RandomAttackTarget.Flag);

        SetNewTarget(result.RandomAttackTarget);

        Resources.UnloadUnusedAssets();

        AttackMenu.Instance.UpdateRevengeList(result.RandomAttackTarget, result.RevengeList);

        Wheel.Instance.SetButtonVisibility(false);
        // Last step. Its completion raises OnShowComplete, which continues the sequence in
        // OnCannonShowComplete.
        StartCoroutine(CannonAnimations.Instance.ShowCannon());
    }

    private void OnCannonShowComplete()
    {
        StartCoroutine(LoadCannon());
    }

    /// <summary>
    /// Plays the load animation and waits 0.3 seconds. It then moves the view to the Attack state,
    /// with OnReachedEnemyIsland called when the transition completes.
    /// </summary>
    private IEnumerator LoadCannon()
    {
        CannonAnimations.Instance.PlayCannonLoad();
        yield return new WaitForSeconds(0.3f);
        StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Attack, TransitionManager.TransitionTrigger.None, OnReachedEnemyIsland));
    }

    private void OnReachedEnemyIsland()
    {
        StartCoroutine(FinishAttackBeginSequence());
    }

    /// <summary>
    /// Shows a loading icon 4 units above the cannon and updates its percentage once per frame
    /// until the island reports it is loaded. It then shows the attack buttons and allows GUI input
    /// only.
    /// </summary>
    private IEnumerator FinishAttackBeginSequence()
    {
        OtherPlayerIslandManager.Instance.DidReachIslandView = true;

        LoadingIcon.Instance.Show(CameraManager.WorldPointToGUIPoint(CannonAnimations.Instance.transform.position + Vector3.up * 4));
        while (!OtherPlayerIslandManager.Instance.ViewIslandLoaded)
        {
            LoadingIcon.Instance.ShowPercent(IslandManager.Instance.AttackIsland.GetIslandLoadProgress());
            yield return new WaitForEndOfFrame();
        }

        LoadingIcon.Instance.Hide();
        StartCoroutine(AttackButtons.Instance.SetAttackButtonsVisibility(true));

        // Set the gui input mode
        LegacyInputManager.Instance.SetInputMode(InputMode.GuiOnly, true);
    }

    /// <summary>
    /// Accepts null, which is only logged, but a later Attack call dereferences the target and
    /// would then throw.
    /// </summary>
    public void SetNewTarget(SimplePlayer target)
    {
        AttackMenu.Instance.ShowTarget(target);
        _currentTarget = target;
        if (target != null)
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("Change target: FBID: " + target.FBID + ",     Name: " + target.Name +
                ",    Type: " + target.PlayerType, TraceEventType.Main);
        }
        else
        {
            JellyServiceLocator.TraceLogManager.WriteEntry("Change target: NULL target!", TraceEventType.Main);
        }
    }

    /// <summary>
    /// Runs when the player picks an item. The request goes out first, so the network call overlaps
    /// the cannon's turn; the rest of the coroutine waits for OnAttackCallback.
    /// </summary>
    public IEnumerator Attack(IslandItemType targetItem)
    {
        LegacyInputManager.Instance.SetInputMode(InputMode.None, true);
        SimplePlayer.SimplePlayerType type;
        // Being a friend overrides the stored type, so a Random or Revenge target who is a friend
        // is attacked through AttackFriend.
        if (JBSingleton<FacebookProxy>.Instance.IsFriend(_currentTarget.FBID.ToString()))
        {
            type = SimplePlayer.SimplePlayerType.Friend;
        }
        else
        {
            type = _currentTarget.PlayerType;
        }

        switch (type)
        {
            case SimplePlayer.SimplePlayerType.Random:
                CKMClient.Instance.AttackRandom(targetItem, OnAttackCallback);
                break;
            case SimplePlayer.SimplePlayerType.Friend:
                CKMClient.Instance.AttackFriend(_currentTarget.FBID, targetItem, OnAttackCallback);
                break;
            case SimplePlayer.SimplePlayerType.Revenge:
                CKMClient.Instance.AttackRevenge(OtherPlayerIslandManager.Instance.RevengeIndex, targetItem,
                                                 OnAttackCallback);
                break;
            default:
                // Any other type throws before a request is sent, with input still set to None.
                throw new ArgumentOutOfRangeException();
        }

        JellyServiceLocator.TraceLogManager.WriteEntry("Attacking: " + targetItem, TraceEventType.Main);

		StartCoroutine(AttackButtons.Instance.SetAttackButtonsVisibility(false));

        var island = IslandManager.Instance.AttackIsland;
        var itemContainer = island[targetItem];
        var targetTrans = itemContainer.Sprite.transform;
        var cannon = CannonAnimations.Instance;
        var cannonBall = cannon.CannonBall;

        var camTrans = Camera.main.transform;
        var camForward = camTrans.forward;
        var delta = targetTrans.position - camTrans.position;
        // Unsigned angle in degrees, from 0 to 180, between the camera's forward axis and the line
        // from the camera to the target item.
        var angle = Vector3.Angle(delta, camForward);

        // Half the shoot clip's length. For example, a 2-second clip gives 1 second, used both as
        // the ball's launch delay and as the wait before the shoot sound.
        var animLength = cannon.GetComponent<Animation>()[SHOOT_ANIMATION].length * 0.5f;

        AudioManager.Instance.StopFXLoop();
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackSparksBlowOut);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonRotate);


        // 1. Turn the cannon towards the target
        var htTween = new Hashtable();
        htTween["islocal"] = true;
        htTween["time"] = 0.5f;
        // Yaw is 180 plus or minus the angle, with the sign picked by comparing x components. A
        // target 20 degrees off axis gives 200 when its direction's x exceeds the camera's,
        // otherwise 160; the 30 tilts the barrel up.
        htTween["rotation"] = new Vector3(30, 180 + angle * (delta.normalized.x > camForward.x ? 1 : -1), 0);
        iTween.RotateTo(cannon.gameObject, htTween);

        // Matches the 0.5-second tween so the turn finishes before the response is checked.
        yield return new WaitForSeconds(0.5f);

        // Wait for attack response
        while (_attackResponse == null) { yield return new WaitForEndOfFrame(); }

        // Attack failed. (Locally possible in offline-mode, or network error)
        if (_attackResponse.IsConnectionFailure)
        {
            // Clears the response so the next Attack waits anew, then turns the cannon back and
            // shows the buttons again, staying on the enemy island.
            _attackResponse = null;
            yield return StartCoroutine(ResetCannonRoation());
            yield return StartCoroutine(AttackButtons.Instance.SetAttackButtonsVisibility(true));
            LegacyInputManager.Instance.SetInputMode(InputMode.GuiOnly, true);
            yield break;
        }

        // On an expired session the input lock and modal are cleared and the coroutine ends
        // without playing any attack.
        if (_attackResponse.ErrorCode == ErrorCodeType.SessionExpired)
        {
            LegacyInputManager.Instance.ClearInputLock();
            LegacyInputManager.Instance.SetInputMode(InputMode.GuiOnly, false);
            LegacyInputManager.Instance.ClearModal();
            yield break;
        }
        // A replacement island from the server means the attack did not happen: a new target is
        // chosen with that island, a popup explains the change, and the response is cleared.
        if (null != _attackResponse.UpdatedVictimIsland)
        {
            // Victim has finished their shield, resetting attack...
            StartCoroutine(OtherPlayerIslandManager.Instance.ChooseNewTargetCoroutine(_currentTarget, OtherPlayerIslandManager.Instance.RevengeIndex, true, _attackResponse.UpdatedVictimIsland));
            StartCoroutine(GUIManager.Instance.SimpleTextPopup.Show(SimpleTextPopup.MessageTextType.AttackIslandChanged,
                                                      false, 4));
            StartCoroutine(ResetCannonRoation());
            _attackResponse = null;
            yield break;
        }

        // From here on the attack counts as done, so it is posted, the stored attack is cleared
        // and analytics are logged before any animation.
        Assets.Scripts.Managers.OpenGraph.PostIslandAttack(island.IslandObject.Level, targetItem,
            FacebookProxy.Instance.FirstName, _attackResponse.Result, _currentTarget.Name, null);

        // Delete the stored attack or steal, so if we close the app without revision it will not reappear
        LoginResponseContainer.LoginResponse.StoredAttackOrSteal = null;

        // Log attack event
        AnalyticsManager.LogAttackEnded(_currentTarget, _attackResponse.Result, island.IslandObject.Level, targetItem, itemContainer.Level, ItemContainerBase.GetItemName(
            itemContainer.ItemType, itemContainer.Level, itemContainer.CurrentState == ItemContainerBase.ItemState.Damaged), _forcedAfterDisconnection, _attackResponse.PublicID);

        TopMenu.Instance.UnpinTop(false, true);

        // Update player's coins
        AchievementManager.OnCashGain(_attackResponse.GoldGained);

        // The ball is shown before either branch starts its flight tween.
        cannonBall.SetActive(true);
        // 2. Fire the cannon!
        if (_attackResponse.Result != AttackResult.Shield)
        {
            htTween.Clear();
            var cannonVectors = new Vector3[3];
            cannonVectors[0] = cannonBall.transform.position;
            cannonVectors[2] = targetTrans.position;
            cannonVectors[1] = Vector3.Lerp(cannonVectors[0], cannonVectors[2], 0.5f) +
                                   Vector3.up * cannon.CannonBallCurveHeight;
            htTween["path"] = cannonVectors;
            // The delay equals the wait below, so the ball leaves just as the shoot sounds play.
            htTween["delay"] = animLength;
            htTween["time"] = cannon.CannonBallFlyTime;
            htTween["easetype"] = iTween.EaseType.linear;
            iTween.MoveTo(cannonBall, htTween);

            // Play animation
            cannon.GetComponent<Animation>().Stop();
            cannon.GetComponent<Animation>().Play(SHOOT_ANIMATION);

            AnalyticsManager.AddEarnings(ATTACK_HIT_GOLD_REWORD);

            yield return new WaitForSeconds(animLength);

            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonShoot);
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonWhistle);

            // Ends animLength plus the flight time after the shot, when the ball reaches the item.
            yield return new WaitForSeconds(cannon.CannonBallFlyTime);

            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackBoom);
            CameraShake.Instance.Shake(.1f, .008f);
            IslandManager.Instance.AttackIsland.PlayAttackAnimation(_attackResponse.Result, Vector3.zero, itemContainer.ItemType);
            GUIManager.Instance.UpdateCash(CKMClient.Instance.LatestPlayerImage.Cash);
            // A DamagedItem result keeps the item's level, and any other hit result sets level 0.
            itemContainer.SetItem(_attackResponse.Result == AttackResult.DamagedItem ? new IslandItem(true, itemContainer.Level) : new IslandItem(true, 0),
                                                          Island.IslandType.AttackIsland,
                                                          IslandManager.Instance.AttackIsland.GetItemPosition(targetItem, itemContainer.Level));

            cannon.ResetCannonBall();
        }
        else
        {
            // 3. Block the attack
            var shield = IslandManager.Instance.AttackIsland.Shield;

            htTween.Clear();
            var path = new Vector3[3];
            path[0] = cannonBall.transform.position;
            // The apex is built as in the hit path, but the end point comes from a ray cast from
            // the apex toward the item.
            path[1] = Vector3.Lerp(path[0], targetTrans.position, .5f) + Vector3.up * cannon.CannonBallCurveHeight;

            var dir = (targetTrans.position - path[1]).normalized;
            RaycastHit hit;
            // The first collider on that line gives the impact point and surface normal; hit holds
            // no point when nothing is hit.
            bool hasHit = Physics.Raycast(path[1], dir, out hit);
            var shieldTarget = hit.point;

            // Ships raise the impact point by one unit; the raised point is used only when the ray
            // hit.
            if (targetItem.Equals(IslandItemType.Ships))
                shieldTarget.y += 1;

            if (hasHit)
            {
                // Pulled 0.5 along the normal so the ball stops just in front of the surface.
                path[2] = shieldTarget + hit.normal*.5f;
            }
            else
            {
                // Without a hit, the ball stops halfway between the item and the apex.
                path[2] = Vector3.Lerp(targetTrans.position, path[1], .5f);
            }

            htTween["path"] = path;
            htTween["delay"] = animLength;
            // This leg takes 0.75 of the flight time. The waits below fade the shield in at 0.5
            // and crack it at 0.75, when the ball arrives.
            htTween["time"] = cannon.CannonBallFlyTime * .75f;
            htTween["easetype"] = iTween.EaseType.linear;
            iTween.MoveTo(cannonBall, htTween);

            AnalyticsManager.AddEarnings(ATTACK_BLOCK_GOLD_REWORD);

            // Play animation
            cannon.GetComponent<Animation>().Play(SHOOT_ANIMATION);

            yield return new WaitForSeconds(animLength);

            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonShoot);
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonWhistle);

            yield return new WaitForSeconds(cannon.CannonBallFlyTime * .5f);

            StartCoroutine(shield.FadeShield(true));

            yield return new WaitForSeconds(cannon.CannonBallFlyTime * .25f);
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackShieldCrack);

            if (hasHit)
            {
                shield.GlassShatters.transform.position = shieldTarget;
                shield.Cracks.transform.position = shieldTarget;
                shield.Cracks.transform.forward = hit.normal;
            }
            else
            {
                shield.GlassShatters.transform.position = path[2];
                shield.Cracks.transform.position = path[2];
            }

            shield.GlassShatters.Play();
            shield.Cracks.SetActive(true);

            // Bounce-back path from the impact point to ground height (y = 0), 10 units back
            // toward the camera, with an apex at 0.7 of the normal curve height.
            var secondAttackPath = new Vector3[3];
            secondAttackPath[0] = path[2];
            secondAttackPath[2] = new Vector3(path[2].x, 0, path[2].z) + camForward*-10;
            secondAttackPath[1] = Vector3.Lerp(path[2], secondAttackPath[2], 0.5f) +
                                  Vector3.up*cannon.CannonBallCurveHeight*.7f;

            htTween["easetype"] = iTween.EaseType.linear;
            htTween["delay"] = 0;
            htTween["path"] = secondAttackPath;
            // Half the flight time, matching the wait before the splash at the path's end.
            htTween["time"] = cannon.CannonBallFlyTime * .5f;
            iTween.MoveTo(cannonBall, htTween);
            // Passes the impact point, or the fallback end point, so the block effect plays where
            // the ball struck.
            IslandManager.Instance.AttackIsland.PlayAttackAnimation(_attackResponse.Result, hasHit ? shieldTarget : path[2], IslandItemType.Animals);
            GUIManager.Instance.UpdateCash(CKMClient.Instance.LatestPlayerImage.Cash);

            yield return new WaitForSeconds(cannon.CannonBallFlyTime*.5f);
            WaterSplash.Instance.Play(secondAttackPath[2]);

            cannon.ResetCannonBall();

            // One-second pause before the defense-shield GUI appears.
            yield return new WaitForSeconds(1);

            GUIManager.Instance.ShowDefenseShield();
        }

        // 4. Show the ActionPopup
        AchievementManager.OnAttack(!(_attackResponse.Result == AttackResult.Shield), island.HasItems,
                                        _currentTarget.Flag != 0 &&
                                        _currentTarget.Flag == GameManager.Instance.PlayerMetadata.Flag,
                                        (_currentTarget.Avatar == GameManager.Instance.PlayerMetadata.Avatar));

        // Short pause after achievements are reported and before the cannon turns back.
        yield return new WaitForSeconds(.5f);

        // Turn the cannon back to the original position
        yield return StartCoroutine(ResetCannonRoation());

        LegacyInputManager.Instance.SetInputMode(InputMode.GuiOnly, true);

        IslandManager.Instance.AttackIsland.ShowAvatar(_currentTarget);

        // The hit popup flags a DestroyedItem result. Gold is formatted with "N0", so 300000 shows
        // group separators, for example "300,000" in English cultures. Both popups call
        // OnResultPopupClosed.
        if (_attackResponse.Result != AttackResult.Shield)
        {
            GUIManager.Instance.ActionPopup.ShowAttack(_currentTarget, IslandItemNameConverter.GetItemName(targetItem), _attackResponse.Result == AttackResult.DestroyedItem, _attackResponse.GoldGained.ToString("N0"), OnResultPopupClosed);
        }
        else
        {
            GUIManager.Instance.ActionPopup.ShowAttackBlocked(_currentTarget, _attackResponse.GoldGained.ToString("N0"), OnResultPopupClosed);
        }
    }

    /// <summary>
    /// Turns the cannon back to a local yaw of 180 over 0.5 seconds and waits the same time, so
    /// callers that yield on it resume once the turn is done.
    /// </summary>
    private IEnumerator ResetCannonRoation()
    {
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackCannonRotate);
        var htTween = new Hashtable();
        htTween["islocal"] = true;
        htTween["time"] = 0.5f;
        htTween["rotation"] = new Vector3(0, 180, 0);
        iTween.RotateTo(CannonAnimations.Instance.gameObject, htTween);

        yield return new WaitForSeconds(.5f);
    }

    /// <summary>
    /// Fades out the shield that a blocked shot faded in, clears the response for the next attack,
    /// hides the avatar and goes back to the wheel.
    /// </summary>
    private void OnResultPopupClosed()
    {
        if (_attackResponse.Result == AttackResult.Shield)
        {
            StartCoroutine(IslandManager.Instance.AttackIsland.Shield.FadeShield(false,0));
        }
        _attackResponse = null;

        IslandManager.Instance.AttackIsland.HideAvatar();

        LegacyInputManager.Instance.SetInputMode(InputMode.None, true);

        ReturnToWheel();
    }

    /// <summary>
    /// Input goes through three steps: first locked to None, then the lock is cleared, then it is
    /// opened to All without a lock, so the wheel starts with full input.
    /// </summary>
    public void ReturnToWheel()
    {
        LegacyInputManager.Instance.SetInputMode(InputMode.None, true);
        LegacyInputManager.Instance.ClearInputLock();
        LegacyInputManager.Instance.SetInputMode(InputMode.All, false);

        StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
        Wheel.Instance.SetButtonVisibility(true);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.AttackReturn);
        // Returns the shared island to view mode, reversing the switch made in
        // BeginAttackSequence.
        IslandManager.Instance.AttackIsland.Type = Island.IslandType.ViewIsland;
    }

    private void OnAttackCallback(AttackResponse attackResponse)
    {
        // Stored before the checks, so any non-null response, even one without PlayerState, ends
        // Attack's wait; the checks only decide whether the trace entry is written.
        _attackResponse = attackResponse;

        if (attackResponse == null)
        {
            Debugger.Log("attackResponse is null!", Debugger.LogLevelType.Error);
            return;
        }

        if (attackResponse.PlayerState == null)
        {
            Debugger.Log("attackResponse.PlayerState is null!", Debugger.LogLevelType.Error);
            return;
        }
        JellyServiceLocator.TraceLogManager.WriteEntry("Attack complete:    gained gold: " + attackResponse.GoldGained + ",    new amount: " + attackResponse.PlayerState.Cash, TraceEventType.Main);
    }

    /// <summary>
    /// No extra setup is needed here; the event subscription is made in Start.
    /// </summary>
    public override void Init() { }
}
