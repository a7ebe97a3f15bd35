/*
 * One row of the news list, filling name, avatar, icon, description, background and age from a
 * news entry by its type. Touches that move more than a pixel are handed to TopMenu as a drag; a
 * release without movement calls ShowIsland.
 */
using System;
using UnityEngine;

public class NewsMenuItem : ListItem
{
	public exSpriteFont NameText;
	public exSpriteFont TimeText;
	public exSpriteFont DescriptionText;
	public tk2dSprite Icon;
	public PlayerAvatar Avatar;

	private SimplePlayer _player;
	private int _index;
	private Vector3 _startTouch;
	private bool _isTouching;

	public float BackgroundWebWidth = 150;

	public string SystemMessageBackgroundSpriteName = "news_system messege_item";
	public string AttackDamageSpriteName = "icon_damage";
	public string AttackDestroySpriteName = "icon_destroy";
	public string AttackShield = "icon_shield";
	public string FriendNewIslandSpriteName = "icon_newIsland";
	public string StealSpriteName = "icon_steal";
	public string SystemSpriteName = "icon_system_msg";
	public string FriendInviteSpriteName = "icon_spins";
	
	public string BlueBackgroundSpriteName = "LightBlueContainer_Center";
	public string GeneralBackgroundSpriteName = "GeneralContainer_center";

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Null entries are ignored; other values must be a NewsItem or the cast throws. Unhandled news
	/// types and attack results throw ArgumentOutOfRangeException.
	/// </summary>
	public override void Populate(int index, object toPopulate)
	{
		if (toPopulate == null)
			return;

		var newsItem = (NewsItem) toPopulate;
		_index = index;

		if (newsItem.Type == NewsType.AdminMessage)
		{
			const string name = "Pirate Kings";
			NameText.text = name;
			NameText.Commit();
			
			Avatar.SetAdminAvatar();
			Avatar.SetAdminFlag();
		}
		else
		{
			// Kept so ShowIsland can tell whether this row has a player.
			_player = newsItem.ByWhom;
			_player.PlayerType = SimplePlayer.SimplePlayerType.News;

			NameText.text = _player.Name;
			NameText.Commit();

			Avatar.SetProfile(_player,false,true,true);

		}

		switch (newsItem.Type)
		{
			case NewsType.Attack:
				bool isRevenge = newsItem.AttackData != null && (newsItem.AttackData.Type == AttackType.Revenge);

				MidBackground.SetSprite(GeneralBackgroundSpriteName);

				switch (newsItem.AttackData.Result)
				{
					case AttackResult.Shield:
						Icon.SetSprite(AttackShield);
						DescriptionText.text = isRevenge ? "Tried to get revenge!" : "Tried to attack you!";
						break;
					case AttackResult.DamagedItem:
						Icon.SetSprite(AttackDamageSpriteName);
						DescriptionText.text = String.Format(isRevenge
						                                     	? "Revenged and damaged your {0}"
						                                     	: "Damaged your {0}", IslandItemNameConverter.GetItemName(newsItem.AttackData.AttackedItem));
						break;
					case AttackResult.DestroyedItem:
						Icon.SetSprite(AttackDestroySpriteName);
						DescriptionText.text = String.Format(isRevenge
						                                     	? "Revenged and destroyed your {0}"
						                                     	: "Destroyed your {0}", IslandItemNameConverter.GetItemName(newsItem.AttackData.AttackedItem));
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}

				break;
			case NewsType.Steal:

				MidBackground.SetSprite(GeneralBackgroundSpriteName);

				Icon.SetSprite(StealSpriteName);
				DescriptionText.text = string.Format("Stole {0} from you!", FormatStealAmount(newsItem.StealData.StolenAmount));
				break;
			case NewsType.FriendFinishIsland:

				MidBackground.SetSprite(GeneralBackgroundSpriteName);

				Icon.SetSprite(FriendNewIslandSpriteName);
				DescriptionText.text = "Moved to a new island!";
				break;
			case NewsType.InviteFBFriend:

				MidBackground.SetSprite(GeneralBackgroundSpriteName);

				Icon.SetSprite(FriendInviteSpriteName);
				DescriptionText.text = "You received 20 spins for inviting!";
				break;
			// Promo entries set their own icon, text and background.
			case NewsType.PromoUse:

				MidBackground.SetSprite(GeneralBackgroundSpriteName);

				Icon.SetSprite(SystemSpriteName);
				DescriptionText.text = "Used your promo code!";
				break;
			case NewsType.AdminMessage:

				MidBackground.SetSprite(BlueBackgroundSpriteName);

				Icon.SetSprite(SystemSpriteName);
				DescriptionText.text = newsItem.StringData;

				MidBackground.SetSprite(BlueBackgroundSpriteName);

				break;
			default:
				throw new ArgumentOutOfRangeException();
		}

		DescriptionText.Commit();

		// Age in whole seconds from local time.
		TimeText.text = FormatSecondsAgo((int)(DateTime.Now - newsItem.LocalEventTime).TotalSeconds);
		TimeText.Commit();
	}

	private static string FormatSecondsAgo(int secondsAgo)
	{
		// Picks the largest unit below its next threshold and floors it: 59 gives "59s ago", 3700
		// "1h ago", 10 days "1w ago".
		var timeSpan = TimeSpan.FromSeconds(secondsAgo);
		string timeString;

		if (timeSpan.TotalMinutes < 1.0)
		{
			timeString = string.Format("{0}s",
			                           Mathf.FloorToInt((float) timeSpan.TotalSeconds));
		}
		else if (timeSpan.TotalHours < 1.0)
		{
			timeString = string.Format("{0}m",
			                           Mathf.FloorToInt((float) timeSpan.TotalMinutes));
		}
		else if (timeSpan.TotalDays < 1.0)
		{
			timeString = string.Format("{0}h",
			                           Mathf.FloorToInt((float) timeSpan.TotalHours));
		}
		else if (timeSpan.TotalDays < 7)
		{
			timeString = string.Format("{0}d",
			                           Mathf.FloorToInt((float) timeSpan.TotalDays));
		}
		else
		{
			timeString = string.Format("{0}w",
			                           Mathf.FloorToInt((float) (timeSpan.TotalDays/7)));
		}

		return string.Format("{0} ago", timeString);
	}

	private static string FormatStealAmount(int amount)
	{
		float newAmount;

		// Below a million the amount shows as whole thousands in the current culture: 2400 gives
		// "$2K", 999999 rounds to "$1,000K". From a million up, one decimal in millions: 2340000
		// gives "$2.3M".
		if (amount < 1000000)
		{
			newAmount = (float) amount/1000f;
			return String.Format("${0:N0}K", newAmount);
		}

		newAmount = (float) amount/1000000f;
		return String.Format("${0:N1}M", newAmount);
	}
	private void ShowIsland()
	{
		if (_player == null)
			return;

		// Only logs for now; no island opens.
		Debugger.Log("Disabled for now", Debugger.LogLevelType.Log);
	}

	public void OnTouch()
	{
		_isTouching = true;
		// Start of a possible tap; Update cancels it on drag or button release.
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

	private void Update()
	{
		if (!_isTouching)
		{
			return;
		}

		if (Input.GetMouseButtonUp(0))
		{
			_isTouching = false;
			return;
		}

		// Movement beyond 1 pixel turns the tap into a TopMenu drag.
		if ((Input.mousePosition - _startTouch).magnitude > 1f)
		{
			JellySingleton<TopMenu>.Instance.OnTouch();
			_isTouching = false;
		}
	}

}
