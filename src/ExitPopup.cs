/*
 * Modal popup with Close, Exit and Play buttons. Show activates it, darkens the background,
 * disables LegacyInputManager and fades in, while Update handles taps on the three buttons itself.
 * Play or the close-popup event fades it out, and the fade-out callback re-enables input. Exit
 * does the same, then logs the end of the analytics session and quits the application after a
 * delay.
 */
using System.Collections;
using MideRel.Logs;
using PirateKings.Input;
using UnityEngine;

[RequireComponent(typeof(GUIFader))]
public class ExitPopup : JellySingleton<ExitPopup, ExitPopup> {

    public GameObject CloseButton;
    public GameObject ExitButton;
    public GameObject PlayButton;

    private GUIFader _guiFader;
    private GameObject _clickedObject;

    #region Interface
#region Unity

    public override void Init()
    {
        _guiFader = GetComponent<GUIFader>();

        // The popup starts hidden until Show is called.
        gameObject.SetActive(false);

        AndroidInputManager.Instance.OnClosePopup += GotCloseEvent;
    }

    /// <summary>
    /// Treats the close-popup event as Play. It returns false while inactive so that other handlers
    /// can take the event.
    /// </summary>
    private bool GotCloseEvent()
    {
        if (!gameObject.activeSelf) return false;
        PlayClicked();
        return true;
    }
#endregion
#region Public methods

    public IEnumerator Show()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        DarkBackgrounds.Instance.Show(DarkBackgrounds.BackgroundType.PopupBackground);

        // With the input manager disabled, only this popup's Update reacts to taps until
        // FadeOutCallback turns input back on.
        LegacyInputManager.Instance.enabled = false;

        StartCoroutine(_guiFader.FadeIn());
    }

#endregion
#endregion
#region Private methods

    private void PlayClicked()
    {
        DarkBackgrounds.Instance.Close(DarkBackgrounds.BackgroundType.PopupBackground);
        _guiFader.FadeOut(FadeOutCallback, true);
    }

    private void ExitClicked()
    {
        PlayClicked();
        AnalyticsManager.LogEndSession();
        // ExitGame is passed to Invoke with a one-second delay, after the fade-out has begun.
        Invoke(ExitGame, 1f);
    }

    private void ExitGame()
    {
        Debugger.Log("Quit Application", Debugger.LogLevelType.Log);
        Application.Quit();
    }

    private void FadeOutCallback()
    {
        LegacyInputManager.Instance.enabled = true;
    }
#endregion
#region MonoBehaviour methods

    private void Update()
    {

        // A press over one of the popup buttons records it and sends OnTouch. A later release
        // sends OnRelease only if the pointer is still over that same object.
        if (Input.GetMouseButtonDown(0))
        {
            GameObject touchedItem = null;
            touchedItem = MouseHelper.GetMouseRaycastHitGameObject(tk2dCamera.Instance.GetComponent<Camera>());

            if (touchedItem != null && IsPopupButton(touchedItem))
            {
                _clickedObject = touchedItem;
                touchedItem.SendMessage("OnTouch", SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (_clickedObject != null && Input.GetMouseButtonUp(0))
        {
            var obj = MouseHelper.GetMouseRaycastHitGameObject(tk2dCamera.Instance.GetComponent<Camera>());
            if (obj != null && _clickedObject == obj)
            {
                obj.SendMessage("OnRelease", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

#endregion
    /// <summary>
    /// Only the Close, Exit and Play button objects count.
    /// </summary>
    private bool IsPopupButton(GameObject touchedItem)
    {
        return touchedItem == CloseButton || touchedItem == ExitButton || touchedItem == PlayButton;
    }

}
