/*
 * Shows one leaderboard row with the rank, a trophy for the top three, the name, the points and a
 * bar scaled by points. Touching and releasing the row opens that player's island. If the pointer
 * moves past the scroll threshold first, the touch is handed to TopMenu and the release does
 * nothing.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ScoreItem : ListItem, ITouchable
{
	public PlayerAvatar Avatar;

	public exSpriteFont NameText;

	public exSpriteFont PointsText;

	public tk2dSprite RankFill;

	public exSpriteFont RankText;

	public tk2dSprite Trophy;

	public string TrophySpritePrefix = "leaderboard_trophy_";

	public float BackgroundWebWidth = 150f;

	private int _index;

	private bool _isTouching;

	private SimplePlayer _player;

	private float _rankFillMax;

	private Vector3 _startTouch;

	public void OnTouch()
	{
		_isTouching = true;
		_startTouch = Input.mousePosition;
	}

	public void OnRelease()
	{
		if (!_isTouching)
		{
			return;
		}
		ShowIsland();
	}

	protected override void Awake()
	{
		base.Awake();
		// Stores the prefab's full bar width, then collapses the bar to zero until Populate sets
		// it.
		_rankFillMax = RankFill.scale.x;
		RankFill.scale = new Vector3(0.0f, 1f, 1f);
	}

	/// <summary>
	/// Moves the collider center midway between the avatar and the middle background, and widens it
	/// by the avatar frame width so the bounds also span the avatar.
	/// </summary>
	protected override void ResizeCollider()
	{
		if (_collider == null)
		{
			return;
		}
		float centerX = (Avatar.transform.localPosition.x + base.MidBackground.transform.localPosition.x) / 2f;
		Vector3 center = _bounds.center;
		center.x = centerX;
		_bounds.center = center;
		Vector3 expansion = new Vector3(Avatar.Frame.bounds.size.x, 0f, 0f);
		_bounds.Expand(expansion);
		_collider.size = _bounds.size;
	}

	public override void Populate(int index, object toPopulate)
	{
		if (toPopulate == null)
		{
			return;
		}
		_player = (SimplePlayer)toPopulate;
		string rankText = index.ToString("N0");
		RankText.gameObject.SetActive(true);
		// Text is committed only when it changes.
		if (RankText.text != rankText)
		{
			RankText.text = index.ToString("N0");
			RankText.Commit();
		}
		_index = index;
		// Ranks 1 to 3 use TrophySpritePrefix plus the rank, for example "leaderboard_trophy_2".
		if (index <= 3)
		{
			Trophy.gameObject.SetActive(true);
			Trophy.SetSprite(TrophySpritePrefix + index);
		}
		else
		{
			Trophy.gameObject.SetActive(false);
		}
		Avatar.SetProfile(_player, false, true);
		if (NameText.text != _player.Name)
		{
			NameText.text = _player.Name;
			NameText.Commit();
		}
		string pointsText = _player.RankPoints.ToString();
		PointsText.gameObject.SetActive(true);
		if (PointsText.text != pointsText)
		{
			PointsText.text = _player.RankPoints.ToString();
			PointsText.Commit();
		}
		RankFill.gameObject.SetActive(true);
		// The bar fraction is points over this maximum. For example, if MaxIslandLevel were 4, the
		// maximum is 4*25+3*5 = 115, so 23 points fill a fifth of the bar.
		int maxRankPoints = Island.MaxIslandLevel * 25 + (Island.MaxIslandLevel - 1) * 5;
		RankFill.scale = new Vector3((float)_player.RankPoints / maxRankPoints * _rankFillMax, 1f, 1f);
	}

	private void ShowIsland()
	{
		if (TutorialManager.Instance != null)
		{
			TutorialManager.Instance.OnCloseLeaderboard();
		}
		// The logged place is the local player's own position in the friends or global board,
		// chosen by the type of the row's player.
		AnalyticsManager.LogLeaderboardViewIsland(_player.PlayerType, _player.RankPoints, _index, (_player.PlayerType == SimplePlayer.SimplePlayerType.Friend ? JellySingletonHolder<Leaderboards, Leaderboards>.Instance.PlayersPlaceInFriendsLeaderboards : JellySingletonHolder<Leaderboards, Leaderboards>.Instance.PlayersPlaceInGlobalLeaderboards));
		JellySingletonHolder<OtherPlayerIslandManager, OtherPlayerIslandManager>.Instance.ShowIslandT(_player, _index);
		AchievementManager.OnVisitIsland();
	}

	private void Update()
	{
		if (!_isTouching)
		{
			return;
		}
		// Releasing the button ends tracking here; if this runs before OnRelease, no island opens.
		if (Input.GetMouseButtonUp(0))
		{
			_isTouching = false;
			return;
		}
		// Once the pointer moves past the scroll threshold, the touch is passed to TopMenu and
		// tracking stops.
		if ((Input.mousePosition - _startTouch).magnitude > ListItemContainer2.MinPointerDeltaToScroll)
		{
			JellySingletonHolder<TopMenu, TopMenu>.Instance.OnTouch();
			_isTouching = false;
		}
	}
}
