using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world map: it unfolds (Show), shows a tile for each island (the completed ones with their
/// pirates and daily rate), follows a drag and snaps to the nearest island with the pirate bar under
/// it (whose tap opens the pirate shop of that island), folds away (Close) and can be lowered off
/// screen. The next-island trip uses it too, with its ship and loading text.
/// </summary>
public class IslandMap : MonoBehaviour, ITouchable
{
    #region Constants

    /// <summary>
    /// An island's name on its tile, as the locked-feature notice writes it, e.g. "ISLAND 3".
    /// </summary>
    private const string ISLAND_NAME = "ISLAND {0}";

    #endregion

    #region Fields

    public IslandMapCloseButton CloseButton;
    public GameObject CloseButtonRibbon;
    public PirateBar PirateBar;
    public PirateShop PirateShop;
    public tk2dSpriteCollectionData MapIslandsSpriteCollectionData;
    public ParticleSystem CoinEmission;
    public Transform Content;

    /// <summary>
    /// The ship that sails to the next island, and the wait before it leaves.
    /// </summary>
    public Animation Ship;
    public float ShipAnimationDelay = 0.5f;
    public exSpriteFont LoadingText;

    public float FoldingTime = 0.5f;
    public float LowerDistance = 800f;

    /// <summary>
    /// Distance between two islands on the map.
    /// </summary>
    public float IslandSpacing = 200f;

    [HideInInspector]
    public bool DontShowPirateBar;

    /// <summary>
    /// The tile of an island and its scale, handed on by CompletedIslandGUIManager.
    /// </summary>
    [HideInInspector]
    public IslandMapScrollableItem IslandItemPrefab;
    [HideInInspector]
    public float IslandItemScale = 1f;

    public event Action OnClose;
    public event Action OnMapOpened;
    public event Action StartedCloseAnimation;

    private Vector3 _initialPosition;
    private Vector3 _contentPosition;
    private int _selectedIslandIndex;
    private bool _isClosing;
    private readonly List<IslandMapScrollableItem> _islandItems = new List<IslandMapScrollableItem>();
    private bool _isDragging;
    private Vector3 _dragStartTouch;
    private Vector3 _dragStartContent;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        _initialPosition = transform.localPosition;
        if (Content != null)
        {
            _contentPosition = Content.localPosition;
        }
        if (Ship != null && Ship.clip == null)
        {
            Ship.clip = new AnimationClip();
        }
    }

    /// <summary>
    /// While a drag lasts, the islands follow the finger; its release snaps them.
    /// </summary>
    private void Update()
    {
        if (!_isDragging)
        {
            return;
        }
        if (Input.GetMouseButtonUp(0))
        {
            EndDrag();
            return;
        }
        if (Content != null)
        {
            Content.localPosition = _dragStartContent + Vector3.right * (Input.mousePosition.x - _dragStartTouch.x);
        }
    }

    private void OnDestroy()
    {
        if (_islandItems.Count > 0 && IslandCashCollector.Instance != null)
        {
            IslandCashCollector.Instance.PurchasedPirateSuccess -= UpdateIslandPirates;
            IslandCashCollector.Instance.ReachedMaxGoldCapacity -= UpdatePirateStates;
            IslandCashCollector.Instance.ClaimGoldSuccess -= OnClaimedGold;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Unfolds the map and snaps it to the last completed island.
    /// </summary>
    public IEnumerator Show()
    {
        _isClosing = false;
        gameObject.SetActive(true);
        transform.localPosition = _initialPosition;

        UpdateIslands();
        int completedIslands = Mathf.Max(0, IslandManager.Instance.PlayerIsland.CurrentLevel - 1);
        SnapToIsland(Mathf.Max(1, completedIslands), 0, Easing.EaseType.Linear);

        yield return new WaitForSeconds(FoldingTime);

        if (!DontShowPirateBar && completedIslands > 0)
        {
            ShowPirateBar();
        }

        if (OnMapOpened != null)
        {
            OnMapOpened();
        }
    }

    /// <summary>
    /// Folds the map away; OnClose follows when it is folded.
    /// </summary>
    public void Close()
    {
        if (_isClosing || !gameObject.activeInHierarchy)
        {
            return;
        }
        _isClosing = true;
        StartCoroutine(CloseCoroutine());
    }

    /// <summary>
    /// Moves the map down off screen.
    /// </summary>
    public void LowerMap()
    {
        transform.localPosition = _initialPosition + Vector3.down * LowerDistance;
    }

    public void Reset()
    {
        _isClosing = false;
        transform.localPosition = _initialPosition;
        HidePirateBar(true);
        SetCoinEmissionActive(false);
        if (PirateShop != null && PirateShop.IsVisible)
        {
            PirateShop.Hide();
        }
    }

    /// <summary>
    /// Brings the island of that level (1 is the first island) to the centre of the map.
    /// </summary>
    public void SnapToIsland(int islandIndex, float time, Easing.EaseType ease)
    {
        _selectedIslandIndex = Mathf.Max(1, islandIndex);
        if (Content != null)
        {
            Content.localPosition = _contentPosition + Vector3.left * IslandSpacing * (_selectedIslandIndex - 1);
        }
    }

    public void ShowPirateBar()
    {
        if (PirateBar != null)
        {
            PirateBar.gameObject.SetActive(true);
        }
    }

    public void HidePirateBar(bool instant)
    {
        if (PirateBar != null)
        {
            PirateBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the pirate shop of the island the map is snapped to.
    /// </summary>
    public void OpenPirateShop()
    {
        if (PirateShop == null || PirateShop.IsVisible)
        {
            return;
        }
        StartCoroutine(PirateShop.Show(_selectedIslandIndex));
    }

    public void SetCoinEmissionActive(bool isActive)
    {
        if (CoinEmission == null)
        {
            return;
        }
        if (isActive)
        {
            CoinEmission.Play();
        }
        else
        {
            CoinEmission.Stop();
        }
    }

    /// <summary>
    /// Shows the next island's loading, e.g. 0.5 as "Loading 50%".
    /// </summary>
    public void SetLoadingText(float progress)
    {
        if (LoadingText == null)
        {
            return;
        }
        LoadingText.text = string.Format("Loading {0}%", Mathf.RoundToInt(Mathf.Clamp01(progress) * 100));
        LoadingText.Commit();
    }

    /// <summary>
    /// A drag on the map (also passed on by its islands) starts from the selected island.
    /// </summary>
    public void OnTouch()
    {
        _isDragging = true;
        _dragStartTouch = Input.mousePosition;
        _dragStartContent = Content != null ? Content.localPosition : Vector3.zero;
        foreach (IslandMapScrollableItem item in FinishedIslandItems())
        {
            item.HideText();
        }
    }

    public void OnRelease()
    {
        EndDrag();
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Lays out a tile for each island under Content, IslandSpacing apart (then one for the islands
    /// still to come), and populates them: finished below the player's island, locked from it on.
    /// </summary>
    private void UpdateIslands()
    {
        if (IslandItemPrefab == null || Content == null)
        {
            return;
        }
        if (_islandItems.Count == 0)
        {
            IslandCashCollector.Instance.PurchasedPirateSuccess += UpdateIslandPirates;
            IslandCashCollector.Instance.ReachedMaxGoldCapacity += UpdatePirateStates;
            IslandCashCollector.Instance.ClaimGoldSuccess += OnClaimedGold;
        }
        int playerLevel = IslandManager.Instance.PlayerIsland.CurrentLevel;
        for (int level = 1; level <= Island.MaxIslandLevel + 1; level++)
        {
            if (_islandItems.Count < level)
            {
                IslandMapScrollableItem item = (IslandMapScrollableItem)Instantiate(IslandItemPrefab);
                item.transform.parent = Content;
                item.transform.localPosition = Vector3.right * IslandSpacing * (level - 1);
                item.transform.localScale = Vector3.one * IslandItemScale;
                item.gameObject.SetActive(true);
                item.SetAtlas(MapIslandsSpriteCollectionData);
                _islandItems.Add(item);
            }
            MapIsland island = level > Island.MaxIslandLevel
                ? new MapIsland(StringCollection.ComingSoon, MapIsland.MapIslandType.ComingSoon, level)
                : new MapIsland(string.Format(ISLAND_NAME, level), level < playerLevel ? MapIsland.MapIslandType.Finished : MapIsland.MapIslandType.Locked, level);
            _islandItems[level - 1].Populate(level - 1, island);
        }
        UpdateIslandPirates();
    }

    /// <summary>
    /// Each completed island's tile shows its pirates and its daily rate.
    /// </summary>
    private void UpdateIslandPirates()
    {
        foreach (IslandMapScrollableItem item in FinishedIslandItems())
        {
            int pirates = IslandCashCollector.Instance.GetPirateAmount(item.MapIsland.Level);
            if (pirates > 0 && IslandCashCollector.Instance.IsEnabled)
            {
                item.SetPirates(pirates);
            }
            item.UpdateCashRateText();
        }
    }

    /// <summary>
    /// The pirates sleep while the bucket is full, and work again once it is claimed.
    /// </summary>
    private void UpdatePirateStates()
    {
        foreach (IslandMapScrollableItem item in FinishedIslandItems())
        {
            item.UpdatePirateStates();
        }
    }

    private void OnClaimedGold(int amount)
    {
        UpdatePirateStates();
    }

    private IEnumerable<IslandMapScrollableItem> FinishedIslandItems()
    {
        foreach (IslandMapScrollableItem item in _islandItems)
        {
            if (item.MapIsland.IslandType == MapIsland.MapIslandType.Finished)
            {
                yield return item;
            }
        }
    }

    /// <summary>
    /// Snaps to the island nearest to where the drag left the map; only a completed island shows the
    /// pirate bar that opens its shop.
    /// </summary>
    private void EndDrag()
    {
        if (!_isDragging)
        {
            return;
        }
        _isDragging = false;
        int nearest = Content == null ? _selectedIslandIndex
            : Mathf.RoundToInt((_contentPosition.x - Content.localPosition.x) / IslandSpacing) + 1;
        SnapToIsland(Mathf.Clamp(nearest, 1, Mathf.Max(1, _islandItems.Count)), 0, Easing.EaseType.Linear);
        foreach (IslandMapScrollableItem item in FinishedIslandItems())
        {
            item.ShowText();
        }
        if (!DontShowPirateBar && _selectedIslandIndex < IslandManager.Instance.PlayerIsland.CurrentLevel)
        {
            ShowPirateBar();
        }
        else
        {
            HidePirateBar(true);
        }
    }

    private IEnumerator CloseCoroutine()
    {
        if (StartedCloseAnimation != null)
        {
            StartedCloseAnimation();
        }

        HidePirateBar(false);
        yield return new WaitForSeconds(FoldingTime);

        // The folded map's pirates go back to their pool (the next-island map is destroyed with its
        // tiles); Show places them again.
        foreach (IslandMapScrollableItem item in _islandItems)
        {
            if (item.HasPirates)
            {
                item.ClearPirates();
            }
        }

        _isClosing = false;
        if (OnClose != null)
        {
            OnClose();
        }
    }

    #endregion
}
