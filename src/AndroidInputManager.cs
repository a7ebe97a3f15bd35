/*
 * Turns the device back key (read as Escape) into one ordered decision: open popups get the first
 * chance to close, then menus, then the scene may step back to the wheel, and the exit dialog is
 * shown only if none of them acts. Popups and menus take part by subscribing handlers that return
 * true when they have consumed the press.
 */
using System;
using UnityEngine;
using MideRel.Extensions;
using MideRel.Utils;

public class AndroidInputManager : JellySingleton<AndroidInputManager, AndroidInputManager>
{

    public event Func<bool> OnClosePopup;
    public event Func<bool> OnCloseMenu;
    public event Action OnBackClicked;

    public override void Init()
    {
        // Links each back press to the OnEscape chain; any other OnBackClicked subscribers run as
        // well.
        OnBackClicked += OnEscape;
    }

    protected void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnBackClicked.SafeInvoke();
        }
    }

    private void OnEscape()
    {
        if (OnClosePopup != null)
        {
            Delegate[] popups = OnClosePopup.GetInvocationList();

            // Handlers run in subscription order, and the first to return true stops the whole
            // chain; handlers with no Target (static methods) are skipped here, which the menu
            // loop below does not do.
            foreach (Delegate popup in popups)
            {
                if (popup.Target != null && (bool)popup.DynamicInvoke())
                {
                    return;
                }
            }
        }

        if (OnCloseMenu != null)
        {
            Delegate[] extras = OnCloseMenu.GetInvocationList();

            foreach (Delegate extra in extras)
            {
                if ((bool)extra.DynamicInvoke())
                {
                    return;
                }
            }
        }

		if (HandleTransitioning())
		{
			return;
		}

		ShowExitDialog();
    }

    private void ShowExitDialog()
    {
        StartCoroutine(ExitPopup.Instance.Show());
    }

	private bool HandleTransitioning()
	{
		// While a transition or a spin is running this returns false, so OnEscape falls through to
		// the exit dialog.
		if (TransitionManager.Instance.IsTransitioning || SlotMachine.Instance.IsSpinning)
		{
			return false;
		}

		switch(TransitionManager.Instance.CurrentState)
		{
			case TransitionManager.TransitionState.Wheel:
				return false;
			
			case TransitionManager.TransitionState.SlotMachine:
				StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
				return true;
			
			case TransitionManager.TransitionState.MyIslandView:
				StartCoroutine(TransitionManager.Instance.TransitionTo(TransitionManager.TransitionState.Wheel));
				return true;
			
			case TransitionManager.TransitionState.Steal:
				return false;
			
			case TransitionManager.TransitionState.Attack:
				return false;
			
			case TransitionManager.TransitionState.ViewIsland:
				return false;
			
			default:
				return false;
		}
	}
	
    protected override void OnDestroy()
    {
        base.OnDestroy();
        OnCloseMenu = null;
        OnClosePopup = null;
        OnBackClicked = null;
    }
}
