/*
 * Shows the island completion reward text, starts the finish-island effects and listens to the
 * shared message popup. On closing, the effects are hidden. After it closes, the spin bar or cash
 * display is refreshed from the latest player data. Each handler removes itself on its first call.
 */
using UnityEngine;

public class FinishIslandPopup : MonoBehaviour
{
    /// <summary>
    /// {0} gets the amount with group separators and {1} the lowercased type, e.g. 2500 and "Spins"
    /// give "You received 2,500 spins!".
    /// </summary>
    public string UnformattedRewardText = "You received {0} {1}!";

    public exSpriteFont PrizeText;

    public void Show()
    {
        gameObject.SetActive(true); // need this to enable the "WaitForEndOfFrame"

        FXManager.Instance.ShowFinishIslandFX();

        GUIManager.Instance.MessagePopup.OnPopupClosed += OnPopupClosed;
        GUIManager.Instance.MessagePopup.OnPopupClosing += OnPopupClosing;

        gameObject.SetActive(true);

        var clientAB = LoginResponseContainer.LoginResponse.Variables;

        // Reward amount and type come from the login response variables, which must be loaded
        // before Show.
        PrizeText.text = string.Format(UnformattedRewardText, clientAB.finish_island_reward_amount.ToString("N0"), clientAB.finish_island_reward_type.ToLower());
        PrizeText.Commit();
    }

    private void OnPopupClosing()
    {
        GUIManager.Instance.MessagePopup.OnPopupClosing -= OnPopupClosing;
        FinishIslandFxObject.Instance.Hide();
    }

    private void OnPopupClosed()
    {
        GUIManager.Instance.MessagePopup.OnPopupClosed -= OnPopupClosed;

        var clientABs = LoginResponseContainer.LoginResponse.Variables;

        // need to update the client INC UI, since the promo popup won't automatically
        switch (clientABs.finish_island_reward_type.ToLower())
        {
            // The type is lowercased before matching, so any casing matches; types other than
            // spins and cash refresh nothing.
            case "spins":
                // The displayed value is the player's full balance from the client's latest player
                // image, not the reward amount.
                SpinBar.Instance.UpdateSpinsBarVisual(CKMClient.Instance.LatestPlayerImage.Spins);
                break;
            case "cash":
                GUIManager.Instance.UpdateCash(CKMClient.Instance.LatestPlayerImage.Cash, true, false);
                break;
        }
    }
}
