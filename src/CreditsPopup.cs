/*
 * Fills a credits popup with the bundle version and, when a login response exists and the label is
 * present, the login key, then relies on the fading popup base for fade-in, close and modal input.
 * Show activates the object and waits a frame before the base fade starts, since the base
 * coroutine is started from this object.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Credits inside the settings layout
/// </summary>
public class CreditsPopup : FadingPopup {
    public exSpriteFont Version;

    public UIButton Link;

    // if null, then it doesn't exist in the scene, doesnt matter
    public exSpriteFont UserId;

    // #region Methods

    protected override void Start()
    {
        Version.text = CurrentBundleVersion.UnformattedVersion;
        // The sprite font shows the new text only after Commit.
        Version.Commit();

        if (LoginResponseContainer.LoginResponse != null && UserId != null) {
            UserId.text = LoginResponseContainer.LoginResponse.Key;
            UserId.Commit();
        }

        base.Start();
    }

    public override void Close()
    {
        // Routes the parameterless close to the fading close with no callback, so the fade-out,
        // modal clearing and base close all run.
        base.Close(null);
    }

    private void OpenWebsite()
    {
        ExternalLinkManager.OpenStudioPage();
    }

    protected override void SetModals()
    {
        // Passes the close button and the link button to the input manager as the modal objects
        // while this popup is open.
        JellySingletonHolder<PirateKings.Input.LegacyInputManager, PirateKings.Input.LegacyInputManager>.Instance.SetModal(CloseButton.gameObject, Link.gameObject);
    }

    public override IEnumerator Show(bool disableInput, float showTime = -1, System.Action callback = null)
    {
        if (gameObject.activeSelf == false) {
            gameObject.SetActive(true);
            // A coroutine cannot be started on an inactive object, so activation comes first and
            // one frame passes before the base show.
            yield return new WaitForEndOfFrame();
        }

        BaseShowCaller(disableInput, showTime, callback);
    }

    private void BaseShowCaller(bool disableInput, float showTime, System.Action callback)
    {
        // Starts the base fade-in as its own coroutine, so Show finishes without waiting for it.
        StartCoroutine(base.Show(disableInput, showTime, callback));
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    // #endregion
}
