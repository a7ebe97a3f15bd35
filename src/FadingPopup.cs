/*
 * Adds a GUIFader fade to a Popup. Show activates the object if needed, fades in, then runs the
 * base popup show; Close fades out, clears the input manager's modal and runs the base close. Both
 * do nothing when the popup is already in the requested state, while ForceClose skips that check.
 * A close event from the base closes an open popup and reports it handled.
 */
using System;
using System.Collections;
using PirateKings.Input;
using UnityEngine;

[RequireComponent(typeof (GUIFader))]
public class FadingPopup : Popup
{
    protected GUIFader _guiFader;

    protected override void Awake()
    {
        base.Awake();
        _guiFader = GetComponent<GUIFader>();
    }

    protected override bool GotCloseEvent()
    {
        if (!IsOpen)
        {
            return false;
        }

        // Returning true tells the base the close event was consumed; false leaves it unhandled.
        Close();

        return true;
    }

    public virtual IEnumerator Show(bool disableInput = false, float showTime = -1, Action callback = null)
    {
        if (IsOpen)
        {
            yield break;
        }

        if(gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        yield return StartCoroutine(_guiFader.FadeIn(callback));
        // The base show starts only after the fade-in coroutine has finished.
        CallBaseShow(disableInput, showTime);
    }

    private void CallBaseShow(bool disableInput, float showTime)
    {
        StartCoroutine(base.Show(disableInput, showTime));
    }

    public virtual void Close(Action callback = null)
    {
        if (!IsOpen)
        {
            return;
        }

        ForceClose(callback);
    }

    public void ForceClose(Action callback = null)
    {

        _guiFader.FadeOut(callback, true);
        JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.ClearModal();
        base.Close();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
