/*
 * Runs the pirate shop panel for one island. Show fades it in and lays out each item as purchased,
 * next to buy or not yet available, and pressing the next item asks IslandCashCollector to upgrade
 * that island. Success refreshes notifications, raises OnPurchasedItem and hides the shop, while
 * failure only re-enables pressing. While shown, server responses and in-app purchases recompute
 * prices and affordability. Initialize wires everything lazily and is called from Start and from
 * each public entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Web_Service;
using UnityEngine;

[RequireComponent(typeof(GUIFader))]
public class PirateShop : MonoBehaviour
{
    public event Action OnShow;
    public event Action OnHide;
    public event Action OnPurchasedItem;

    public Transform Glow;
    public Transform PurchaseText;
    public exSpriteFont PriceText;
    public exSpriteFont BuyText;
    public Vector3 LastButtonPressedPosition { get; private set; }
    public List<PirateShopCloseButton> CloseButtons;

    public List<PirateShopItem> Buttons = new List<PirateShopItem>();
    public Color DisabledTextColor;

    public float HideFadeTime
    {
        get { return _fader.HideFadeTime; }
    }

    public float ShowFadeTime
    {
        get { return _fader.ShowFadeTime; }
    }

    private Color _defaultColor;
    private GUIFader _fader;
    private bool _isInit;
    /// <summary>
    /// Blocks further purchase requests from the time one is sent until it fails or the shop
    /// finishes fading out.
    /// </summary>
    private bool _didPressButton;
    private int _currentIslandLevel;

    public bool ShowTutorialPrices { get; set; }

    public bool IsVisible
    {
        get
        {
            // Lazy init so _fader exists even when this is read before Start.
            Initialize();
            return _fader.IsVisible;
        }
    }

    public bool IsFading
    {
        get
        {
            Initialize();
            return _fader.IsFading;
        }
    }

    private void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Recomputes prices after an in-app purchase, but only while the panel is active.
    /// </summary>
    private void OnSuccessfulIAPCallback(InAppPurchaseResponse r)
    {
        //  If our view is active, recalc prices
        if (gameObject.activeSelf)
            UpdateItems(_currentIslandLevel);
    }

    public IEnumerator Show(int islandLevel)
    {
        Initialize();
        // Stored for purchase presses and later refreshes, which all act on this island.
        _currentIslandLevel = islandLevel;

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        foreach (PirateShopCloseButton button in CloseButtons)
        {
            button.gameObject.SetActive(true);
            // Removing before adding keeps exactly one Hide handler on each button across reopens.
            button.PressClose -= Hide;
            button.PressClose += Hide;
        }

        UpdateItems(_currentIslandLevel);
        // Subscribed only while shown, since Hide removes it; the IsVisible check in
        // OnServerResponse covers responses during the fade.
        CKMClient.Instance.OnServerResponse -= OnServerResponse;
        CKMClient.Instance.OnServerResponse += OnServerResponse;
        // The coroutine completes when the fade-in does, and OnShow fires from its callback.
        yield return StartCoroutine(_fader.FadeIn(OnFadeIn));
    }

    private void OnServerResponse(BaseServerResponse response)
    {
        if (!IsVisible)
            return;

        UpdateItems(_currentIslandLevel);
    }

    private void OnFadeIn()
    {
        if (OnShow != null)
            OnShow();
    }

    public void Hide()
    {
        Initialize();

        foreach (PirateShopCloseButton button in CloseButtons)
            button.gameObject.SetActive(false);

        CKMClient.Instance.OnServerResponse -= OnServerResponse;
        _fader.FadeOut(OnFadeOut);
    }

    private void OnFadeOut()
    {
        if (OnHide != null)
            OnHide();

        // Pressing is re-enabled only after the fade-out ends, so a successful purchase cannot
        // send another request while hiding.
        _didPressButton = false;
    }

    public void Initialize()
    {
        if (_isInit)
            return;

        // Handlers are attached once here because _isInit stops repeat calls.
        _isInit = true;
        _defaultColor = PriceText.topColor;
        _fader = GetComponent<GUIFader>();

        foreach (PirateShopItem item in Buttons)
            item.PressedPirateButton += OnPressedPirateButton;

        IslandCashCollector.Instance.PurchasedPirateSuccess += OnUpgradeIsland;
        IslandCashCollector.Instance.PurchasedPirateFail += OnPiratePurchaseFail;
        GUIManager.Instance.OnSuccessfulIAP += OnSuccessfulIAPCallback;
    }

    private void OnPiratePurchaseFail()
    {
        _didPressButton = false;
    }

    private void OnPressedPirateButton()
    {
        if(!_didPressButton)
        {
            _didPressButton = true;
            // The island whose shop is open is the one upgraded.
            IslandCashCollector.Instance.TryUpgradeIsland(_currentIslandLevel);
        }
    }

    private void OnUpgradeIsland()
    {
        IslandCashCollector.Instance.UpdateNotifications(IslandManager.Instance.PlayerIsland.CurrentLevel);
        if (OnPurchasedItem != null)
            OnPurchasedItem();

        Hide();
    }

    public void UpdateItems(int islandLevel)
    {
        // Pirates owned on this island; button index i stands for pirate i + 1.
        int pirateAmount = IslandCashCollector.Instance.GetPirateAmount(islandLevel);

        // disable visuals by default, only enable if needed
        PriceText.gameObject.SetActive(false);
        PurchaseText.gameObject.SetActive(false);
        Glow.gameObject.SetActive(false);

        // With pirateAmount 2, buttons 0 and 1 become Purchased, button 2 becomes Available with
        // price and glow, and the rest are Unavailable; when pirateAmount is at least
        // Buttons.Count, no button is Available and the price and glow stay hidden.
        for (int i = 0; i < Buttons.Count; i++)
        {
            PirateShopItem button = Buttons[i];
            // Shows that island's daily gold at upgrade level i + 1; 12000, for example, appears
            // as $12,000.
            button.RateText.text = string.Format("${0:n0}", IslandCashCollector.Instance.GetIslandDailyGoldRate(islandLevel, i + 1).ToString("N0"));
            
            // 0 pirate counter positions first pirate as pirate 1
            if (i == pirateAmount )
            {				
                // return back visuals
                PriceText.gameObject.SetActive(true);
                PurchaseText.gameObject.SetActive(true);
                Glow.gameObject.SetActive(true);

				
                PurchaseText.localPosition =  Glow.localPosition = button.transform.localPosition;
                // The glow is nudged 1 unit left and the purchase text placed 60 units below the
                // button.
                Glow.SetPositionX(Glow.localPosition.x - 1);
                PurchaseText.SetPositionY(PurchaseText.localPosition.y - 60);

                if (ShowTutorialPrices)
                {
                    // Tutorial mode shows FREE without the Buy label and skips the price lookup.
                    PriceText.text = "FREE";
                    BuyText.gameObject.SetActive(false);
                }
                else
                {
                    int nextPirateCost = IslandCashCollector.Instance.GetNextPiratePrice(islandLevel, pirateAmount + 1);
                    PriceText.text = nextPirateCost.ToString("N0");

                    // Affordable when cash is at least the price; otherwise the price is drawn in
                    // DisabledTextColor without an outline.
                    if (CKMClient.Instance.LatestPlayerImage.Cash >= nextPirateCost )
                    {
                        BuyText.gameObject.SetActive(true);
                        PriceText.topColor = PriceText.botColor = _defaultColor;
                        PriceText.useOutline = true;
                    }
                    else
                    {
                        BuyText.gameObject.SetActive(false);
                        PriceText.topColor = PriceText.botColor = DisabledTextColor;
                        PriceText.useOutline = false;
                        
                    }
                }

                button.ButtonState = PirateShopItem.ButtonStates.Available;
            }
            // Completed pirates level
            else if (i < pirateAmount)
            {
                button.ButtonState = PirateShopItem.ButtonStates.Purchased;
            }
            // Future pirates level
            else if (i > pirateAmount)
            {
                button.ButtonState = PirateShopItem.ButtonStates.Unavailable;
            }
        }
    }
}
