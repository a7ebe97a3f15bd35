/*
 * Runs a forward-only guided sequence that walks the player through opening the island map,
 * opening the pirate shop, buying a pirate and claiming gold. Each step is a TutorialStates value.
 * The private trigger methods are attached to UI and collector events and advance only from the
 * exact preceding state. ChangeState tears down the old state in ExitCurrentState before
 * EnterState sets up the next one. Steps restrict input to a single target and show a repeating
 * hand hint through InvokeRepeating. Leaving PirateBought restores the altered UI and input and
 * raises FinishedTutorial.
 */
using UnityEngine;
using PirateKings.Input;
using System.Collections;
using Easing;
using Assets.Scripts.Web_Service;

public class CompletedIslandsTutorial : JellySingleton<CompletedIslandsTutorial, CompletedIslandsTutorial>
{
	/// <summary>
	/// Must match the name of PlayHandAnimation, since InvokeRepeating and CancelInvoke look the
	/// method up by this string.
	/// </summary>
	private const string HAND_ANIMATION_FUNC_NAME = "PlayHandAnimation";
	private const string NO_CLAIM_MAP_BUTTON = "OnMapNavPressNoClaim";

    private enum TutorialStates
    {
        None,
        TutorialStart,
        MapOpened,
        UpgradePopupOpened,
        PirateBought,
        FinishedTutorial
    }

    private TutorialStates CurrentState = TutorialStates.None;

    public event System.Action FinishedTutorial;

	public float HandDelayTime = 0;
	public float HandRepeatTime = 3.0f;

	public float IslandTweenTime = 3.0f;
	public Easing.EaseType IslandTweenEase = EaseType.easeInOutQuad;

	private TutorialAssets.HandAnimations _currentHandAnimation;
	private Vector3 _originalNavButtonPos;
	private float _mapOpenTime;
	private string _originalNavButtonFunction;

    public bool TryStartingIslandsTutorial()
    {
        if (TutorialManager.Instance.InTutorial)
        {
            return false;
        }

        // A disabled or locked collector, or a player who already owns pirates, skips the
        // tutorial; FinishedTutorial is still raised so listeners carry on as if it had run.
        if (!IslandCashCollector.Instance.IsEnabled || IslandCashCollector.Instance.IsLocked ||
            CompletedIslandsDataManager.GetTotalPirateAmount() > 0)
        {
            if (FinishedTutorial != null)
            {
                FinishedTutorial();
            }

            return false;
        }

		// Input stays GUI-only while the tutorial runs; leaving PirateBought sets it back to All.
		LegacyInputManager.Instance.SetInputMode(InputMode.GuiOnly, false);

		ChangeState(TutorialStates.TutorialStart);

        return true;
    }

    private void MapOpened()
    {
        // Ignores map openings outside the first step, so reopening the map later has no effect.
        if (CurrentState != TutorialStates.TutorialStart)
        {
            return;
        }

        ChangeState(TutorialStates.MapOpened);
    }

    private void UpgradePopupOpened()
    {
        if (CurrentState != TutorialStates.MapOpened)
        {
            return;
        }

        ChangeState(TutorialStates.UpgradePopupOpened);
    }

    private void BoughtPirate()
    {
        if (CurrentState != TutorialStates.UpgradePopupOpened)
        {
            return;
        }

        ChangeState(TutorialStates.PirateBought);
    }

    private void ClaimedGold(int amount)
    {
        if (CurrentState != TutorialStates.PirateBought)
        {
            return;
        }

        ChangeState(TutorialStates.FinishedTutorial);
    }

    private void ChangeState(TutorialStates newState)
    {
        // Enum order is the step order, so a request for the current or an earlier state does
        // nothing; in MapOpened, for example, a request for TutorialStart is dropped.
        if (CurrentState >= newState)
        {
            return;
        }

        // Cleanup must run while CurrentState still names the old state, because ExitCurrentState
        // switches on it.
        ExitCurrentState();

        CurrentState = newState;
        EnterState(newState);
    }

    private void EnterState(TutorialStates newState)
    {
        switch (newState)
        {
            case TutorialStates.FinishedTutorial:
                break;

            case TutorialStates.TutorialStart:
				LegacyInputManager.Instance.SetModal(new GameObject[] { GUIManager.Instance.MapNavButton.gameObject });

				_currentHandAnimation = TutorialAssets.HandAnimations.ClickToOpenMap;

				// The nav button's position and function are saved here and restored when
				// TutorialStart is left.
				_originalNavButtonPos = GUIManager.Instance.MapNavPosition.position;
				_originalNavButtonFunction = GUIManager.Instance.MapNavButton.Function;

				GameObject background = DarkBackgrounds.Instance.GetBackgroundObjByType(DarkBackgrounds.BackgroundType.PopupBackground);
				float zPos = background.transform.position.z;
				// Offsets the nav button one unit in z from the dark background; a background at z
				// 5 puts the button at 4.
				GUIManager.Instance.MapNavPosition.SetPositionZ(zPos - 1.0f);

				GUIManager.Instance.MapNavButton.Function = NO_CLAIM_MAP_BUTTON;

                GUIManager.Instance.ShowMapNavButton();
				DarkBackgrounds.Instance.Show(DarkBackgrounds.BackgroundType.PopupBackground);
				GUIManager.Instance.IslandMapPopup.IslandMap.CloseButtonRibbon.gameObject.SetActive(false);

				GUIManager.Instance.IslandMapPopup.IslandMap.OnMapOpened += MapOpened;

				StartHandAnimation();

                break;

            case TutorialStates.MapOpened:
				LegacyInputManager.Instance.SetModal(new GameObject[] { });
				// Android input stays off through the remaining steps and is switched back on when
				// PirateBought is left.
				AndroidInputManager.Instance.enabled = false;
				StartCoroutine(SetupMap());
                break;

            case TutorialStates.UpgradePopupOpened:
			LegacyInputManager.Instance.SetModal(new GameObject[] { GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.Buttons[0].gameObject });

				_currentHandAnimation = TutorialAssets.HandAnimations.ClickToBuyPirate;
				StartHandAnimation();

				GUIManager.Instance.IslandMapPopup.IslandMap.DontShowPirateBar = true;
				// Any hide of the pirate shop in this state counts as a purchase and advances to
				// PirateBought.
				GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.OnHide += BoughtPirate;
                break;

            case TutorialStates.PirateBought:
				LegacyInputManager.Instance.SetModal(new GameObject[] { ClaimMenu.Instance.ClaimButton.gameObject });

				_currentHandAnimation = TutorialAssets.HandAnimations.ClickToClaim;
				StartHandAnimation();

				IslandCashCollector.Instance.ClaimGoldSuccess += ClaimedGold;
                break;

            default:
                Debugger.Log("No valid new state sent: " + newState, Debugger.LogLevelType.Error);
                return;
        }
    }

    private IEnumerator SetupMap()
    {
		LegacyInputManager.Instance.SetRecursiveModal(new GameObject[] { GUIManager.Instance.IslandMapPopup.IslandMap.PirateBar.gameObject });
		_currentHandAnimation = TutorialAssets.HandAnimations.ClickToOpenPirateShop;
		TopRightMenu.Instance.SetBuyButtonActive(false);

		//Hide Claim
		ClaimMenu.Instance.Hide();

		//Update Cash Amount
		GoldBucket.Instance.enabled = false;
		// The bucket was just disabled, so it ignores percentage updates and this full pile stays
		// until leaving UpgradePopupOpened re-enables it.
		GoldBucket.Instance.SetGoldPileHeight(1.0f);

		//Tween to pirate
		GUIManager.Instance.IslandMapPopup.IslandMap.SnapToIsland(1, IslandTweenTime, IslandTweenEase);
		// Waits as long as the snap lasts, so the hint and the shop subscription start once the
		// map has reached island index 1.
		yield return new WaitForSeconds(IslandTweenTime);

		GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.ShowTutorialPrices = true;
		StartHandAnimation();
		GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.OnShow += UpgradePopupOpened;
    }

    private void ExitCurrentState()
    {
		// Modal restrictions are cleared for every old state, including the ones that return early
		// below.
		LegacyInputManager.Instance.ClearModal();

        switch (CurrentState)
        {
            case TutorialStates.TutorialStart:
                GUIManager.Instance.IslandMapPopup.IslandMap.OnMapOpened -= MapOpened;

				DarkBackgrounds.Instance.Close(DarkBackgrounds.BackgroundType.PopupBackground);
                GUIManager.Instance.HideNavigationButtons();

				GUIManager.Instance.MapNavPosition.position = _originalNavButtonPos;
				GUIManager.Instance.MapNavButton.Function = _originalNavButtonFunction;
                break;

            case TutorialStates.MapOpened:
				GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.OnShow -= UpgradePopupOpened;
                break;

            case TutorialStates.UpgradePopupOpened:
				GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.OnHide -= BoughtPirate;
				GUIManager.Instance.IslandMapPopup.IslandMap.PirateShop.ShowTutorialPrices = false;

				// The claim panel hidden in SetupMap is reactivated and slid back in, so the claim
				// button can be the next target.
				ClaimMenu.Instance.gameObject.SetActive(true);

				GUIManager.Instance.IslandMapPopup.IslandMap.HidePirateBar(true);

                StartCoroutine(ClaimMenu.Instance.Show());

				GoldBucket.Instance.enabled = true;
                break;

            case TutorialStates.PirateBought:
				GUIManager.Instance.IslandMapPopup.IslandMap.CloseButtonRibbon.gameObject.SetActive(true);
				AndroidInputManager.Instance.enabled = true;

				IslandCashCollector.Instance.ClaimGoldSuccess -= ClaimedGold;
				GUIManager.Instance.IslandMapPopup.IslandMap.DontShowPirateBar = false;

				TopRightMenu.Instance.SetBuyButtonActive(true);

				LegacyInputManager.Instance.SetInputMode(InputMode.All, false);
				GUIManager.Instance.IslandMapPopup.SetAllModals();

				CancelInvoke(HAND_ANIMATION_FUNC_NAME);

				GUIManager.Instance.IslandMapPopup.IslandMap.ShowPirateBar();

                if (FinishedTutorial != null)
                {
                    FinishedTutorial();
                }

                // Returns before CancelHandAnimaiton, so here the hint is stopped only by the
                // CancelInvoke above, without fading the hand.
                return;

			case TutorialStates.None:
			case TutorialStates.FinishedTutorial:
				return;

            default:
                Debugger.Log("No valid state sent: " + CurrentState, Debugger.LogLevelType.Error);
                return;
        }

		CancelHandAnimaiton();
    }

	private void StartHandAnimation()
	{
		// Repeats after HandDelayTime seconds and then every HandRepeatTime seconds; with the
		// defaults that is at 0, 3, 6 and so on. Each call plays whatever _currentHandAnimation
		// names at that moment.
		InvokeRepeating(HAND_ANIMATION_FUNC_NAME, HandDelayTime, HandRepeatTime);
	}

	private void PlayHandAnimation()
	{
		TutorialAssets.Instance.PlayHandAnimation(_currentHandAnimation);
	}

	private void CancelHandAnimaiton()
	{
		TutorialAssets.Instance.FadeHand();
		CancelInvoke(HAND_ANIMATION_FUNC_NAME);
	}

	public override void Init()
    {
    }
}
