/*
 * Keeps input modal to this popup's close and yes buttons while it is shown.
 */
using UnityEngine;

public class ResetPopup : FadingPopup {
	
	public UIButton YesButton;
	
	protected override void SetModals() {
		PirateKings.Input.LegacyInputManager.Instance.SetModal(CloseButton.gameObject, YesButton.gameObject);
	}
	
	public override void OnDestroy() {
		base.OnDestroy();
	}
}
