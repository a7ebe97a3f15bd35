/*
 * Drives the premium store screen that sells cash and spin packages inside the shared top menu.
 * Start builds one hidden list container per product type. UpdatePremiumStore fills both
 * containers from the login response once the IAP manager reports ready, and also records item
 * counts and sort order, which PremiumStoreItem reads when it picks icons. ShowStore runs the
 * transition, shows the chosen list through TopMenu and sets the title, button states, balance and
 * sale timer, while Hide undoes all of this and logs the close. The open product type in
 * _productType decides which balance update applies and whether the sale timer shows.
 */
using System.Collections;
using MideRel.Logs;
using UnityEngine;

public class PremiumStore : JellySingleton<PremiumStore, PremiumStore>, ITopMenuContent
{
    /// <summary>
    /// Sale category from the login response. UpdateTimerVisibility shows the timer when this
    /// matches the open store, and for CashSpins it shows the timer in either store.
    /// </summary>
    public enum SaleType
    {
        None,
        Cash,
        Spins,
        CashSpins,
    }

    /// <summary>
    /// Direction of a package list, inferred by comparing the amounts of its first and last items.
    /// </summary>
    public enum SortOrder
    {
        Unknown,
        Asc,
        Desc
    }

    /// <summary>
    /// Records which button opened the store, plus optional promo data, for the close event that
    /// Hide logs.
    /// </summary>
    public class PremiumStoreAnalytics
    {
        public enum OpenStoreButton
        {
            CashBar,
            SpinBar,
            MenuCash,
            MenuSpins,
            MenuButton,
            ProfileButton,
            PromoPopup,
            PromoIcon,
            WebPlayer
        }

        public OpenStoreButton OpeningTrigger;

        public string ExtraData;

        public PremiumStoreAnalytics(OpenStoreButton openingTrigger, string extraData)
        {
            OpeningTrigger = openingTrigger;
            ExtraData = extraData;
        }
    }

    public GameObject TopBar;

    public TopButton CashButton;

    public TopButton SpinsButton;

    public tk2dSprite TitleSprite;

    public GameObject PaperScrollSprite;

    public exSpriteFont BalanceValue;

    public Color CashBalanceBotColor;

    public Color CashBalanceTopColor;

    public Color CashBalanceOutlineColor;

    public Color SpinBalanceBotColor;

    public Color SpinBalanceTopColor;

    public Color SpinBalanceOutlineColor;

    public GameObject Balance;

    public PremiumStoreItem PremiumStoreItemPrefab;

    public string CashTitleSprite = "premiumshop_CashStore";

    public string SpinsTitleSprite = "premiumshop_SpinStore";

    public Vector3 ContentOffset = new Vector3(0f, 0f, 0f);

    /// <summary>
    /// Local X positions for Balance; PlaceBalanceValue picks one of these from the size of the
    /// shown balance.
    /// </summary>
    public float LargeValuePosition = -169.0039f;

    public float MediumValuePosition = -138.9854f;

    public float SmallValuePosition = -108.9658f;

    public ShopTimer SaleTimer;

    /// <summary>
    /// Y positions for the title and balance while the sale timer is visible; the original values
    /// captured in Start are restored when it hides.
    /// </summary>
    public float TitleTimerLocation = 215f;

    public float BalanceTimerLocation = 148f;

    public Transform CashIcon;

    public Transform SpinsIcon;

    public Transform LoadingIconPosition;

    /// <summary>
    /// Set once the lists are populated; it blocks repopulation and gates the close analytics in
    /// Hide.
    /// </summary>
    private bool _isInitialized;

    private GameObject _cashHolder;

    private GameObject _spinsHolder;

    private ListItemContainer _cashItemContainer;

    private ListItemContainer _spinsItemContainer;

    private float _originalTitleY;

    private float _originalBalanceY;

    private Transform _currentIcon;

    /// <summary>
    /// Which store is open. It is set before the balance updates, so the update for the other
    /// currency returns early.
    /// </summary>
    private InAppType _productType;

    /// <summary>
    /// Blocks repeated ShowStore calls until Hide clears it.
    /// </summary>
    private bool _isShowing;

    public PremiumStoreAnalytics AnalyticData { get; private set; }

    /// <summary>
    /// Read by PremiumStoreItem.Populate to mirror icon numbering for descending lists.
    /// </summary>
    public SortOrder SpinSortOrder { get; private set; }

    public SortOrder CashSortOrder { get; private set; }

    public int TotalCashItems { get; private set; }

    public int TotalSpinItems { get; private set; }

    private void Start()
    {
        SpinSortOrder = SortOrder.Unknown;
        // Everything below creates the holders that later methods use, so those methods work only
        // if GameManager was initialized when Start ran.
        if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
        {
            return;
        }

        _cashHolder = new GameObject("Cash");
        _spinsHolder = new GameObject("Spins");
        _cashHolder.transform.parent = base.transform;
        _spinsHolder.transform.parent = base.transform;
        _cashItemContainer = _cashHolder.AddComponent<ListItemContainer>();
        _spinsItemContainer = _spinsHolder.AddComponent<ListItemContainer>();
        // Scrolling is turned off on both containers, which are handed to TopMenu as content.
        _cashItemContainer.ScrollEnabled = false;
        _spinsItemContainer.ScrollEnabled = false;
        if (LoginResponseContainer.LoginResponse.IsPremiumStoreTimerVisible)
        {
            SaleTimer.Initialize(LoginResponseContainer.LoginResponse.RemainingSaleSeconds);
        }

        _spinsHolder.transform.localPosition = Vector3.zero + ContentOffset;
        _cashHolder.transform.localPosition = Vector3.zero + ContentOffset;
        _currentIcon = SpinsIcon;
        // Base Y values are captured before any timer offset, so they can undo the move when the
        // timer hides.
        _originalTitleY = TitleSprite.transform.localPosition.y;
        _originalBalanceY = Balance.transform.localPosition.y;
        // Starts hidden; _isInitialized is still false here, so no close event is logged.
        Hide();
    }

    /// <summary>
    /// Only the first and last Amount are compared; fewer than two items, or equal end amounts,
    /// give Unknown. Example: amounts 500, 1200, 3000 give Asc, and 3000, 1200, 500 give Desc. The
    /// spin list is judged the same way.
    /// </summary>
    private SortOrder EstimateCashItemSortOrder(PremiumItem[] items)
    {
        if (items.Length <= 1)
        {
            return SortOrder.Unknown;
        }

        PremiumItem firstItem = items[0];
        PremiumItem lastItem = items[items.Length - 1];
        float firstAmount = firstItem.Amount;
        float lastAmount = lastItem.Amount;
        if (firstAmount > lastAmount)
        {
            return SortOrder.Desc;
        }

        if (firstAmount < lastAmount)
        {
            return SortOrder.Asc;
        }

        return SortOrder.Unknown;
    }

    /// <summary>
    /// Counts are stored with the sort orders because PremiumStoreItem mirrors icon indices from
    /// them.
    /// </summary>
    private void DetectStoreSortOrder(PremiumItem[] cashItems, PremiumItem[] spinItems)
    {
        SortOrder cashSortOrder = EstimateCashItemSortOrder(cashItems);
        SortOrder spinSortOrder = EstimateCashItemSortOrder(spinItems);
        TotalCashItems = cashItems.Length;
        TotalSpinItems = spinItems.Length;
        CashSortOrder = cashSortOrder;
        SpinSortOrder = spinSortOrder;
    }

    public void UpdatePremiumStore(PremiumItem[] cashItems, PremiumItem[] spinItems)
    {
        // Sort data is set before populating because each item's Populate reads it.
        DetectStoreSortOrder(cashItems, spinItems);
        _cashItemContainer.PopulateListItems(PremiumStoreItemPrefab, cashItems);
        _spinsItemContainer.PopulateListItems(PremiumStoreItemPrefab, spinItems);
    }

    private void CheckInitialization()
    {
        // This only logs. The check below still skips population while the manager is missing or
        // not ready, so a later call can retry.
        if (JellySingletonHolder<ShopManager, ShopManager>.Instance.IAPManager == null)
        {
            JalsaVio.Log("[PremiumStore] IAP MANAGER IS NULL!", JalsaVio.LogLevelType.Error);
        }

        if (!_isInitialized && JellySingletonHolder<ShopManager, ShopManager>.Instance.IAPManager != null &&
            JellySingletonHolder<ShopManager, ShopManager>.Instance.IAPManager.IsInit)
        {
            // Items come from the login response packages; _isInitialized is set afterwards, so
            // population succeeds at most once.
            UpdatePremiumStore(LoginResponseContainer.LoginResponse.CashStorePremiumPackage.Items.ToArray(),
                LoginResponseContainer.LoginResponse.SpinStorePremiumPackage.Items.ToArray());
            _isInitialized = true;
        }
    }

    /// <summary>
    /// Only logs an error and ends at once; ShowStore is the method that opens the store.
    /// </summary>
    public IEnumerator Show()
    {
        Debug.LogError("Old Function called PremiumStore.Show");
        yield break;
    }

    public IEnumerator OpenCashStore()
    {
        Debug.LogError("Old Function called PremiumStore.OpenCashStore");
        yield break;
    }

    public IEnumerator ShowStore(InAppType type, AnalyticsManager.ExtraData storeButtonId,
        PremiumStoreAnalytics.OpenStoreButton buttonUsedToOpenStore, string promoPopupExtraData = null)
    {
        // Calls made while the store is already showing return immediately.
        if (!_isShowing)
        {
            _isShowing = true;

            JellySingletonHolder<TopMenu, TopMenu>.Instance.gameObject.SetActive(true);

            gameObject.SetActive(true);
            AnalyticsManager.LogStoreOpen(storeButtonId);
            // Waits for the transition to finish before CheckInitialization, so population happens
            // after the transition.
            yield return StartCoroutine(JellySingletonHolder<TransitionManager, TransitionManager>.Instance
                .TransitionTo(TransitionManager.TransitionState.Wheel));
            CheckInitialization();
            // Set before the timer and balance updates, which both branch on it.
            _productType = type;

            Balance.gameObject.SetActive(true);

            UpdateTimerVisibility();

            TopBar.SetActive(true);
            TitleSprite.gameObject.SetActive(true);
            PaperScrollSprite.SetActive(false);

            // Applies the spin colors and icon first. For the cash store, UpdateSpinsBalance
            // returns early because of _productType, and ChangeTitle then switches the balance to
            // cash.
            ChangeBalanceType(true);
            AnalyticData = new PremiumStoreAnalytics(buttonUsedToOpenStore, promoPopupExtraData);
            if (type == InAppType.Spins)
            {
                _spinsHolder.SetActive(true);
                _cashHolder.SetActive(false);
                // Reset sets the spins title and tab button states directly, without the
                // ChangeTitle wait.
                Reset();
                yield return StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.Show(this, _spinsItemContainer.gameObject, false, null, false));
            }
            else if (type == InAppType.Cash)
            {
                _spinsHolder.SetActive(false);
                _cashHolder.SetActive(true);
                // Not awaited: the title and the switch to the cash balance happen while
                // TopMenu.Show runs, after SwitchContentTime if content is already open.
                StartCoroutine(ChangeTitle(CashTitleSprite, false));
                CashButton.IsPushed = true;
                SpinsButton.IsPushed = false;
                yield return StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.Show(this, _cashItemContainer.gameObject, false, null, false));
            }
        }
    }

    /// <summary>
    /// Undoes ShowStore. It logs the close only after a successful population, restores the layout
    /// without the timer, hides everything, and clears the analytics and the showing flag so
    /// ShowStore can run again.
    /// </summary>
    public void Hide()
    {
        if (_isInitialized)
        {
            AnalyticsManager.LogStoreClose(AnalyticData);
        }

        UpdateTimerVisibility(true);
        Balance.gameObject.SetActive(false);
        TitleSprite.gameObject.SetActive(false);
        _cashHolder.SetActive(false);
        _spinsHolder.SetActive(false);
        base.gameObject.SetActive(false);

        TopBar.SetActive(false);
        PaperScrollSprite.SetActive(true);
        AnalyticData = null;
        _isShowing = false;
    }

    /// <summary>
    /// Puts the title and tab buttons in the spin-store state without touching the balance.
    /// </summary>
    public void Reset()
    {
        TitleSprite.SetSprite(SpinsTitleSprite);
        CashButton.IsPushed = false;
        SpinsButton.IsPushed = true;
    }

    /// <summary>
    /// If TopMenu content is already open, this waits its switch time so the title and balance
    /// change when the new content appears.
    /// </summary>
    private IEnumerator ChangeTitle(string newTitle, bool showSpinBalanceFirst)
    {
        if (JellySingletonHolder<TopMenu, TopMenu>.Instance.IsContentOpen)
        {
            yield return new WaitForSeconds(JellySingletonHolder<TopMenu, TopMenu>.Instance.SwitchContentTime);
        }

        ChangeBalanceType(showSpinBalanceFirst);
        this.BalanceValue.Commit();
        this.TitleSprite.SetSprite(newTitle);
    }

    /// <summary>
    /// Skips when the balance is hidden or the spin store is open. Otherwise it shows the player's
    /// cash with thousands separators and then places the value and the cash icon again.
    /// </summary>
    public void UpdateCashBalance()
    {
        if (!BalanceValue.gameObject.activeSelf || _productType == InAppType.Spins)
        {
            return;
        }

        BalanceValue.text = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Cash.ToString("N0");
        BalanceValue.Commit();
        PlaceBalanceValue(JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Cash);
        PlaceBalanceIcon(CashIcon);
    }

    public void UpdateSpinsBalance()
    {
        if (!BalanceValue.gameObject.activeSelf || _productType == InAppType.Cash)
        {
            return;
        }

        BalanceValue.text = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Spins.ToString("N0");
        BalanceValue.Commit();
        PlaceBalanceValue(JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Spins);
        PlaceBalanceIcon(SpinsIcon);
    }

    /// <summary>
    /// Sets the text, the gradient and outline colors and the active icon for the chosen currency,
    /// then places the active icon after the switch.
    /// </summary>
    private void ChangeBalanceType(bool showSpinBalance)
    {
        if (showSpinBalance)
        {
            UpdateSpinsBalance();

            BalanceValue.botColor = SpinBalanceBotColor;
            BalanceValue.topColor = SpinBalanceTopColor;
            BalanceValue.outlineColor = SpinBalanceOutlineColor;
            BalanceValue.Commit();

            CashIcon.gameObject.SetActive(false);
            SpinsIcon.gameObject.SetActive(true);
            _currentIcon = SpinsIcon;
        }
        else
        {
            UpdateCashBalance();

            BalanceValue.botColor = CashBalanceBotColor;
            BalanceValue.topColor = CashBalanceTopColor;
            BalanceValue.outlineColor = CashBalanceOutlineColor;
            BalanceValue.Commit();

            CashIcon.gameObject.SetActive(true);
            SpinsIcon.gameObject.SetActive(false);
            _currentIcon = CashIcon;
        }

        PlaceBalanceIcon(_currentIcon);
    }

    /// <summary>
    /// Puts the icon just right of the balance text: the world X of the text plus its bounding
    /// width plus half of the sprite's half-width. The icon keeps its own Y and Z.
    /// </summary>
    private void PlaceBalanceIcon(Transform icon)
    {
        Vector3 iconPosition =
            BalanceValue.transform.position +
            (Vector3.right *
             (BalanceValue.boundingRect.width +
              icon.GetComponent<tk2dSprite>().GetBounds().extents.x / 2f));
        iconPosition.y = icon.position.y;
        iconPosition.z = icon.position.z;
        icon.position = iconPosition;
    }

    /// <summary>
    /// Switches the open store to spins: the title and balance change after the TopMenu switch
    /// delay, then the timer state updates and the content swaps.
    /// </summary>
    private void ShowSpinStore()
    {
        _productType = InAppType.Spins;
        StartCoroutine(ChangeTitle(SpinsTitleSprite, true));
        UpdateTimerVisibility();
        StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.SwitchContent(_spinsItemContainer.gameObject));
    }

    /// <summary>
    /// forceClose hides the timer whatever the sale type, as Hide needs.
    /// </summary>
    private void UpdateTimerVisibility(bool forceClose = false)
    {
        if (forceClose)
        {
            SaleTimer.Hide();
            TitleSprite.transform.SetPositionY(_originalTitleY);
            Balance.transform.SetPositionY(_originalBalanceY);
            return;
        }

        SaleType premiumStoreSaleType = LoginResponseContainer.LoginResponse.PremiumStoreSaleType;
        // Example: sale type Cash shows the timer only in the cash store, while CashSpins shows it
        // in both stores.
        bool isCashSale = _productType == InAppType.Cash && premiumStoreSaleType == SaleType.Cash;
        bool isSpinSale = _productType == InAppType.Spins && premiumStoreSaleType == SaleType.Spins;
        if (isSpinSale || isCashSale || premiumStoreSaleType == SaleType.CashSpins)
        {
            SaleTimer.Show();
            TitleSprite.transform.SetPositionY(TitleTimerLocation);
            Balance.transform.SetPositionY(BalanceTimerLocation);
            return;
        }

        SaleTimer.Hide();
        TitleSprite.transform.SetPositionY(_originalTitleY);
        Balance.transform.SetPositionY(_originalBalanceY);
    }

    private void ShowCashStore()
    {
        _productType = InAppType.Cash;
        StartCoroutine(ChangeTitle(CashTitleSprite, false));
        UpdateTimerVisibility();
        StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.SwitchContent(_cashItemContainer.gameObject));
    }

    /// <summary>
    /// Below 100 uses SmallValuePosition, above 9999 uses LargeValuePosition, and anything else
    /// uses Medium. Example: 99 is small, 100 is medium and 10000 is large.
    /// </summary>
    private void PlaceBalanceValue(int balanceAmount)
    {
        float valuePosition;

        if (balanceAmount < 100)
        {
            valuePosition = SmallValuePosition;
        }
        else if (balanceAmount > 9999)
        {
            valuePosition = LargeValuePosition;
        }
        else
        {
            valuePosition = MediumValuePosition;
        }

        Balance.transform.SetPositionX(valuePosition);
    }

    public override void Init()
    {
    }
}
