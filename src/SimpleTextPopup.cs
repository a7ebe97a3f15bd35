using System.Collections;
using PirateKings.Input;
using UnityEngine;

/// <summary>
/// A small fading popup with one line of text for a game event (a purchase result, a connection
/// problem). It closes after its show time, or when tapped.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class SimpleTextPopup : FadingPopup, ITouchable
{
    #region Nested Types

    public enum MessageTextType
    {
        AttackIslandChanged,
        CoinAlreadyInserted,
        ConnectionFailure,
        NotEnoughCashAndIAPNotWorking,
        PurchaseCashSuccess,
        PurchaseFailure,
        PurchaseInitiated,
        PurchaseSpinsSuccess,
        PurchaseTokenSuccess,
        ServerError,
        TreasureChestUnavailable,
    }

    #endregion

    #region Popup content

    private const string ATTACK_ISLAND_CHANGED_TEXT = "Your target has changed!\nTake aim again";
    private const string COIN_ALREADY_INSERTED_TEXT = "A coin is already\nin the slot";
    private const string CONNECTION_FAILURE_TEXT = "There was a problem\nconnecting to the game";
    private const string NOT_ENOUGH_CASH_TEXT = "Not enough cash!";
    private const string PURCHASE_CASH_SUCCESS_TEXT = "You received\n${0:N0}!";
    private const string PURCHASE_FAILURE_TEXT = "The purchase\ndid not go through";
    private const string PURCHASE_INITIATED_TEXT = "Processing your purchase...";
    private const string PURCHASE_SPINS_SUCCESS_TEXT = "You received\n{0:N0} spins!";
    private const string PURCHASE_TOKEN_SUCCESS_TEXT = "You received\n{0:N0} slot tokens!";
    private const string SERVER_ERROR_TEXT = "Something went wrong,\nplease try again";
    private const string TREASURE_CHEST_UNAVAILABLE_TEXT = "Win {0} free spins\nto open the treasure chest";

    #endregion

    #region Fields

    public exSpriteFont Text;

    #endregion

    #region Public Methods

    /// <summary>
    /// Shows the message of the type, formatted with the parameters (e.g. the purchased amount).
    /// With showTime above zero the popup closes by itself after that many seconds. A popup that
    /// is already open only changes its text and restarts its show time.
    /// </summary>
    public IEnumerator Show(MessageTextType type, bool disableInput = false, float showTime = -1, params object[] parameters)
    {
        Text.text = string.Format(GetText(type), parameters);
        Text.Commit();

        if (IsOpen)
        {
            CancelInvoke("Close");
            if (showTime > 0)
            {
                Invoke("Close", showTime);
            }
            yield break;
        }

        // A close still pending from an earlier show must not cut this one short.
        CancelInvoke("Close");

        // Coroutines run only on an active object.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        yield return StartCoroutine(BaseShow(disableInput, showTime));
    }

    /// <summary>
    /// Fades the popup out; also what the show time's automatic close runs.
    /// </summary>
    public override void Close()
    {
        CancelInvoke("Close");
        Close(null);
    }

    #endregion

    #region ITouchable

    public void OnTouch()
    {
    }

    public void OnRelease()
    {
        if (IsOpen)
        {
            Close();
        }
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// The popup itself takes the taps while it is open, so a tap closes it.
    /// </summary>
    protected override void SetModals()
    {
        LegacyInputManager.Instance.SetModal(gameObject);
    }

    #endregion

    #region Private Methods

    private IEnumerator BaseShow(bool disableInput, float showTime)
    {
        return base.Show(disableInput, showTime);
    }

    private static string GetText(MessageTextType type)
    {
        switch (type)
        {
            case MessageTextType.AttackIslandChanged: return ATTACK_ISLAND_CHANGED_TEXT;
            case MessageTextType.CoinAlreadyInserted: return COIN_ALREADY_INSERTED_TEXT;
            case MessageTextType.ConnectionFailure: return CONNECTION_FAILURE_TEXT;
            case MessageTextType.NotEnoughCashAndIAPNotWorking: return NOT_ENOUGH_CASH_TEXT;
            case MessageTextType.PurchaseCashSuccess: return PURCHASE_CASH_SUCCESS_TEXT;
            case MessageTextType.PurchaseFailure: return PURCHASE_FAILURE_TEXT;
            case MessageTextType.PurchaseInitiated: return PURCHASE_INITIATED_TEXT;
            case MessageTextType.PurchaseSpinsSuccess: return PURCHASE_SPINS_SUCCESS_TEXT;
            case MessageTextType.PurchaseTokenSuccess: return PURCHASE_TOKEN_SUCCESS_TEXT;
            case MessageTextType.TreasureChestUnavailable: return TREASURE_CHEST_UNAVAILABLE_TEXT;
            default: return SERVER_ERROR_TEXT;
        }
    }

    #endregion
}
