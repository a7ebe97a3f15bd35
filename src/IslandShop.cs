/*
 * Drives a sliding island shop panel with five rows of item types and five item levels per row.
 * Init wires the drag and close events. Start subscribes to player-state, wheel, slot and gold
 * events, then parks the panel 100 units below its rest position and deactivates it. UpdateShop
 * builds the grid once and reloads item sprites when the island level changes. It then gives each
 * cell a state and price and counts affordable buys and fixes. It pushes that count to the
 * side-menu counter at once, or when a running wheel or slot spin finishes.
 */
using System;
using System.Collections.Generic;
using PirateKings.Input;
using UnityEngine;

public class IslandShop : JellySingleton<IslandShop, IslandShop> 
{
	private const float OpenArrowRotation = 180f;
	private const float ClosedArrowRotation = 0f;

	public Transform Arrow;
	public ShopItem FirstItem;
	public Vector3 FirstItemPosition;
	public float ItemHorizontalSpacing;
	public Texture2D ItemPlaceholder;
	public float ItemVerticalSpacing;
	public ShopItem ShopItemPrefab;
	public ShopLine ShopLinePrefab;
	public GameObject TopBar;

	private readonly Dictionary<IslandItemType, ShopItem[]> _items = new Dictionary<IslandItemType, ShopItem[]>(5);
	/// <summary>
	/// Local scale for each level column, indexed by level minus one: level 1 items get scale 10
	/// and level 5 items get 20.
	/// </summary>
	private readonly int[] _itemsScales = new[] { 10, 13, 15, 17, 20 };
	/// <summary>
	/// Row order as IslandItemType values: row 0 shows type 1 and row 4 shows type 0. The fake-shop
	/// tutorial uses its own order instead.
	/// </summary>
	private readonly int[] _shopItemsOrder = new[] { 1, 2, 4, 3, 0 };

	public float SlideBarTime = 0.5f;
	public Easing.EaseType SliderBarEase = Easing.EaseType.Linear;

	private int _currentLevel = 1;
	private Quaternion _fullArrowRotation;
	private Vector3 _initialPosition;
	private bool _isInit;
	/// <summary>
	/// Together with _latestIslandImage, records what the grid was last built from, so UpdateShop
	/// can skip a call with the same island and cash.
	/// </summary>
	private int _lastCashSnapshot;
	private PlayerIsland _latestIslandImage;
	/// <summary>
	/// Set by UpdateShop when a spin was running; the matching spin-finish handler pushes
	/// NotificationCount only while its flag is true.
	/// </summary>
	private bool _needUpdateAfterSlotSpin = false;
	private bool _needUpdateAfterSpin = false;
	private Quaternion _zeroArrowRotation;
	/// <summary>
	/// Input mode captured when the tab is shown and restored when the panel slides fully closed.
	/// </summary>
	private InputMode _currentInput;

	public DraggbleUI DraggbleUI { get; private set; }

	public int NotificationCount { get; private set; }

	public bool IsTabShowing { get; private set; }

	public bool IsBuyingItem { get; private set; }

	public override void Init()
	{
		_initialPosition = transform.localPosition;
		DraggbleUI = GetComponent<DraggbleUI>();
		DraggbleUI.OnUpdateSlide += OnUpdateSlide;
		DraggbleUI.OnSlideFinish += OnSlideComplete;
		AndroidInputManager.Instance.OnCloseMenu += GotCloseEvent;
		_zeroArrowRotation = Quaternion.Euler(Vector3.zero);
		// Fully open turns the arrow 180 degrees about the back axis; OnUpdateSlide interpolates
		// between these two rotations.
		_fullArrowRotation = Quaternion.Euler(Vector3.back * OpenArrowRotation);
	}

	/// <summary>
	/// Returns true after sliding the open panel shut. It returns false without acting when the
	/// panel is closed or the tutorial still waits for the first purchase.
	/// </summary>
	private bool GotCloseEvent()
	{
		if (!DraggbleUI.IsOpen || TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BeforeFirstItemBought) 
		{
			return false;
		}
		DraggbleUI.Slide(false);


		return true;
	}

	private void OnSlideComplete(bool isShopOpen)
	{
		TutorialManager.Instance.OnShopOpenStateChange(isShopOpen);
		if (isShopOpen && TutorialManager.Instance.InTutorial)
		{
			// While the tutorial waits for the first purchase, dragging is disabled so the open
			// shop cannot be pushed closed; in any other tutorial state it is re-enabled.
			DraggbleUI.enabled = !(TutorialManager.Instance.CurrentState == TutorialManager.TutorialState.BeforeFirstItemBought);

		}
	}

	private void OnUpdateSlide(float f)
	{
		// Skipped during a scene transition or while the side menu is open; the arrow rotation
		// below is still updated.
		if (!TransitionManager.Instance.IsTransitioning && !SideMenu.Instance.DraggbleUI.IsOpen)
		{
			// Progress 0 means fully closed.
			if (DraggbleUI.CurrentSlideProgress == 0)
			{
				// A completed island shows the finish screen. Otherwise the island name view is
				// started if it is not already open.
				if (IslandManager.Instance.CheckIslandCompletion()) 
				{
					GUIManager.Instance.ShowFinishIsland();
				} 
				else 
				if (!IslandNameView.Instance.IsOpen)
				StartCoroutine(IslandNameView.Instance.Show(GameManager.Instance.PlayerMetadata));




				if (SideMenu.Instance.DraggbleUI.IsOpen && IsTabShowing)
				{
					StartCoroutine(SetIslandShopVisibility(false));
				}

				if (LegacyInputManager.Instance.CurrentInputMode != _currentInput)
				{
					LegacyInputManager.Instance.SetInputMode(_currentInput);
				}

			}
			else if (DraggbleUI.CurrentSlideProgress > 0)
			{
				if (GUIManager.Instance.FinishedIsland.IsVisible)
				{
                    GUIManager.Instance.HideFinishIsland();
				}

				if (IslandNameView.Instance.IsOpen)
				{
					IslandNameView.Instance.Hide();
				}

				if (LegacyInputManager.Instance.CurrentInputMode !=
					InputMode.GuiOnly)
				{
					LegacyInputManager.Instance.SetInputMode(InputMode.GuiOnly);
				}
			}
			
		}
		// Progress 0.5 gives a 90 degree arrow.
		Arrow.rotation = Quaternion.Lerp(_zeroArrowRotation, _fullArrowRotation, DraggbleUI.CurrentSlideProgress);
	}

	private void Start()
	{
		// Without an initialised GameManager, no events are subscribed and the panel keeps its
		// place and active state.
		if (!GameManager.Instance.IsInit)
		{
			return;
		}
		CKMClient.Instance.OnPlayerStateChanged += UpdateShopCurrent;
		Wheel.Instance.OnFinishSpin += OnFinishSpin;
		SlotMachine.Instance.OnFinishSpin += OnFinishSlotSpin;
		IslandCashCollector.Instance.ClaimGoldSuccess += OnClaimGoldSuccess;
		// Hidden position; SetIslandShopVisibility(true) tweens back to _initialPosition.
		transform.localPosition = _initialPosition + Vector3.down * 100;
		gameObject.SetActive(false);
	}

	private void OnClaimGoldSuccess(int amount)
	{
		SideMenu.Instance.ShopCounter.SetNotifications(NotificationCount);
	}

	private void OnFinishSpin(WheelSegmentEconomy resultEconomy)
	{
		if (_needUpdateAfterSpin)
		{
			SideMenu.Instance.ShopCounter.SetNotifications(NotificationCount);
		}
	}

	private void OnFinishSlotSpin()
	{
		if (_needUpdateAfterSlotSpin)
		{
			SideMenu.Instance.ShopCounter.SetNotifications(NotificationCount);
		}
	}

	private void UpdateShopCurrent(Player player)
	{
		// Rebuilds only Current and Damaged cells against the last island. With no earlier island,
		// UpdateShop exits at once.
		GameManager.Instance.StartCoroutineHelper(UpdateShop(_latestIslandImage, true));
	}

	public System.Collections.IEnumerator SetIslandShopVisibility(bool show)
	{
		// Showing needs the tutorial's ShowShop flag; any other case takes the hide branch.
		if (show && TutorialManager.Instance.ShowShop)
		{
			// After the last island is finished, the tab stays hidden and its collider untouched.
			if (IslandManager.Instance.DidFinishMaxIsland)
				yield break;
			GetComponent<Collider>().enabled = true;
			IsTabShowing = true;
			_currentInput = LegacyInputManager.Instance.CurrentInputMode;

			// An inactive panel only gets its flags and collider changed; its position does not
			// move.
			if (gameObject.activeSelf)
			{
				Vector3JellyTween.Play<MoveTween>(gameObject, _initialPosition, SlideBarTime, SliderBarEase);

			}

		}
		else
		{
			IsTabShowing = false;
			GetComponent<Collider>().enabled = false;

			if (gameObject.activeSelf)
			{
				// Waits for an open drawer to finish closing before the tab slides down.
				if (DraggbleUI.IsOpen)
				{
					yield return StartCoroutine(DraggbleUI.WaitSlideClose());
				}
				Vector3JellyTween.Play<MoveTween>(gameObject, _initialPosition + Vector3.down * 100, SlideBarTime, SliderBarEase);
			}
		}
	}

	/// <summary>
	/// Builds the 5 by 5 grid once: a ShopLine per row, stacked downward by ItemVerticalSpacing,
	/// each holding five ShopItems laid out to the right.
	/// </summary>
	private void InitIslandShop()
	{
		if (_isInit)
		{
			return;
		}
		Vector3 size = Vector3.one;
		int[] order = new[] { 2, 0, 1, 3, 4 };
		float additionalShifting = 0;
        for (int i = 0; i < 5; ++i)
		{
			var itemType = (IslandItemType)(TutorialManager.Instance.ShowFakeShop ? order[i] : _shopItemsOrder[i]);
			var shopLine = Instantiate(ShopLinePrefab);
			shopLine.transform.parent = transform;
			shopLine.transform.localPosition = FirstItemPosition + (ItemVerticalSpacing * Vector3.down * i);
			shopLine.SetIcon(itemType);
			// Add would throw on a repeated type; the _isInit guard keeps this loop to a single
			// run.
			_items.Add(itemType, new ShopItem[5]);
			additionalShifting = 0;
			for (int j = 0; j < 5; ++j)
			{
				ShopItem shopItem = Instantiate(ShopItemPrefab);
				shopItem.transform.parent = shopLine.transform;
				shopItem.transform.localPosition = (Vector3.right * (20  + additionalShifting));
				// Gaps grow by level: with spacing 10, j=0 adds 8, j=2 adds 10, j=4 adds 12, so
				// items sit at x 20, 28, 37, 47, 58.
				additionalShifting += ItemHorizontalSpacing * (1 + (j - 2) * 0.1f);
				size.x = size.y = _itemsScales[j];
				shopItem.Item.transform.localScale = size;
				_items[itemType][j] = shopItem;
			}
		}
		_isInit = true;
	}

	/// <summary>
	/// Mirrors each item horizontally when its placement on the player island has negative scale,
	/// and forces x positive otherwise. The level passed is index plus one.
	/// </summary>
	public void SetItemDirections()
	{
		foreach (var itemArray in _items)
		{
			for (int i = 0; i < itemArray.Value.Length; ++i)
			{
				ShopItem itemObj = itemArray.Value[i];
				var itemPosition = IslandManager.Instance.PlayerIsland.GetItemPosition(itemObj.IslandItemType, i + 1);
				if (itemPosition!= null && itemPosition.Scale < 0)
				{
					Vector3 scale = itemObj.Item.scale;
					scale.x = -scale.x;
					itemObj.Item.scale = scale; // This item position is with negative scale!
				}
				else
				{
					Vector3 scale = itemObj.Item.scale;
					scale.Set(Mathf.Abs(itemObj.Item.scale.x), itemObj.Item.scale.y, itemObj.Item.scale.z);
					itemObj.Item.scale = scale;
                }

			}
		}
	}

	/// <summary>
	/// id is the level index 0–4; an unbuilt type or out-of-range id throws.
	/// </summary>
	public ShopItem ReturnItem(IslandItemType itemType, int id = 0)
	{
		return _items[itemType][id];
	}

	public System.Collections.IEnumerator UpdateShop(PlayerIsland island, bool updateOnlyCurrent)
	{
        // Exits for a destroyed object, a null island, or an island equal to the last one with
        // unchanged cash.
        if (!this || !gameObject || gameObject == null || island == null || (island.CompareTo(_latestIslandImage) == 0 && _lastCashSnapshot == CKMClient.Instance.LatestPlayerImage.Cash))
		{
			yield break;
		}

		InitIslandShop();
		_latestIslandImage = island;
		_lastCashSnapshot = CKMClient.Instance.LatestPlayerImage.Cash;
		bool changedSpriteCollection = false;
		tk2dSpriteCollectionData spriteCollectionData = null;
		// A new level loads that level's item sprite collection and forces a full rebuild. Because
		// _currentLevel starts at 1, a first island at level 1 keeps each item's current
		// collection (spriteCollectionData stays null).
		if (_currentLevel != island.Level)
		{
			_currentLevel = island.Level;
			
			ResourceManager.IslandAssetPackage package = new ResourceManager.IslandAssetPackage();

			yield return GameManager.Instance.StartCoroutineHelper(ResourceManager.Instance.GetIslandData(
				_currentLevel, 
				ResourceManager.ResourceLoadType.IslandItems,
			    (p)=>{
				    package = p;
			    }));
			spriteCollectionData = package.IslandItemsSprites;
				
			updateOnlyCurrent = false;
			changedSpriteCollection = true;
		}
		// Partial updates still count correctly, since only Current and Damaged cells are ever
		// counted and those are never skipped.
		NotificationCount = 0;
		// Walks types by enum value 0–4, independent of the row order on screen.
		for (int itemTypeIndex = 0; itemTypeIndex < 5; itemTypeIndex++)
		{
			IslandItemType itemType = (IslandItemType)itemTypeIndex;
			for (int itemLevelIndex = 0; itemLevelIndex < 5; itemLevelIndex++)
			{
				ShopItem item = _items[itemType][itemLevelIndex];
				if (item == null)
				{
					continue;
				}
				int itemLevel = itemLevelIndex + 1;
				IslandItem itemData = island[itemType];
				if (itemData == null)
				{
					continue;
				}
				ShopItem.ShopItemState state;
				// Example, owned level 2 not damaged: levels 1–2 Owned, 3 Current, 4–5 Locked. If
				// damaged: level 1 Owned, 2 Damaged, 3 Locked. With level 0, level 1 is Current
				// either way.
				if (TutorialManager.Instance.ShowFakeShop && itemType != IslandItemType.Ships)
				{
					state = ShopItem.ShopItemState.Locked;
				}
				else if (itemData.Level >= itemLevel)
				{
					if (itemData.Level == itemLevel && itemData.IsDamaged)
					{
						state = ShopItem.ShopItemState.Damaged;
					}
					else
					{
						state = ShopItem.ShopItemState.Owned;
					}
				}
				else if (!itemData.IsDamaged && itemLevel == (itemData.Level + 1) || (itemData.Level == 0 && itemLevel == 1))
				{
					state = ShopItem.ShopItemState.Current;
				}
				else
				{
					state = ShopItem.ShopItemState.Locked;
				}

				// In a partial update, Owned and Locked cells keep whatever they last showed.
				if (updateOnlyCurrent && state != ShopItem.ShopItemState.Current && state != ShopItem.ShopItemState.Damaged)
				{
					continue;
				}

				// Full price is passed in; ShopItem halves it for display when Damaged.
				int price = IslandManager.GetItemPrice(island.Level, itemType, itemLevel);

				item.SetItem(itemType, itemLevel, state, price, spriteCollectionData);

				if ( state == ShopItem.ShopItemState.Current || state == ShopItem.ShopItemState.Damaged ) 
				{
					if ( price <= CKMClient.Instance.LatestPlayerImage.Cash ) 
					{
						NotificationCount++;
					}
				}
			}
		}
		// While a spin runs, the counter update is left to OnFinishSpin or OnFinishSlotSpin.
		_needUpdateAfterSpin = Wheel.Instance.WheelButton.IsSpinning;
		_needUpdateAfterSlotSpin = SlotMachine.Instance.IsSpinning;
		if (!_needUpdateAfterSpin && !_needUpdateAfterSlotSpin)
		{
			SideMenu.Instance.ShopCounter.SetNotifications(NotificationCount);
		}

		if (changedSpriteCollection)
		{
			// After switching collections, frees assets no longer referenced, such as the previous
			// level's sprites.
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// Editor preview of a 5 by 5 placeholder grid with uniform spacing, unlike the widening
	/// runtime gaps.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		for (int i = 0; i < 5; ++i)
		{
			for (int j = 0; j < 5; ++j)
			{
				var pos = FirstItemPosition + transform.position + (ItemHorizontalSpacing * Vector3.right * j) + (ItemVerticalSpacing * Vector3.down * i);
				Gizmos.DrawGUITexture(new Rect(pos.x, pos.y, ItemPlaceholder.width , ItemPlaceholder.height), ItemPlaceholder);
			}
		}
	}
}
