/*
 * Renders one invite row in a friends list and opens the invite popup. The row either names a
 * specific friend with their avatar or shows a placeholder when GUIManager displays generic
 * invites. A drag that starts on the row is handed to TopMenu so the list can scroll.
 */
using UnityEngine;

public class InviteListItem : ListItem, ITouchable {
	private const string TEXT_UNFORMATTED = "This could be\n{0}!";
	private const string YOUR_FRIEND = "your friend!";

	public exSpriteFont Text;
	public PlayerAvatar Avatar;
	public tk2dSprite DefaultAvatar;
	public exSpriteFont SpinAmount;
	public UIButton InviteButton;
	public Vector2 FriendNameScale = new Vector2(0.8f, 0.8f);

	private SimplePlayer _player;
	private bool _isTouching;
	private Vector3 _startTouch;
	
	/// <summary>
	/// Centres the collider horizontally between the avatar and the background; for example, avatar
	/// x -40 and background x 20 give a centre x of -10. It is then widened by the avatar frame's
	/// width.
	/// </summary>
	protected override void ResizeCollider() {
		if(_collider == null) {
			return;
		}

		float xOffset = (Avatar.transform.localPosition.x + MidBackground.transform.localPosition.x) / 2f;
		Vector3 offsetPosition = _bounds.center;
		offsetPosition.x = xOffset;
		_bounds.center = offsetPosition;

		Vector3 size = new Vector3(Avatar.Frame.bounds.size.x, 0f , 0f);
		_bounds.Expand(size);
		_collider.size = _bounds.size;
	}

	/// <summary>
	/// A null value leaves the row as it was; any non-null value must be a SimplePlayer for the
	/// cast to succeed.
	/// </summary>
	public override void Populate(int index, object toPopulate) {
		if (toPopulate == null) {
			return;
		}
		
		_player = (SimplePlayer)toPopulate;

		SpinAmount.text = JellySingletonHolder<GameManager, GameManager>.Instance.InviteSpinBonusFormatted;
		SpinAmount.Commit();
		
		if (JellySingletonHolder<GUIManager, GUIManager>.Instance.DisplaysGenericFriendInvites) {
			Avatar.gameObject.SetActive(false);
			DefaultAvatar.gameObject.SetActive(true);
			// The generic text is drawn at full scale, while a real friend's name uses the smaller
			// FriendNameScale.
			Text.scale = Vector2.one;
		} else {
			Avatar.gameObject.SetActive(true);
			DefaultAvatar.gameObject.SetActive(false);
			Avatar.SetProfile(_player);
			Text.scale = FriendNameScale;
		}

		Text.text = string.Format(TEXT_UNFORMATTED,
		                          JellySingletonHolder<GUIManager, GUIManager>.Instance.DisplaysGenericFriendInvites ? YOUR_FRIEND : _player.Name);
		
		Text.Commit();
	}

	public void ShowInvitePopup() {				
		StartCoroutine(JellySingletonHolder<InvitePopup, InvitePopup>.Instance.Show(AnalyticsManager.ExtraData.LeaderBoard));
	}

	public void OnTouch() {
		_isTouching = true;
		_startTouch = Input.mousePosition;
	}

	public void OnRelease() {

	}

	// Hands the touch over to the menu scrolling once the pointer has moved far enough
	private void Update() {
		if(!_isTouching) {
			return;
		}

		// Releasing the primary button before the drag threshold is reached ends tracking without
		// scrolling.
		if(Input.GetMouseButtonUp(0)) {
			_isTouching = false;
			return;
		}

		// Once the pointer has moved past the list container's scroll threshold from where the
		// touch began, TopMenu takes the touch and this row stops tracking it.
		if( (Input.mousePosition - _startTouch).magnitude > ListItemContainer2.MinPointerDeltaToScroll) {
			JellySingletonHolder<TopMenu, TopMenu>.Instance.OnTouch();
			_isTouching = false;

		}  
	}
}
