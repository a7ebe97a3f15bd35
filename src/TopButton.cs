/*
 * Makes top-menu buttons act as a group with one selected: releasing a button marks it pushed
 * (yellow) and clears its connected buttons (blue).
 */
using UnityEngine;

public class TopButton : DynamicButton
{
	public TopButton[] ConnectedButtons;
	
	private bool _isPushed = false;
	public bool IsPushed
	{
		get { return _isPushed; }
		set
		{
			_isPushed = value;
			
			ChangeVisual(value ? ButtonColor.Yellow : ButtonColor.Blue);
			
			if(value)
			{
				foreach(TopButton button in ConnectedButtons)
				{
					button.IsPushed = false;
				}
			}
		}
	}
	
	public override void OnTouch()
	{
		// A pushed button ignores input until a connected one is pushed.
		if(_isPushed)
			return;
		
		base.OnTouch();
	}
	
	public override void OnRelease()
	{
		if(_isPushed)
			return;
		
		base.OnRelease();
		
		IsPushed = true;
	}
}
