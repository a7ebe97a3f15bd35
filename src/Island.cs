using System;
using System.Collections;
using PirateKings.Input;
using UnityEngine;

/// <summary>
/// An island in the world: the player's own, the one attacked or viewed, or one of the three steal
/// islands. It shows the items of a PlayerIsland from the server, its flag, its owner's avatar and
/// the cash popped over it, sinks, rises and sails away. On the player's own island, a tap in the
/// island shop builds or repairs an item through the server (TryBuildingItem).
/// </summary>
public class Island : MonoBehaviour
{
    #region Types

    public enum IslandType
    {
        MyIsland,
        AttackIsland,
        ViewIsland,
        StealIsland
    }

    #endregion

    #region Constants

    /// <summary>
    /// The number of islands in the world; the last island's level.
    /// </summary>
    public const int MaxIslandLevel = 50;

    /// <summary>
    /// Repairs cost this part of the item's price (as the shop shows).
    /// </summary>
    private const float REPAIR_PRICE_FACTOR = 0.5f;

    #endregion

    #region Fields

    public IslandType Type;
    public IslandItemContainer[] Items = new IslandItemContainer[0];
    public Shield Shield;
    public IslandCashText Cash;
    public FlagAnimation FlagAnimation;
    public GameObject Flag;
    public GameObject ShallowWater;
    public ParticleSystem Waves;
    public ParticleSystem StealEffect;
    public ParticleSystem CashKingEffect;
    public Renderer Ground;

    /// <summary>
    /// How far the island goes under water when sunk.
    /// </summary>
    public float SinkDepth = 15f;

    /// <summary>
    /// How far the island sails away when moved.
    /// </summary>
    public float MoveDistance = 60f;
    public float MoveTime = 1f;

    /// <summary>
    /// The island the server holds, as last shown.
    /// </summary>
    [HideInInspector]
    public PlayerIsland IslandObject;

    private Vector3 _initialPosition;
    private bool _hasInitialPosition;
    private Vector3 _flagPosition;
    private float _loadProgress = 1f;
    private bool _isBuilding;
    /// <summary>
    /// The owner's flag id the island flies.
    /// </summary>
    private byte _flag;
    private Coroutine _moveCoroutine;

    #endregion

    #region Properties

    /// <summary>
    /// The island's level, 0 until items are set.
    /// </summary>
    public int CurrentLevel
    {
        get { return IslandObject == null ? 0 : IslandObject.Level; }
    }

    /// <summary>
    /// The art of the island's level, once loaded.
    /// </summary>
    public ResourceManager.IslandAssetPackage IslandData { get; private set; }

    /// <summary>
    /// True when any item of the island is built.
    /// </summary>
    public bool HasItems
    {
        get
        {
            if (IslandObject == null)
            {
                return false;
            }
            foreach (IslandItem item in IslandObject)
            {
                if (item != null && item.Level > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// The island's local position as placed in the scene.
    /// </summary>
    public Vector3 InitialPosition
    {
        get
        {
            StoreInitialPosition();
            return _initialPosition;
        }
    }

    /// <summary>
    /// The item slot of the given type.
    /// </summary>
    public IslandItemContainer this[IslandItemType type]
    {
        get
        {
            EnsureItems();
            foreach (IslandItemContainer container in Items)
            {
                if (container != null && container.ItemType == type)
                {
                    return container;
                }
            }
            throw new ArgumentOutOfRangeException("type");
        }
    }

    #endregion

    #region Unity Methods

    private void Awake()
    {
        StoreInitialPosition();
        EnsureItems();
        if (Flag != null)
        {
            _flagPosition = Flag.transform.localPosition;
        }
    }

    #endregion

    #region Items

    /// <summary>
    /// Loads the art of the island's level and shows its items; calls onLoaded when done.
    /// </summary>
    public IEnumerator SetItems(PlayerIsland island, Action<Island> onLoaded = null)
    {
        if (island == null)
        {
            yield break;
        }

        EnsureItems();
        _loadProgress = 0f;
        IslandObject = island;

        ResourceManager resources = JellySingletonHolder<ResourceManager, ResourceManager>.Instance;
        if (resources != null)
        {
            ResourceManager.IslandAssetPackage package = null;
            yield return resources.StartCoroutine(resources.GetIslandData(island.Level, ResourceManager.ResourceLoadType.All, p => package = p));
            IslandData = package;
            if (package != null && Ground != null && package.IslandSkin != null)
            {
                Ground.material.mainTexture = package.IslandSkin;
            }
        }
        _loadProgress = 0.5f;

        foreach (IslandItemContainer container in Items)
        {
            IslandItem item = island[container.ItemType];
            int level = item == null ? 0 : item.Level;
            container.SetItem(item, Type, GetItemPosition(container.ItemType, level),
                IslandData != null ? IslandData.IslandItemsSprites : null);
        }

        _loadProgress = 1f;

        if (onLoaded != null)
        {
            onLoaded(this);
        }
    }

    /// <summary>
    /// 0 when a load starts, 1 when the island's items are shown.
    /// </summary>
    public float GetIslandLoadProgress()
    {
        return _loadProgress;
    }

    /// <summary>
    /// Where an item stands on the island. Items stand on their slots, as placed in the scene, at
    /// every level.
    /// </summary>
    public IslandItemPosition GetItemPosition(IslandItemType type, int level)
    {
        IslandItemContainer container = this[type];
        return new IslandItemPosition(container.SlotPosition, container.SlotScale);
    }

    /// <summary>
    /// Hides the items, so the island's art can be unloaded.
    /// </summary>
    public void ClearTextures()
    {
        EnsureItems();
        foreach (IslandItemContainer container in Items)
        {
            container.gameObject.SetActive(false);
        }
        IslandData = null;
    }

    /// <summary>
    /// Collects the stars shown over built items, flying them to the counter when animated.
    /// </summary>
    public void CollectAllStars(bool animate)
    {
        EnsureItems();
        foreach (IslandItemContainer container in Items)
        {
            if (container.CollectStar() && animate)
            {
                GUIManager gui = GUIManager.Instance;
                if (gui != null && gui.FlyingStar != null)
                {
                    gui.FlyingStar.Play(CameraManager.WorldPointToGUIPoint(container.transform.position));
                }
            }
        }
    }

    #endregion

    #region Build And Repair

    /// <summary>
    /// Builds the next level of an item, or repairs a damaged one, through the server. The new
    /// island comes back through CKMClient's island event; here the cash is updated, the build is
    /// played, and a failed purchase opens the out-of-cash popup (ShopManager).
    /// </summary>
    public void TryBuildingItem(IslandItemType type, bool isRepair)
    {
        if (_isBuilding || IslandObject == null)
        {
            return;
        }

        IslandItem current = IslandObject[type];
        int currentLevel = current == null ? 0 : current.Level;

        if (!isRepair && currentLevel >= IslandManager.ITEM_MAX_LEVEL)
        {
            return;
        }

        int itemLevel = isRepair ? currentLevel : currentLevel + 1;
        int price = IslandManager.GetItemPrice(CurrentLevel, type, itemLevel);
        if (isRepair)
        {
            price = (int)(price * REPAIR_PRICE_FACTOR);
        }

        _isBuilding = true;
        LegacyInputManager.Instance.SetInputMode(InputMode.None, true);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShopItemBuy);

        Action<BuildResponse> callback = response => OnBuildResponse(response, type, isRepair, itemLevel, price);
        if (isRepair)
        {
            CKMClient.Instance.RepairIslandItem(type, callback);
        }
        else
        {
            CKMClient.Instance.UpgradeIslandItem(type, callback);
        }
    }

    private void OnBuildResponse(BuildResponse response, IslandItemType type, bool isRepair, int itemLevel, int price)
    {
        _isBuilding = false;

        if (!this)
        {
            return;
        }

        LegacyInputManager.Instance.ClearInputLock();
        LegacyInputManager.Instance.SetInputMode(InputMode.All, false);

        if (!ShopManager.Instance.CheckPurchaseResponse(response, price))
        {
            return;
        }

        GameManager.Instance.Cash = response.PlayerState.Cash;
        GUIManager.Instance.UpdateCash(response.PlayerState.Cash);
        AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShopBuild);

        bool inTutorial = TutorialManager.Instance != null && TutorialManager.Instance.InTutorial;
        AnalyticsManager.LogBuyRepairItem(CurrentLevel, type, itemLevel, ItemContainerBase.GetItemName(type, itemLevel, false),
            isRepair, inTutorial, itemLevel == 1 && !isRepair, response.CashSpent, GetItemsLevels());

        IslandItemContainer container = this[type];
        if (!isRepair)
        {
            AudioManager.Instance.PlayFX(AudioManager.SoundFXType.ShopItemBuiltStar);
            container.CollectStar();
            GUIManager gui = GUIManager.Instance;
            if (gui.FlyingStar != null)
            {
                gui.FlyingStar.Play(CameraManager.WorldPointToGUIPoint(container.transform.position));
            }
        }
    }

    private string GetItemsLevels()
    {
        if (IslandObject == null)
        {
            return string.Empty;
        }
        return string.Format("{0},{1},{2},{3},{4}", IslandObject.Artifact.Level, IslandObject.Nature.Level,
            IslandObject.Ship.Level, IslandObject.Building.Level, IslandObject.Animal.Level);
    }

    #endregion

    #region Attack And Steal

    /// <summary>
    /// Plays an attack's hit on the island: the shield on a block, else the item's explosion and
    /// debris.
    /// </summary>
    public void PlayAttackAnimation(AttackResult result, Vector3 hitPoint, IslandItemType item)
    {
        if (result == AttackResult.Shield)
        {
            // The attack view plays its own shield; the player's island shows the shield blocking.
            if (Type == IslandType.MyIsland && Shield != null)
            {
                Shield.FadeInOutShield(1f);
            }
            return;
        }

        IslandItemContainer container = this[item];
        container.PlayExplosion();

        Debris debrisPrefab = IslandManager.Instance.ItemDebrisPrefab;
        if (debrisPrefab != null)
        {
            Debris debris = (Debris)Instantiate(debrisPrefab, container.transform.position, Quaternion.identity);
            debris.transform.parent = transform;
            debris.SetPosition(transform.localScale.x);
        }
    }

    /// <summary>
    /// Plays the loot of a steal on the island; the Cash King's island gets its own effect.
    /// </summary>
    public void PlayStealAnimation(bool foundCashKing)
    {
        if (StealEffect != null)
        {
            StealEffect.Play(true);
        }
        if (foundCashKing && CashKingEffect != null)
        {
            CashKingEffect.Play(true);
        }
    }

    #endregion

    #region Avatar And Flag

    public void ShowAvatar(SimplePlayer player, bool showCrown = false, bool ribbonEnabled = true)
    {
        PlayerAvatar avatar = GetAvatar();
        if (avatar != null)
        {
            avatar.Show(player, showCrown, ribbonEnabled, true);
        }
    }

    /// <summary>
    /// Shows the owner's avatar at a GUI position.
    /// </summary>
    public void ShowAvatar(SimplePlayer player, bool showCrown, bool ribbonEnabled, Vector3 position)
    {
        PlayerAvatar avatar = GetAvatar();
        if (avatar != null)
        {
            avatar.Show(player, showCrown, ribbonEnabled, true, position);
        }
    }

    public void HideAvatar()
    {
        PlayerAvatar avatar = GetAvatar();
        if (avatar != null)
        {
            avatar.Hide();
        }
        if (Cash != null)
        {
            Cash.Hide();
        }
    }

    /// <summary>
    /// Sets the flag the island flies (the owner's flag id).
    /// </summary>
    public void SetFlag(byte flag)
    {
        _flag = flag;
    }

    public void InitializeFlag(bool isVisible)
    {
        if (Flag != null)
        {
            Flag.SetActive(isVisible);
        }
    }

    /// <summary>
    /// Raises the flag, with the dust of its landing.
    /// </summary>
    public void ShowFlag()
    {
        if (Flag != null)
        {
            Flag.SetActive(true);
        }
        if (FlagAnimation != null && FlagAnimation.Dust != null)
        {
            FlagAnimation.Dust.Play(true);
        }
    }

    public void ResetFlagPosition()
    {
        if (Flag != null)
        {
            Flag.transform.localPosition = _flagPosition;
        }
    }

    public void HideWaves()
    {
        if (Waves != null)
        {
            Waves.Stop();
        }
    }

    #endregion

    #region Moves

    /// <summary>
    /// Puts the island under water, at once or moving down.
    /// </summary>
    public void SinkIsland(bool instant)
    {
        MoveTo(InitialPosition + Vector3.down * SinkDepth, instant);
    }

    /// <summary>
    /// Brings the island back to its place, at once or moving.
    /// </summary>
    public void ReturnIsland(bool instant)
    {
        MoveTo(InitialPosition, instant);
        if (Waves != null)
        {
            Waves.Play();
        }
    }

    /// <summary>
    /// Sails the island away (to the next island, or out of the steal view).
    /// </summary>
    public void MoveIsland(bool instant = false)
    {
        MoveTo(InitialPosition + Vector3.left * MoveDistance, instant);
    }

    private void MoveTo(Vector3 target, bool instant)
    {
        if (_moveCoroutine != null)
        {
            StopCoroutine(_moveCoroutine);
            _moveCoroutine = null;
        }

        if (instant || !gameObject.activeInHierarchy || MoveTime <= 0)
        {
            transform.localPosition = target;
            return;
        }

        _moveCoroutine = StartCoroutine(MoveCoroutine(target));
    }

    private IEnumerator MoveCoroutine(Vector3 target)
    {
        Vector3 start = transform.localPosition;
        float elapsed = 0;
        while (elapsed < MoveTime)
        {
            elapsed += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(start, target, Mathf.SmoothStep(0, 1, elapsed / MoveTime));
            yield return null;
        }
        transform.localPosition = target;
        _moveCoroutine = null;
    }

    #endregion

    #region Private Methods

    private void StoreInitialPosition()
    {
        if (!_hasInitialPosition)
        {
            _initialPosition = transform.localPosition;
            _hasInitialPosition = true;
        }
    }

    /// <summary>
    /// Finds the item slots among the children, and adds a slot for any item the scene lacks.
    /// </summary>
    private void EnsureItems()
    {
        if (Items == null || Items.Length == 0)
        {
            Items = GetComponentsInChildren<IslandItemContainer>(true);
        }

        foreach (IslandItemType type in Enum.GetValues(typeof(IslandItemType)))
        {
            if (Array.Exists(Items, c => c != null && c.ItemType == type))
            {
                continue;
            }

            var slot = new GameObject(type.ToString());
            slot.transform.parent = transform;
            slot.transform.localPosition = Vector3.zero;
            IslandItemContainer container = slot.AddComponent<IslandItemContainer>();
            container.ItemType = type;
            container.Sprite = slot.AddComponent<tk2dSprite>();
            slot.SetActive(false);

            var items = new IslandItemContainer[Items.Length + 1];
            Items.CopyTo(items, 0);
            items[Items.Length] = container;
            Items = items;
        }
    }

    /// <summary>
    /// The avatar over this island: the attack avatar, or the steal avatar of this island's index.
    /// </summary>
    private PlayerAvatar GetAvatar()
    {
        IslandAvatars avatars = IslandAvatars.Instance;
        if (avatars == null)
        {
            return null;
        }

        if (Type == IslandType.StealIsland || Array.IndexOf(IslandManager.Instance.StealIslands, this) >= 0)
        {
            int index = Array.IndexOf(IslandManager.Instance.StealIslands, this);
            if (avatars.StealAvatars != null && index >= 0 && index < avatars.StealAvatars.Length)
            {
                return avatars.StealAvatars[index];
            }
            return null;
        }

        return avatars.AttackAvatar;
    }

    #endregion
}
