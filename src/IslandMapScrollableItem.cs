/*
 * Extends the map tile with pirate figures and a daily gold-rate label. Pirates are borrowed from
 * MapPiratePool through SetPirates or AddPirate, parented to the PiratePositions slots, and handed
 * back with ClearPirates. Their animation follows CurrentPirateState, which switches to sleeping
 * when the collector holds its maximum gold. OnTouch and Update track a press and pass it to the
 * island map once the pointer moves more than one pixel.
 */
using System.Collections.Generic;
using UnityEngine;

public class IslandMapScrollableItem : IslandMapItem, ITouchable
{
    public exSpriteFont CashRateText;
    public MapLine Line;

    protected bool _isTouching;
    protected Vector3 _startTouch;
    private GUIFader _nameFader;
    private GUIFader _cashRateFader;
    private List<MapPirate> _pirates;

    public List<Transform> PiratePositions = new List<Transform>();

    public bool HasPirates { get; private set; }

    public MapPirate.PirateState CurrentPirateState
    {
        get
        {
            // Recomputed on each read: Sleeping when the collector is full, otherwise Working.
            return (JellySingletonHolder<IslandCashCollector, IslandCashCollector>.Instance.HasMaxGold) ? MapPirate.PirateState.Sleeping : MapPirate.PirateState.Working;
        }
    }

    private void Start()
    {
        // Returns before the rate label and faders are set up when GameManager is not yet
        // initialised.
        if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
        {
            return;
        }

        // The rate label shows only for islands below the player's current level, and only while
        // the collector is enabled and unlocked.
        CashRateText.gameObject.SetActive(IslandCashCollector.Instance.IsEnabled
            && !IslandCashCollector.Instance.IsLocked
            && MapIsland.Level < IslandManager.Instance.PlayerIsland.CurrentLevel);

        _cashRateFader = CashRateText.GetComponent<GUIFader>();
        _nameFader = Name.GetComponent<GUIFader>();
    }

    /// <summary>
    /// Accepts 1 to 5, matching the five PirateTypes values, which are assigned by index. Pirates
    /// already held go back to the pool first.
    /// </summary>
    public void SetPirates(int amount)
    {
        if (amount < 1 || amount > 5)
        {
            return;
        }

        if (HasPirates)
        {
            ClearPirates();
        }
        HasPirates = true;

        if (_pirates == null)
        {
            _pirates = new List<MapPirate>();
        }
        else
        {
            _pirates.Clear();
        }
        // GetPirates returns null when the pool is not initialised or too short; the item then
        // has no pirates.
        var pooledPirates = MapPiratePool.Instance.GetPirates(amount);
        // HasPirates was set before the request, so it is reset when the pool cannot supply the
        // pirates.
        if (pooledPirates == null)
        {
            HasPirates = false;
            return;
        }
        _pirates.AddRange(pooledPirates);
        // Index i picks both the type (0 gives A) and the slot PiratePositions[i], so
        // PiratePositions needs at least amount entries.
        for (int i = 0; i < _pirates.Count; ++i)
        {
            MapPirate pirate = _pirates[i];
            pirate.PirateType = (MapPirate.PirateTypes)i;
            pirate.CurrentState = CurrentPirateState;
            PlacePirate(i);
        }
    }

    /// <summary>
    /// Adds the pirate without positioning it; PlacePirate must be called with its index.
    /// </summary>
    public void AddPirate(MapPirate pirate)
    {
        HasPirates = true;

        if (_pirates == null)
        {
            _pirates = new List<MapPirate>();
        }

        _pirates.Add(pirate);
    }

    public void PlacePirate(int pirateIndex)
    {
        // Indexes past the list are ignored; with 2 pirates, only 0 and 1 are placed.
        if (_pirates == null || _pirates.Count < (pirateIndex + 1))
        {
            return;
        }

        MapPirate pirate = _pirates[pirateIndex];
        Transform pirateTransform = pirate.transform;
        // The local transform is reset so the pirate sits exactly on the slot at unit scale.
        pirateTransform.parent = PiratePositions[pirateIndex];
        pirateTransform.localPosition = Vector3.zero;
        pirateTransform.localRotation = Quaternion.identity;
        pirateTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// Hands the pirates back to the pool but leaves them in _pirates; SetPirates clears the list
    /// before refilling it.
    /// </summary>
    public void ClearPirates()
    {
        if (_pirates == null || _pirates.Count == 0)
        {
            return;
        }

        MapPiratePool.Instance.ReturnPirates(_pirates);
        HasPirates = false;
    }

    public void UpdatePirateStates()
    {
        SetPirateStates(CurrentPirateState);
    }
    
    public void UpdateCashRateText()
    {
        if (CashRateText == null)
        {
            return;
        }

        if (IslandCashCollector.Instance.IsLocked)
        {
            CashRateText.gameObject.SetActive(false);
            return;
        }

        if (!CashRateText.gameObject.activeSelf)
        {
            CashRateText.gameObject.SetActive(true);
        }

        // The rate comes from the island level and that island's pirate count, formatted with
        // group separators.
        var amount = IslandCashCollector.Instance.GetIslandDailyGoldRate(MapIsland.Level, IslandCashCollector.Instance.GetPirateAmount(MapIsland.Level)).ToString("N0");
        // amount is already a string, so the inner format only prepends "$": 12,500 becomes
        // "$12,500/day".
        CashRateText.text = string.Format("{0}/day", string.Format("${0:n0}", amount));
    }

    public void ShowText()
    {
        StartCoroutine(_cashRateFader.FadeIn());
        StartCoroutine(_nameFader.FadeIn());
    }

    public void HideText()
    {
        _cashRateFader.FadeOut(null, true);
        _nameFader.FadeOut(null, true);
    }

    private void SetPirateStates(MapPirate.PirateState pirateState)
    {
        if (_pirates == null || _pirates.Count == 0)
        {
            return;
        }

        foreach (var pirate in _pirates)
        {
            pirate.CurrentState = pirateState;
        }
    }

    /// <summary>
    /// While a press is tracked, releasing the mouse button ends tracking. Moving more than 1 pixel
    /// from the start point passes the touch to the island map once and also ends tracking.
    /// </summary>
    private void Update()
    {
        if (!_isTouching)
        {
            return;
        }

        if (Input.GetMouseButtonUp(0))
        {
            _isTouching = false;
            return;
        }

        if ((Input.mousePosition - _startTouch).magnitude > 1.0f)
        {
            GUIManager.Instance.IslandMapPopup.IslandMap.OnTouch();
            _isTouching = false;
        }
    }

    /// <summary>
    /// Only records the start point; the release is detected by polling in Update, so OnRelease has
    /// nothing to do.
    /// </summary>
    public void OnTouch()
    {
        _isTouching = true;
        _startTouch = Input.mousePosition;
    }

    public void OnRelease()
    {
    }


}
