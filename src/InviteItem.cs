/*
 * One row of the friend invite list, filled from an InviteDataObject. OnTouch starts tracking a
 * press. If the pointer moves past the scroll threshold, the press is passed to InvitePopup; if
 * the press is released over the popup's middle collider, the mark toggles. InvitePopup can veto a
 * mark change, and changes are written back to the data object.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteItem : ListItemBase, ITouchable
{
	public Text		NameText;
	public exSpriteFont SpinAmount;
	public GameObject VMarker;
	public tk2dSlicedSprite	Background;

	public Transform Spins;

	public Vector2 BackgroundWebDimensions = new Vector2(420f, 60.3f);
	public Vector3 SpinsWebPosition = new Vector3(138f, 0f, 0f);
	public Vector3 NameWebScale = new Vector3 (0.85f, 0.85f, 0.85f);

	public bool IsMarked { get; private set; }

	/// <summary>
	/// Static, so the first measured background height is shared by every row.
	/// </summary>
	private static float _height = 0;

    private bool _isTouching;
    private Vector3 _startTouch;

    private InviteDataObject _data;

	public MideRel.FacebookConnector.DataObjects.SimpleFacebookUser FBUser { get; private set; }

    public override void Populate(int index, object toPopulate)
    {

        // A null item leaves the row showing its previous data.
        if (toPopulate == null) return;
        _data = (InviteDataObject)toPopulate;
           
        SetItem(_data.facebookUser, _data.isMarked);


    }

    protected override void Init()
    {
        _bounds = Background.GetBounds();
    }

	private void SetItem(MideRel.FacebookConnector.DataObjects.SimpleFacebookUser facebookUser, bool isMarked)
	{

        NameText.text = Localization.FixRightToLeft(facebookUser.FullName);
        // The name is fixed for right-to-left display before truncation; a 20-character name
        // becomes its first 18 characters plus "...".
        if (NameText.text.Length > 18)
        {
            NameText.text = string.Format("{0}...", NameText.text.Substring(0, 18));
        }
        VMarker.SetActive(isMarked);
		FBUser = facebookUser;
		IsMarked = isMarked;
		SpinAmount.text = JellySingletonHolder<GameManager,GameManager>.Instance.InviteSpinBonusFormatted;
        SpinAmount.Commit();
	}

	private void ToggleVMark()
	{
		SetVMark(!IsMarked);
	}

	private void SetVMark(bool isMarked)
	{
        // Does nothing if the mark is unchanged or InvitePopup refuses. Otherwise the data object,
        // flag and marker update before the popup is notified.
        if (isMarked == IsMarked) return;
        if (!JellySingletonHolder<InvitePopup, InvitePopup>.Instance.BeforeFriendMarkingChanged(isMarked)) return;

        _data.isMarked = isMarked;

		IsMarked = isMarked;
		VMarker.SetActive(IsMarked);

        JellySingletonHolder<InvitePopup, InvitePopup>.Instance.AfterFriendMarkingChanged(isMarked);

	}

	public override float Height
	{
		get 
		{
			if (_height <= 0)
			{
				_height = Background.GetBounds().size.y;
			}
			return _height;
		}
	}

    public void OnTouch()
    {
        _isTouching = true;
        _startTouch = Input.mousePosition;
    }

    private void Update()
    {
        if (!_isTouching) return;

        if (Input.GetMouseButtonUp(0))
        {
            _isTouching = false;
            return;
        }

        // Moving past the threshold passes the touch to InvitePopup and stops tracking, so the
        // later release cannot toggle the mark.
        if ((Input.mousePosition - _startTouch).magnitude > ListItemContainer2.MinPointerDeltaToScroll)
        {
            JellySingletonHolder<InvitePopup, InvitePopup>.Instance.OnTouch();
            _isTouching = false;
        }
    }

    public void OnRelease()
    {
        if (!_isTouching) return;

        if (GetComponent<Collider>().bounds.Intersects(JellySingletonHolder<InvitePopup, InvitePopup>.Instance.MiddleCollider.bounds))
        {
            ToggleVMark();
        }

    }
}
