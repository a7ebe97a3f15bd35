/*
 * Shows a server-defined promotion made of a downloaded content image and an optional action
 * button image. Show checks the promotion data and destroys the popup at once if it cannot be
 * shown. Otherwise it downloads the textures through the file cache with a dark background and
 * loading icon up, and a tap on the background cancels the loading. It then places and builds the
 * sprites, waits for the shop if needed and hands off to the base Popup show. Clicked runs the
 * action tied to the promotion type. Most paths end in InnerClose, which restores input, decides
 * whether queued popups appear and destroys the object; purchases close from their callback
 * instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Assets.Scripts.Web_Service.ServerObjects;
using PirateKings.Input;

public class ImagePopup : FadingPopup
{
    /// <summary>
    /// Trigger value reported to analytics; only Intro is used here.
    /// </summary>
    public enum PromotionalPopupTriggerType
    {
        Intro = 0,
    }

    /// <summary>
    /// Reported when the popup closes: Close from the Close override, Commit from a click or a
    /// completed purchase.
    /// </summary>
    public enum ActionTakenType
    {
        Close = 0,
        Commit = 1,
    }

    /// <summary>
    /// Passed separately to each texture request; the content and button images are fetched one
    /// after the other.
    /// </summary>
    private const float IMAGE_DOWNLOAD_TIMEOUT_SECONDS = 15.0F;

    public tk2dSpriteFromTexture Button;
    public tk2dSpriteFromTexture Content;

    private PromotionalPopupType _type;
    /// <summary>
    /// Input mode captured at the start of Show and restored by PreDestroy.
    /// </summary>
    private InputMode _prevInput;
    private PromotionalPopupData _promoData;
    /// <summary>
    /// Lets the first invalid purchase response keep the popup open; see TryClosePopup.
    /// </summary>
    private bool _canceledPurchaseOnce = false;
    /// <summary>
    /// Set by any click; PreDestroy then skips showing queued popups unless the caller forces it.
    /// </summary>
    private bool _clicked = false;
    /// <summary>
    /// Time.time when the popup became visible, used to log how long it stayed open.
    /// </summary>
    private float _timeAtShow;
    /// <summary>
    /// Stored so the slot machine transition callback can hand the response to the GUI once the
    /// transition completes.
    /// </summary>
    private InAppPurchaseResponse _inAppResponse;
    /// <summary>
    /// Set when the background is tapped during downloading; Show checks it after the downloads and
    /// stops, because BackgroundTouched already closed the popup.
    /// </summary>
    private bool _isLoadingCanceled;

    protected override void SetModals()
    {
        // Replaces the base modal set so both the action button and the close button take input.
        LegacyInputManager.Instance.SetModal(Button.gameObject, CloseButton.gameObject);
    }

    /// <summary>
    /// Subscribed only while textures download; it unsubscribes itself and closes with queued news
    /// still allowed.
    /// </summary>
    private void BackgroundTouched()
    {
        DarkBackgrounds.Instance.BackgroundTouched -= BackgroundTouched;
        
        _isLoadingCanceled = true;
        LoadingIcon.Instance.Hide();
        InnerClose(true);
    }

    // content & button urls
    public System.Collections.IEnumerator Show(PromotionalPopupData data)
    {
        // Reset on each Show because the Black background case below replaces it.
        BackgroundType = DarkBackgrounds.BackgroundType.PopupBackground;

        // The `!this` check uses Unity's destroyed-object test, so a destroyed popup does nothing.
        if (!this || !gameObject || data == null)
            yield break;

        _prevInput = LegacyInputManager.Instance.CurrentInputMode;

        _promoData = data;

        string contentUrl = data.ContentImageURL;
        string buttonUrl = data.ActionButtonImageURL;
        _type = data.PromotionalPopupType;
        var inTutorial = TutorialManager.Instance != null && TutorialManager.Instance.InTutorial;
        var missingContent = string.IsNullOrEmpty(contentUrl) || string.IsNullOrEmpty(buttonUrl);
        var isTypeNone = _type == PromotionalPopupType.None;
        var inAppDoesntExists = _type == PromotionalPopupType.InAppPurchase && !ShopManager.Instance.PremiumItems.ContainsKey(data.ExtraData);
        var appStoreOnWeb = false;

        // Any of these cases destroys the popup before analytics or the background run; with
        // _clicked still false, PreDestroy shows queued popups.
        if (inTutorial || missingContent || appStoreOnWeb || isTypeNone || inAppDoesntExists)
        {
            DestroyPromoPopup("Destroyed promotional popup");
            yield break;
        }

        // Redirect opens ExtraData as a page and a purchase buys ExtraData as an item, so both
        // need it set.
        if (_type == PromotionalPopupType.Redirect || _type == PromotionalPopupType.InAppPurchase)
        {
            if (string.IsNullOrEmpty(data.ExtraData))
            {
                DestroyPromoPopup("Received redirect/IAP without extra data!", Debugger.LogLevelType.Warn);
                yield break;
            }
        }

        AnalyticsManager.LogPromoPopupOpened(data.PromotionId, _type, PromotionalPopupTriggerType.Intro, data.ExtraData);

        Texture2D content = null;
        Texture2D button = null;

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true); // need this to enable the "WaitForEndOfFrame"
            yield return new WaitForEndOfFrame();
        }
        // The close button stays hidden during loading, so only a background tap can cancel.
        CloseButton.gameObject.SetActive(false);
        _isLoadingCanceled = false;

        // caching & downloading the new image
        Action<Texture2D, bool> contentCallback = (t, b) => content = t;
        Action<Texture2D, bool> buttonCallback = (t, b) => button = t;
        // Removing before adding keeps exactly one subscription even if Show runs more than once.
        DarkBackgrounds.Instance.BackgroundTouched -= BackgroundTouched;
        DarkBackgrounds.Instance.BackgroundTouched += BackgroundTouched;

        LoadingIcon.Instance.Show();
        DarkBackgrounds.Instance.Show(BackgroundType);

        // The lambdas write the downloaded textures into the locals above; a NoButton promotion
        // skips the second download.
        yield return StartCoroutine(MideRel.JellyServiceLocator.FileCacheManager.GetTexture(contentUrl, contentCallback, IMAGE_DOWNLOAD_TIMEOUT_SECONDS));
        if (_type != PromotionalPopupType.NoButton)
            yield return StartCoroutine(MideRel.JellyServiceLocator.FileCacheManager.GetTexture(buttonUrl, buttonCallback, IMAGE_DOWNLOAD_TIMEOUT_SECONDS));
        // Once downloads end, a background tap no longer cancels through this handler.
        DarkBackgrounds.Instance.BackgroundTouched -= BackgroundTouched;

        if (_isLoadingCanceled)
        {
            content = null;
            button = null;
            yield break;
        }
        if (content == null || (_type != PromotionalPopupType.NoButton && button == null))
        {
            Debugger.Log("Promotional popup: Content or button are null", Debugger.LogLevelType.Warn);
            // Missing textures force-close the popup, with queued news still allowed.
            InnerClose(true, false, true);
            yield break;
        }

        if (_type == PromotionalPopupType.NoButton)
        {
            Button.gameObject.SetActive(false);
        }

        LoadingIcon.Instance.Hide();
        CloseButton.gameObject.SetActive(true);

        // Server offsets set x and y for each part while keeping the existing z.
        CloseButton.transform.localPosition = new Vector3(data.CloseButtonOffsetX, data.CloseButtonOffsetY, CloseButton.transform.localPosition.z);
        Button.transform.localPosition = new Vector3(data.ButtonOffsetX, data.ButtonOffsetY, Button.transform.localPosition.z);
        Content.transform.localPosition = new Vector3(data.CenterPopupOffsetX, data.CenterPopupOffsetY, Content.transform.localPosition.z);
        
        // as long as we're waiting for IAP items to populate
        while (_type == PromotionalPopupType.InAppPurchase && !ShopManager.Instance.IsInit)
        {
            // For purchase promotions this loop polls once per frame until the shop is
            // initialized, closing only if the IAP manager exists and reports it failed to
            // retrieve products.
            if (ShopManager.Instance.IAPManager != null && ShopManager.Instance.IAPManager.DidFailRetrieveProducts)
            {
                Debugger.Log("Promotional popup: Got InApp promo, but shop manager failed to populate", Debugger.LogLevelType.Warn);
                InnerClose();
                yield break;
            }
            yield return new WaitForEndOfFrame(); // wait for IAP items to populate
        }
        // Timing starts only after loading, so the logged duration excludes download time.
        _timeAtShow = Time.time;
        _canceledPurchaseOnce = false;

        // At one pixel per meter a sprite's size equals its texture's pixel size, e.g. a 300x120
        // button image gives a 300x120 sprite.
        Content.spriteCollectionSize.type = Button.spriteCollectionSize.type = tk2dSpriteCollectionSize.Type.PixelsPerMeter;
        Content.spriteCollectionSize.pixelsPerMeter = Button.spriteCollectionSize.pixelsPerMeter = 1;
        Content.texture = content;

        if (_type != PromotionalPopupType.NoButton)
            Button.texture = button;
            
        // calling to build the textures on the materials after changing them
        Content.ForceBuild();

        if (_type != PromotionalPopupType.NoButton)
        {
            // After rebuilding, the box collider is set to the texture's width and height so the
            // clickable area matches the new sprite.
            Button.ForceBuild();

            // resize the button collider, since we updated tk2d sprite
            ((BoxCollider)Button.GetComponent<Collider>()).size = new Vector3(Button.texture.width, Button.texture.height, 1);
        }

        // set our background type.
        Debugger.Log("Promotional popup background: " + data.BackgroundType);
        // Transparent turns off the GUI background, Black swaps the background already shown for a
        // black one, and Gray keeps the background shown during loading.
        switch (data.BackgroundType)
        {
            case PromotionalBackgroundType.Transparent:
                AffectsGUIBackground = false;
                break;
            case PromotionalBackgroundType.Black:
                DarkBackgrounds.Instance.Close(BackgroundType);
                BackgroundType = DarkBackgrounds.BackgroundType.BlackBackground;
                DarkBackgrounds.Instance.Show(BackgroundType);
                break;
            case PromotionalBackgroundType.Gray:
                break; // default is gray
            default:
                Debugger.Log("Unknown PromotionalBackgroundType: " + data.BackgroundType, Debugger.LogLevelType.Error);
                break;
        }

        // Cleared for every type so the base Show and Close do not open or close a second
        // background; InnerClose and GotCloseEvent close it directly.
        AffectsGUIBackground = false;

        CallBaseShow();
    }

    /// <summary>
    /// Used before anything is visible: logs, restores input with queued news allowed, and destroys
    /// the object immediately.
    /// </summary>
    private void DestroyPromoPopup(string logMessage, Debugger.LogLevelType logLevelType = Debugger.LogLevelType.Log)
    {
        Debugger.Log(logMessage, logLevelType);
        PreDestroy(true);
        GameObject.Destroy(gameObject);        
    }

    private bool IsPerDayPopup(PromotionalBehaviorType behaviorType)
    {
        return behaviorType == PromotionalBehaviorType.PerDay;
    }
    
    private void CallBaseShow()
    {
        StartCoroutine(base.Show());
    }

    /// <summary>
    /// Purchases are logged as committed only later in TryClosePopup, when the popup actually
    /// closes.
    /// </summary>
    public void Clicked()
    {
        _clicked = true;

        if (_type != PromotionalPopupType.InAppPurchase)
        {
            AnalyticsManager.LogPromoPopupClosed(_promoData.PromotionId, _type, PromotionalPopupTriggerType.Intro, ActionTakenType.Commit, Time.time - _timeAtShow, _promoData.ExtraData);
        }

        // InnerClose(true, true) still shows queued popups after a click; InnerClose(false) clears
        // the news queue flag, and because _clicked is set, queued popups are not shown.
        switch (_type)
        {
            case PromotionalPopupType.SpinStore:
                StartCoroutine(GUIManager.Instance.ShowPremiumStore(InAppType.Spins, AnalyticsManager.ExtraData.GUI, PremiumStore.PremiumStoreAnalytics.OpenStoreButton.PromoPopup.ToString(), _promoData.PromotionId));
                InnerClose();
                break;
            case PromotionalPopupType.CashStore:
                StartCoroutine(GUIManager.Instance.ShowPremiumStore(InAppType.Cash, AnalyticsManager.ExtraData.GUI, PremiumStore.PremiumStoreAnalytics.OpenStoreButton.PromoPopup.ToString(), _promoData.PromotionId));
                InnerClose();
                break;
            case PromotionalPopupType.Invite:
                StartCoroutine(InvitePopup.Instance.Show(AnalyticsManager.ExtraData.PromotionalPopup, true));
                InnerClose();
                break;
            case PromotionalPopupType.Daily:
                StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.SlotMachine));           
                InnerClose(true, true);
                break;
            case PromotionalPopupType.Island:
                StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.MyIslandView));
                InnerClose(true, true);
                break;
            case PromotionalPopupType.IslandShop:
                SideMenu.Instance.ButtonClickIslandShop();
                InnerClose();
                break;
            case PromotionalPopupType.Profile:
                // Both coroutines run on the GameManager, so they keep running after this object
                // is destroyed.
                GameManager.Instance.StartCoroutineHelper(SideMenu.Instance.DraggbleUI.WaitSlideOpen());
                GameManager.Instance.StartCoroutineHelper(OpenEditProfile());
                InnerClose(false);                
                break;
            case PromotionalPopupType.AppStore:
                ExternalLinkManager.OpenAppInStore();
                InnerClose(true, true);
                break;                
            case PromotionalPopupType.Redirect:
                ExternalLinkManager.OpenPage(_promoData.ExtraData);                
                InnerClose(true, true);
                break;            
            case PromotionalPopupType.InAppPurchase:
                // The popup stays open here; InAppPurchaseCallback decides whether it closes.
                ShopManager.Instance.BuyItem(_promoData.ExtraData, _promoData.PremiumItemType, IAPManagerBase.PurchaseTriggerType.PromoPopup, _promoData.PromotionId, InAppPurchaseCallback);
                break;
            case PromotionalPopupType.Like:
                ExternalLinkManager.OpenFanPage();
                InnerClose(true, true);
                break;
            case PromotionalPopupType.FacebookConnect:
                GUIManager.Instance.ConnectToFacebook(false, AnalyticsManager.ExtraData.PopupClosed);
                InnerClose(false);
                break;
            case PromotionalPopupType.ClosePopup:
                InnerClose(true, true);
                break;
            case PromotionalPopupType.OpenMap:
                GameManager.Instance.StartCoroutineHelper(GUIManager.Instance.IslandMapPopup.Show(false, -1));
                InnerClose(false);
                break;
                
            default: InnerClose(false); break;
        }
    }

    private IEnumerator OpenEditProfile()
    {
        // Waits the slide duration so edit profile opens after the side menu has finished sliding
        // open.
        yield return new WaitForSeconds(SideMenu.Instance.DraggbleUI.SlideTime);
        SideMenu.Instance.ButtonClickEditProfile();
    }

    // this function only prevents the popup from closing on invalid purchases
    private void InAppPurchaseCallback (InAppPurchaseResponse inAppPurchaseResponse)
    {
        _inAppResponse = inAppPurchaseResponse;

        // if it's slotspins, transition first. the actually receiving the bonus will occur in TransitionToSlotMachineCallback().
        if (inAppPurchaseResponse.PurchaseType == InAppType.SlotSpins && inAppPurchaseResponse.IsValid)
        {
            // A valid slot-spins purchase first transitions to the slot machine; the GUI receives
            // the response only in TransitionToSlotMachineCallback.
            GameManager.Instance.StartCoroutineHelper(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.SlotMachine, TransitionManager.TransitionTrigger.None, TransitionToSlotMachineCallback));
            TryClosePopup(inAppPurchaseResponse);
        }
        else 
        {
            // Every other response, valid or not, goes to the GUI immediately.
            GUIManager.Instance.OnPurchaseResponse(inAppPurchaseResponse);
            TryClosePopup(inAppPurchaseResponse);            
        }
    }

    private void TryClosePopup(InAppPurchaseResponse inAppPurchaseResponse)
    {
        // Example: first response invalid leaves the flag false, so the popup stays open and the
        // flag is set; any later response then closes it. A valid first response closes it at
        // once.
        if (_canceledPurchaseOnce || inAppPurchaseResponse.IsValid)
        {
            AnalyticsManager.LogPromoPopupClosed(_promoData.PromotionId, _type, PromotionalPopupTriggerType.Intro, ActionTakenType.Commit, Time.time - _timeAtShow, _promoData.ExtraData);
            InnerClose(true, true);
        }
        _canceledPurchaseOnce = true;
    }

    private void TransitionToSlotMachineCallback()
    {
        GUIManager.Instance.OnPurchaseResponse(_inAppResponse);
    }

    protected override bool GotCloseEvent()
    {
        // Returns false when already closed; the dark background is closed here because
        // AffectsGUIBackground is false after Show.
        if (!IsOpen)
            return false;

        Close(null);
        DarkBackgrounds.Instance.Close(BackgroundType);
        return true;
    }

    private void InnerClose(bool openQueuedNews = true, bool forceQueue = false, bool force = false)
    {
        // Closed explicitly for the same reason as in GotCloseEvent: the base Close skips it
        // because AffectsGUIBackground is false.
        DarkBackgrounds.Instance.Close(BackgroundType);
        LoadingIcon.Instance.Hide();

        // Forced closing is used when texture loading failed.
        if (force)
            ForceClose(null);
        else
            Close(null);
        
        PreDestroy(openQueuedNews, forceQueue);
        Destroy(gameObject, 1);
    }
    
    /// <summary>
    /// Example: the close button calls InnerClose(), so news stays queued and, with nothing
    /// clicked, queued popups appear; Open Map calls InnerClose(false), which clears the news flag
    /// and shows nothing because _clicked is set.
    /// </summary>
    private void PreDestroy(bool openQueuedNews, bool forceQueue=false)
    {
        LegacyInputManager.Instance.ClearInputLock();
        LegacyInputManager.Instance.SetInputMode(_prevInput, false);
        LegacyInputManager.Instance.ClearModal();
        if (!openQueuedNews)
            LoginResponseContainer.AreNewsQueued = false;
        if (forceQueue || !_clicked)
            GUIManager.Instance.ShowQueuedPopups();
    }

    /// <summary>
    /// Logs a Close action with the open duration, then runs InnerClose with its default arguments.
    /// </summary>
    public override void Close()
    {
        AnalyticsManager.LogPromoPopupClosed(_promoData.PromotionId, _type, PromotionalPopupTriggerType.Intro, ActionTakenType.Close, Time.time - _timeAtShow, _promoData.ExtraData);
        InnerClose();
    }
}
