/*
 * Switches this fading popup's background sprite, through the inherited _sprite, to the texture
 * name that matches the message type.
 */
using UnityEngine;

public class CodePopup : FadingPopup
{
	public enum CodeMessageType {
		Problem,
		AlreadyUsed,
		}

	private const string PROBLEM_TEXTURE = "Settings_code2_popup_bgtext";
	private const string ALREADY_USED_TEXTURE = "Settings_code_popup_bgtext";

	public void SetMessageType(CodeMessageType codeMessageType) {
		// A value outside the two enum members matches no case and leaves the current sprite as it
		// is.
		switch (codeMessageType) {
			case CodeMessageType.Problem:
				_sprite.SetSprite(PROBLEM_TEXTURE);
				break;
			case CodeMessageType.AlreadyUsed:
				_sprite.SetSprite(ALREADY_USED_TEXTURE);
				break;
			}
	}
    
    public override void OnDestroy()
	{
		base.OnDestroy();
	}
}
