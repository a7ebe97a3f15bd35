/*
 * Shows other players' islands, either for viewing or as an attack target. It closes menus, asks
 * CKMClient for the island data, sinks the shared attack island under the shallow water, fills it
 * with the received items and raises it again. ShowIsland handles the first flight into the
 * ViewIsland transition state, while ChooseNewTargetCoroutine swaps an island already on screen.
 * The flags ViewIslandLoaded and DidReachIslandView let the item-loading coroutine and the camera
 * transition meet, whichever finishes second. Start must run before any sink or raise, because it
 * caches the water object, its scale, its tint colour and the island's resting position.
 */
using System;
using System.Collections;
using PirateKings.Input;
using UnityEngine;
using Random = UnityEngine.Random;

public class OtherPlayerIslandManager : JellySingleton<OtherPlayerIslandManager, OtherPlayerIslandManager>
{
	

    public SimplePlayer CurrentPlayer;
    /// <summary>
    /// Alpha the shallow water tint fades to while the island is sunk; the raised alpha is read
    /// from the material in Start.
    /// </summary>
    public float MinShallowWaterAlpha;	
	
	/// <summary>
	/// Set from playerIndex on every ChooseNewTargetCoroutine call, whatever the target's type.
	/// </summary>
	public int RevengeIndex
	{ get; private set; }

	/// <summary>
	/// Island handed out directly for Random targets in attack mode, with no server request.
	/// </summary>
	public PlayerIsland RandomIsland;
	private GameObject _islandShallowWater;
	private float _shallowWaterAlpha;
	private Color _shallowWaterColor;
	private Vector3 _shallowWaterMaxScale;
	private ValueToTween _shallowWaterValueTween;

	/// <summary>
	/// Null means a server reply is still pending; LoadIsland clears it and OnReceiveViewIsland
	/// fills it.
	/// </summary>
	private ViewIslandResponse _viewIslandResponse;
    /// <summary>
    /// World units below the resting local position that a sunk island sits at.
    /// </summary>
    private const float ISLAND_LOWER_AMOUNT = 15f;

    private Vector3 _originalIslandPosition;
    
    public Easing.EaseType IslandLoweringEase = Easing.EaseType.InOutBack_Island;
    public float IslandLoweringTime = 1;
    public Easing.EaseType IslandRaisingEase = Easing.EaseType.InOutBack_Island;
    public float IslandRaisingTime = 1;
    public Easing.EaseType ScaleDownShallowWaterEase = Easing.EaseType.InOutBack_Island;
    public float ScaleDownShallowWaterTime = 1;
    public float ScaleUpDelay = 1;
    public Easing.EaseType ScaleUpShallowWaterEase = Easing.EaseType.InOutBack_Island;
    public float ScaleUpShallowWaterTime = 1;
    public Easing.EaseType ShallowWaterFadeEase = Easing.EaseType.InOutBack_Island;
    public float ShallowWaterFadeTime = 1;

    public Vector3 ShallowWaterMinScale = Vector3.one;
	/// <summary>
	/// Set once the island's items are loaded and it has been raised; OnReachViewIslandEnum polls
	/// it.
	/// </summary>
	public bool ViewIslandLoaded;
	/// <summary>
	/// Set when the transition to ViewIsland ends; decides whether the raise after loading is
	/// animated or instant.
	/// </summary>
	public bool DidReachIslandView;
    
    private void Start()
    {
        _islandShallowWater = IslandManager.Instance.AttackIslandShallowWater;
        _shallowWaterMaxScale = _islandShallowWater.transform.localScale;
        _shallowWaterValueTween = _islandShallowWater.GetComponent<ValueToTween>();
        // The tween reports each interpolated alpha through this callback, so fades go through
        // UpdateShallowWaterAlpha.
        _shallowWaterValueTween.OnValueChanged = UpdateShallowWaterAlpha;

        // Color is a struct, so this is a local copy; later alpha changes are made on it and
        // written back to the material.
        _shallowWaterColor = _islandShallowWater.GetComponent<Renderer>().material.GetColor("_TintColor");
        _shallowWaterAlpha = _shallowWaterColor.a;

        _originalIslandPosition = IslandManager.Instance.AttackIsland.InitialPosition;
    }

    /// <summary>
    /// Keeps the cached RGB and replaces only alpha, then pushes the whole colour to the material's
    /// _TintColor.
    /// </summary>
    private void UpdateShallowWaterAlpha(float currentvalue)
    {
        _shallowWaterColor.a = currentvalue;
        _islandShallowWater.GetComponent<Renderer>().material.SetColor("_TintColor", _shallowWaterColor);
    }

	public void ShowIslandT(SimplePlayer toShow, int playerIndex = -1)
	{
		StartCoroutine(ShowIsland(toShow, playerIndex));
	}

	private IEnumerator ShowIsland(SimplePlayer toShow, int playerIndex = -1)
	{
		ViewIslandLoaded = DidReachIslandView = false;
		// Shifts the index down by one before any request uses it, so 1 becomes 0 and the default
		// -1 becomes -2.
		playerIndex--;
		yield return StartCoroutine(TopMenu.Instance.CloseContent());
		IslandManager.Instance.AttackIsland.Shield.HideShield();
		
		if (toShow.PlayerType != SimplePlayer.SimplePlayerType.News)
		    Leaderboards.Instance.Unpress();

		// Already viewing an island, so the island is swapped in place instead of starting a new
		// transition.
		if (TransitionManager.Instance.CurrentState == TransitionManager.TransitionState.ViewIsland)
		{
			StartCoroutine(ChooseNewTargetCoroutine(toShow, playerIndex));
		}
		else
		{
		    Leaderboards.Instance.TopIcon.SetActive(false);
            LoadingIcon.Instance.Show(TopMenu.Instance.LoadingIconPosition.position, false, TopMenu.Instance.WoodBackground.transform);

            // Input stays off until loading either fails or finishes in OnReachViewIslandEnum.
            LegacyInputManager.Instance.SetInputMode(InputMode.None, true);
            
			yield return StartCoroutine(LoadIsland(toShow, playerIndex, false));

			// A failed or empty reply restores the loading icon, input and top icon and starts no
			// transition.
			if (_viewIslandResponse.IsConnectionFailure || _viewIslandResponse.WantedIsland == null)
			{
				LoadingIcon.Instance.Hide();
				LegacyInputManager.Instance.SetInputMode(InputMode.GuiOnly, true);
				Leaderboards.Instance.TopIcon.SetActive(true);
			}
			else
			{
                // Sinks instantly so the island is hidden under water before it is activated and
                // filled; OnLoadedIslandItems raises it.
                StartCoroutine(ChangeIslandState(true, true));
                IslandManager.Instance.AttackIsland.gameObject.SetActive(true);

                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.FlyToOtherIsland);
				// OnLoadedIslandItems is passed as the callback for when the items are set.
				StartCoroutine(IslandManager.Instance.AttackIsland.SetItems(_viewIslandResponse.WantedIsland, OnLoadedIslandItems));
				Resources.UnloadUnusedAssets();

				toShow.RankPoints = _viewIslandResponse.PlayerRankPoints;
				
				IslandManager.Instance.AttackIsland.SetFlag(toShow.Flag);
				CurrentPlayer = toShow;
				// OnReachViewIsland is passed to run when the camera reaches the island view.
				StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.ViewIsland, TransitionManager.TransitionTrigger.None, OnReachViewIsland));
			}
		}
	}

	public void OnLoadedIslandItems(Island island)
	{
		StartCoroutine(OnLoadedIslandItemsEnum());
	}

	private IEnumerator OnLoadedIslandItemsEnum()
	{
		// If the camera already arrived, the raise is animated and awaited; otherwise it is
		// instant, done while the transition is still under way.
		if (DidReachIslandView)
		{
			yield return StartCoroutine(JellySingletonHolder<OtherPlayerIslandManager, OtherPlayerIslandManager>.Instance.ChangeIslandState(false));
		}
		else
		{
			StartCoroutine(JellySingletonHolder<OtherPlayerIslandManager, OtherPlayerIslandManager>.Instance.ChangeIslandState(false, true));
		}

		// Set only after the raise, so the waiting loop in OnReachViewIslandEnum sees a raised
		// island.
		ViewIslandLoaded = true;
	}

    void OnReachViewIsland()
    {
        StartCoroutine(OnReachViewIslandEnum());
    }

    private IEnumerator OnReachViewIslandEnum()
    {
        DidReachIslandView = true;
        // Shows load progress each frame until the items are set, then restores the UI.
        while (!JellySingletonHolder<OtherPlayerIslandManager, OtherPlayerIslandManager>.Instance.ViewIslandLoaded)
        {
            LoadingIcon.Instance.ShowPercent(IslandManager.Instance.AttackIsland.GetIslandLoadProgress());
            yield return new WaitForEndOfFrame();
        }

        LegacyInputManager.Instance.SetInputMode(InputMode.GuiOnly, true);
        StartCoroutine(IslandNameView.Instance.Show(CurrentPlayer));
        LoadingIcon.Instance.Hide();
        Leaderboards.Instance.TopIcon.SetActive(true);
    }

    /// <summary>
	/// Called when transition to view island ends.
	/// </summary>
	public void BeginShowIsland(PlayerIsland island)
	{
	    Wheel.Instance.SetButtonVisibility(false);
		IslandManager.Instance.AttackIsland.Shield.HideShield();

		LegacyInputManager.Instance.SetInputMode(InputMode.None, true);

        Wheel.Instance.SetButtonVisibility(false);
	}

	/// <summary>
	/// Loads the island of the given player.
	/// </summary>
	/// <param name="toLoad">To load.</param>
	/// <param name="playerIndex">Player index.</param>
	/// <param name="isAttack">If set to <c>true</c> is attack.</param>
	private IEnumerator LoadIsland(SimplePlayer toLoad, int playerIndex = -1, bool isAttack = false)
	{
		// Cleared first so the wait loop below blocks until this request's reply arrives.
		_viewIslandResponse = null;
		if (isAttack)
		{
			// In attack mode Random needs no request, Friend goes by FBID, Revenge by index, and
			// any other type throws ArgumentOutOfRangeException.
			switch (toLoad.PlayerType)
			{
				case SimplePlayer.SimplePlayerType.Random:
					{
						_viewIslandResponse = new ViewIslandResponse {WantedIsland = RandomIsland, PlayerRankPoints = toLoad.RankPoints};
						// Leaves before the wait loop; since nothing yields first, the response is
						// set as soon as the coroutine starts.
						yield break;
					}
				case SimplePlayer.SimplePlayerType.Friend:
					{
						CKMClient.Instance.ViewFriendIsland(toLoad.FBID, OnReceiveViewIsland);
						break;
					}
				case SimplePlayer.SimplePlayerType.Revenge:
					{
						CKMClient.Instance.ViewRevengeIsland(playerIndex, OnReceiveViewIsland);
						break;
					}
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		else
		{
			// Viewing: News players are fetched by index, anyone with a nonzero FBID as a friend,
			// and the rest as top global players by index.
			if (toLoad.PlayerType == SimplePlayer.SimplePlayerType.News)
			    CKMClient.Instance.ViewNewsPlayerIsland(playerIndex, OnReceiveViewIsland);
			else if (toLoad.FBID != 0)
				CKMClient.Instance.ViewFriendIsland(toLoad.FBID, OnReceiveViewIsland);
			else
				CKMClient.Instance.ViewTopGlobalPlayerIsland(playerIndex, OnReceiveViewIsland);
		}

		// OnReceiveViewIsland ignores a null reply, so this loop only ends on a non-null one.
		while (_viewIslandResponse == null)
		{
			yield return new WaitForEndOfFrame();
		}
	}


	public void ChooseNewTarget(SimplePlayer newTarget, int playerIndex = -1, bool isAttack = false, PlayerIsland newIsland = null)
	{
		StartCoroutine(ChooseNewTargetCoroutine(newTarget, playerIndex, isAttack, newIsland));
	}

	public IEnumerator ChooseNewTargetCoroutine(SimplePlayer newTarget, int playerIndex = -1, bool isAttack = false, PlayerIsland newIsland = null)
	{
		if (isAttack)
		    yield return StartCoroutine(TopMenu.Instance.CloseContent());

		// With no island supplied and the same player chosen, there is nothing to swap; in attack
		// mode the content is already closed.
		if (newIsland == null && newTarget == CurrentPlayer)
			yield break; // in revenge can happen, and then everything works, but this is less frames to do things...

		if (!isAttack)
		{
			// 1. fade out all UI elements
			IslandNameView.Instance.Hide(false);
			Leaderboards.Instance.TopIcon.SetActive(false);
        }
		else
		{
			AttackMenu.Instance.Avatar.gameObject.SetActive(false);
			AttackMenu.Instance.TargetName.gameObject.SetActive(false);
		}

		// Kept so a failed load can restore the previous target.
		var oldPlayer = CurrentPlayer;
		CurrentPlayer = newTarget;

		var isRandom = newTarget.PlayerType == SimplePlayer.SimplePlayerType.Random;
		var wantedIsland = IslandManager.Instance.AttackIsland;
		
		// 2. Show loading
		LegacyInputManager.Instance.SetInputMode(InputMode.None, true);
	
		RevengeIndex = playerIndex;

		LoadingIcon.Instance.Show(TopMenu.Instance.LoadingIconPosition.position, false, TopMenu.Instance.WoodBackground.transform);

		
		// 3. load
		if (newIsland == null)  StartCoroutine(LoadIsland(newTarget, playerIndex, isAttack));
		
		if (isAttack)
		{
			AnalyticsManager.LogAttackViewIsland();
			yield return StartCoroutine(AttackButtons.Instance.SetAttackButtonsVisibility(false));
		}

		// The sink runs while the request is in flight, so the lowering time overlaps the network
		// wait.
		yield return StartCoroutine(ChangeIslandState(true)); // sink the island

        // Skipped when an island is supplied or for an attack on a Random target, whose response
        // LoadIsland sets at once; e.g. isAttack and Random make (!isAttack || !isRandom) false.
        while (newIsland == null && (!isAttack || !isRandom) && _viewIslandResponse == null)
            yield return new WaitForEndOfFrame();

		// 4. transition to island

		if (newIsland == null)
        {
            // On failure the current items are left in place and the island is raised back under
            // the old player's flag.
            if (_viewIslandResponse.IsConnectionFailure || _viewIslandResponse.WantedIsland == null)
            {
                CurrentPlayer = oldPlayer;
                yield return StartCoroutine(Reset(isAttack, oldPlayer));
                yield break;
            }

            // The item coroutine keeps running while progress is polled; the loop ends once
            // progress reaches 1, and the coroutine is then awaited to finish.
            var setItems = StartCoroutine(wantedIsland.SetItems(_viewIslandResponse.WantedIsland));
		    var loadProgress = wantedIsland.GetIslandLoadProgress();
		    while (loadProgress < 1)
		    {
		        loadProgress = wantedIsland.GetIslandLoadProgress();
                LoadingIcon.Instance.ShowPercent(loadProgress);
                yield return new WaitForEndOfFrame();
		    }

		    newTarget.RankPoints = _viewIslandResponse.PlayerRankPoints;

		    yield return setItems;
        }
		else
		{
			yield return StartCoroutine(wantedIsland.SetItems(newIsland));
		}
        // Frees assets left by the previous island's items.
        UnityEngine.Resources.UnloadUnusedAssets();
		yield return StartCoroutine(Reset(isAttack, newTarget));
	}

	/// <summary>
	/// Ends every swap: sets the flag, raises the island, hides loading, restores either the attack
	/// UI or the leaderboard UI, then enables all input.
	/// </summary>
	private IEnumerator Reset(bool isAttack, SimplePlayer newTarget)
	{
		IslandManager.Instance.AttackIsland.SetFlag(newTarget.Flag);
		
		yield return StartCoroutine(ChangeIslandState(false)); // wait for the animation to end before destroying the previous island...
		
		LoadingIcon.Instance.Hide();

		if (isAttack)
		{
            AttackMenu.Instance.Avatar.gameObject.SetActive(true);
            AttackMenu.Instance.TargetName.gameObject.SetActive(true);
            
            // update AttackManager to match the new target (to send attacks correctly).
            AttackManager.Instance.SetNewTarget(newTarget);
            yield return StartCoroutine(AttackButtons.Instance.SetAttackButtonsVisibility(true));
		}
		else
		{
			Leaderboards.Instance.TopIcon.SetActive(true);
		
		    StartCoroutine(IslandNameView.Instance.Show(newTarget));
		}
		LegacyInputManager.Instance.SetInputMode(InputMode.All, true);
    }

	/// <summary>
	/// Sunk means the resting position moved ISLAND_LOWER_AMOUNT down, with the water shrunk and
	/// faded; raised restores the cached position, scale and alpha.
	/// </summary>
	public IEnumerator ChangeIslandState(bool isSunk, bool isInstant = false)
	{
	    var attackIsland = IslandManager.Instance.AttackIsland;

        if (isSunk)
        {
            if (isInstant)
            {
                // For a resting position of (0, 2, 0) this places the island at (0, -13, 0).
                attackIsland.transform.localPosition = _originalIslandPosition + Vector3.down * ISLAND_LOWER_AMOUNT;
                _islandShallowWater.transform.localScale = ShallowWaterMinScale;
            }
            else
            {
                Vector3JellyTween.Play<MoveTween>(attackIsland.gameObject,       _originalIslandPosition + Vector3.down * ISLAND_LOWER_AMOUNT,   IslandLoweringTime,          IslandLoweringEase);
                Vector3JellyTween.Play<ScaleTween>(_islandShallowWater,             ShallowWaterMinScale,                                           ScaleDownShallowWaterTime,      ScaleDownShallowWaterEase);
                _shallowWaterValueTween.Play(_shallowWaterAlpha, MinShallowWaterAlpha,      ScaleDownShallowWaterTime,      ScaleDownShallowWaterEase);
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.IslandDown);
                // Only the lowering time is awaited; the water scale and fade tweens run on their
                // own durations.
                yield return new WaitForSeconds(IslandLoweringTime);
            }
        }
        else
        {
            if (isInstant)
            {
                attackIsland.transform.localPosition = _originalIslandPosition;
                _islandShallowWater.transform.localScale = _shallowWaterMaxScale;
            }
            else
            {
                Vector3JellyTween.Play<MoveTween>(attackIsland.gameObject,       _originalIslandPosition,   IslandRaisingTime,      IslandRaisingEase);
                // The water grows and fades in only after ScaleUpDelay, so it follows the rising
                // island.
                Vector3JellyTween.Play<ScaleTween>(_islandShallowWater, _shallowWaterMaxScale,          ScaleUpShallowWaterTime,    ScaleUpShallowWaterEase,   ScaleUpDelay);
                _shallowWaterValueTween.Play(MinShallowWaterAlpha,      _shallowWaterAlpha,             ScaleDownShallowWaterTime,  ScaleUpShallowWaterEase,   ScaleUpDelay);
                AudioManager.Instance.PlayFX(AudioManager.SoundFXType.IslandUp);
                yield return new WaitForSeconds(IslandRaisingTime);
            }
        }
    }

	/// <summary>
	/// Called when [receive view island].
	/// </summary>
	/// <param name="viewIslandResponse">The view island response.</param>
	private void OnReceiveViewIsland(ViewIslandResponse viewIslandResponse)
	{
		// A null reply is dropped and leaves the field null, so LoadIsland keeps waiting.
		if (viewIslandResponse != null) _viewIslandResponse = viewIslandResponse;
	}

	/// <summary>
	/// Transition from view island, to the main menu.
	/// </summary>
	public void ReturnToWheel()
	{
		// Does nothing unless an island is being viewed.
		if (TransitionManager.Instance.CurrentState != TransitionManager.TransitionState.ViewIsland) return;

		AudioManager.Instance.PlayFX(AudioManager.SoundFXType.FlyToOtherIsland);
		StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel, TransitionManager.TransitionTrigger.None, OnReturnedToWheel));
	}

	private void OnReturnedToWheel()
	{
        // The lock is cleared before all input is enabled again on the wheel.
        LegacyInputManager.Instance.ClearInputLock();
		LegacyInputManager.Instance.SetInputMode(InputMode.All, false);
    }

    public override void Init()
    {
    }
}
