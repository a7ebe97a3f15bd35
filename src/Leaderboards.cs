/*
 * Builds and drives the leaderboard screen inside the shared top menu. It keeps a friends list and
 * a global list of SimplePlayer entries, each rendered by its own ListItemContainer2 under a
 * separate holder object. Start creates both holders and then hides the screen, so Show or ShowBar
 * must run before anything is visible. UpdateUserInLeaderBoard merges the current player's live
 * score into both lists, re-sorts them and repopulates the containers, recording the player's
 * 1-based places that Hide reports to analytics. The title sprite is moved between the two holders
 * when the view changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MideRel.Utils;

public class Leaderboards : JellySingleton<Leaderboards,Leaderboards>, ITopMenuContent {
	
	#region Inspector Variables
	public TopButton FriendsButton;
	public Scrollbar FriendsScrollbar;
	public TopButton GlobalButton;
	public Scrollbar GlobalScrollbar;
	public ScoreItem ScoreItemPrefab;
	public tk2dSprite TitleSprite;
	public GameObject TopBar;
	public GameObject TopIcon;
	public Transform ButtonsContainer;
	#endregion
	
	#region Private Variables
	/// <summary>
	/// Sorted arrays that both the containers and UpdateUserInLeaderBoard work on; they are stored
	/// by reference, not copied.
	/// </summary>
	private SimplePlayer[]					_friendList;
	private ListItemContainer2				_friendsContainer;
	private GameObject						_friendsHolder;
	private ListItemContainer2				_globalContainer;
	private GameObject						_globalHolder;
	private SimplePlayer[]					_globalList;
	private bool 							_hideInitialized;
	private Vector3 						_originalTitleLocalPos;
	private bool							_viewingDefaultLeaderBoardScreen;
	private tk2dSprite						_iconSprite;
	/// <summary>
	/// 1-based rank of the current player, or -1 when the player is not in the global list.
	/// </summary>
	private int                             _playerPlaceInGlobalLeaderboards = -1;
	private int                             _playerPlaceInFriendsLeaderboards = -1;
	private bool                            _seenAllLists;
    #endregion

    #region Public Members

    public Vector3 ContentOffset = new Vector3(15f,0f,0f);
    public Vector3 ContentOffsetWeb = new Vector3(-5f,0f,0f);
	public string FriendsTitleSprite = "leaderboard_top_friends_headline";
	public string GlobalTitleSprite = "leaderboard_top_players_headline";
	
	public Vector3 ButtonsContainerWebPosition = new Vector3(231.6909f, -62.44922f, 0f);
	public Vector3 TrophyContainerWebPosition = new Vector3(-301.9697f, -81.50244f, 0f);
	public Vector2 TrophyWebScale = new Vector2(1.2f, 1.2f);
	
	/// <summary>
	/// Reads -1 until UpdateUserInLeaderBoard finds the player in the global list.
	/// </summary>
	public int PlayersPlaceInGlobalLeaderboards {
		get { return _playerPlaceInGlobalLeaderboards; } }

	public int PlayersPlaceInFriendsLeaderboards {
		get { return _playerPlaceInFriendsLeaderboards; } }

	#endregion
	#region Show Hide

	/// <summary>
	/// When logged in to Facebook it opens on the friends list without waiting for the menu
	/// animation; otherwise it opens the global list, waits for the menu to finish, then runs the
	/// tutorial hint.
	/// </summary>
	public IEnumerator Show() {
		UpdateUserInLeaderBoard();
		gameObject.SetActive(true);
		JellySingletonHolder<TopMenu, TopMenu>.Instance.gameObject.SetActive(true);
		TopBar.SetActive(true);
		TitleSprite.gameObject.SetActive(true);
		JellySingletonHolder<TopMenu,TopMenu>.Instance.PinCloseToTop();
		if(FacebookProxy.Instance.IsLoggedIn) {
			_seenAllLists = false;
			_viewingDefaultLeaderBoardScreen = true;
		
			FriendsButton.IsPushed = true;
			GlobalButton.IsPushed = false;


			StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.Show(this, _friendsContainer.gameObject, true, null, false));
			ShowFriends();

			_viewingDefaultLeaderBoardScreen = false;
		} else {
			// Only the global list can be shown here, so the analytics flag counts every list as
			// seen.
			_seenAllLists = true;
			_globalHolder.SetActive(true);
			Reset();
			yield return StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.Show(this, _globalContainer.gameObject, true, null, false));

		    if(TutorialManager.Instance != null) {
		        TutorialManager.Instance.ShowClickLeaderboardAnimation();
		    }
		}

	}

    /// <summary>
    /// The first call comes from Start, so analytics and the tutorial callback are skipped until
    /// the screen has actually been set up once.
    /// </summary>
    public void Hide()
    {
        if (_hideInitialized) {
          	AnalyticsManager.LogLeaderboardClose(_playerPlaceInGlobalLeaderboards, _playerPlaceInFriendsLeaderboards, _seenAllLists);
        	if (TutorialManager.Instance != null) {
            	TutorialManager.Instance.OnCloseLeaderboard();
        	}
        }
        _hideInitialized = true;

        OtherPlayerIslandManager.Instance.ReturnToWheel();

		TitleSprite.gameObject.SetActive(false);
		if(FriendsScrollbar != null) {
			FriendsScrollbar.gameObject.SetActive(false);
		}

		if(GlobalScrollbar != null) {
			GlobalScrollbar.gameObject.SetActive(false);
		}

		_friendsHolder.SetActive(false);
		_globalHolder.SetActive(false);
		gameObject.SetActive(false);
		TopBar.SetActive(false);
	}

	/// <summary>
	/// Selects the global tab and title; it is used on the paths that open the global list.
	/// </summary>
	public void Reset() {
		TitleSprite.SetSprite(GlobalTitleSprite);
		FriendsButton.IsPushed = false;
		GlobalButton.IsPushed = true;
	}

	#endregion

	/// <summary>
	/// Takes the active container (global if its object is active, otherwise friends) and returns a
	/// point 0.6 item heights below the second active row, skipping the first one. For example, if
	/// rows 3, 4 and 5 are active, row 4 is used. Vector3.one * 5000 is the result when there are
	/// no rows or fewer than two active ones.
	/// </summary>
	public Vector3 GetFirstVisiblePlayerPosition() {
		var activeContainer = _globalContainer.gameObject.activeSelf ? _globalContainer : _friendsContainer;
		if(activeContainer == null || activeContainer.ListItems == null || activeContainer.ListItems.Count == 0) {
			return Vector3.one * 5000;
		}
		bool atTop = false;
		foreach(ListItemBase item in activeContainer.ListItems) {
			if(item.gameObject.activeSelf) {
				if(atTop) {
					return item.transform.position + item.ItemHeight * .6f * Vector3.down;
				} else {
					atTop = true;
				}
			}
		}
		return Vector3.one * 5000;
	}

	#region MonoBehaviour Methods
	void Start() {

		_iconSprite = TopIcon.GetComponent<tk2dSprite>();
	    _hideInitialized = false;

		// Instantiate holders
		_friendsHolder = new GameObject("Friends");
		_globalHolder = new GameObject("Global");
		_friendsHolder.transform.parent = transform;
		_globalHolder.transform.parent = transform;
		_friendsContainer = _friendsHolder.AddComponent<ListItemContainer2>();
		_globalContainer = _globalHolder.AddComponent<ListItemContainer2>();

		InitializeScrollBar();

		// Containers are given the scroll top relative to this object, a bottom limit 25 units
		// above the menu's bottom, and the fold's half-height, which the menu also uses as the
		// fade-out band.
		_friendsContainer.Init(JellySingletonHolder<TopMenu, TopMenu>.Instance.Scroll.position.y-transform.position.y,
		                       JellySingletonHolder<TopMenu,TopMenu>.Instance.BottomYPosition-25,JellySingletonHolder<TopMenu,TopMenu>.Instance.ScrollFold.Bounds.extents.y);

		_globalContainer.Init(JellySingletonHolder<TopMenu, TopMenu>.Instance.Scroll.position.y-transform.position.y,
		                      JellySingletonHolder<TopMenu,TopMenu>.Instance.BottomYPosition-25,JellySingletonHolder<TopMenu,TopMenu>.Instance.ScrollFold.Bounds.extents.y);		
		
		_friendsHolder.transform.localPosition = _globalHolder.transform.localPosition = new Vector3(0, 0f, 0f) + ContentOffset;

		// Subtracting ContentOffset cancels the holder's own offset, so ChangeTitle can restore
		// this local position under either holder and the title lands where it started relative to
		// this object.
		_originalTitleLocalPos = TitleSprite.transform.localPosition - ContentOffset;
		TitleSprite.transform.parent = _globalHolder.transform;
		// Starts the screen hidden; this is the call that sets _hideInitialized.
		Hide();
	}	

	/// <summary>
	/// Removes both scrollbar objects; Hide later checks them for null before touching them.
	/// </summary>
	private void InitializeScrollBar()
	{
		Destroy(FriendsScrollbar.gameObject);
		Destroy(GlobalScrollbar.gameObject);
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Requires UpdateGlobalLeaderboards to have supplied _globalList first. In the scan, the first
	/// entry that matches the player receives the live RankPoints. Starting from the player's own
	/// score, the last entry whose points are at or below the running minimum is also tracked. For
	/// example, with the player at 50 and points [100, 80, 40, 40], index 3 is tracked. If the
	/// player is not listed, that lowest entry is replaced by the player; if no entry is at or
	/// below 50, the list is left unchanged.
	/// </summary>
	public void UpdateUserInLeaderBoard()
	{
		SimplePlayer userInLb = null;
		bool foundUser = false;
		GUIManager.Instance.UpdateStars();
		SimplePlayer smallest = GameManager.Instance.PlayerMetadata;	
		int smallestPos = 0;
		for(int i = 0; i < _globalList.Length; i++) {
			SimplePlayer pm = _globalList[i];
			if(!foundUser && IsCurrentPlayer(pm)) {
				foundUser = true;
				userInLb = pm;
				pm.RankPoints = GameManager.Instance.PlayerMetadata.RankPoints;
			} if (pm.RankPoints <= smallest.RankPoints) {
				smallest = pm;
				smallestPos = i;
			}
		}

		if(foundUser) {
			System.Array.Sort(_globalList);
			UpdateGlobalLeaderboards(_globalList, false);
		} else if(GameManager.Instance.PlayerMetadata != smallest){
			_globalList[smallestPos] = GameManager.Instance.PlayerMetadata;
			System.Array.Sort(_globalList);
			UpdateGlobalLeaderboards(_globalList, false);
		}

		if(userInLb == null) {
			userInLb = GameManager.Instance.PlayerMetadata;
		}

		// Place is the 1-based index after sorting, or -1 when the player did not make the list.
		_playerPlaceInGlobalLeaderboards = -1;
		if(userInLb != null && _globalList.Contains(userInLb)) {
			int position = ((IList<SimplePlayer>) _globalList).IndexOf(userInLb) + 1;
		    _playerPlaceInGlobalLeaderboards = position;
		}

		foundUser = false;
		if(_friendList != null) {
			// Friends are matched only by a nonzero FBID. The player's stored avatar, flag and
			// points are copied onto the match. The place is the match's index + 1 in the list as
			// sorted at that moment; when there is no match, the previous value is kept.
			System.Array.Sort(_friendList);
			for(int i = 0; i < _friendList.Length; i++) {
				SimplePlayer pm = _friendList[i];
				if(GameManager.Instance.PlayerMetadata.FBID != 0 && pm.FBID == GameManager.Instance.PlayerMetadata.FBID) {
					pm.RankPoints = GameManager.Instance.PlayerMetadata.RankPoints;
					pm.Avatar = GameManager.Instance.PlayerMetadata.Avatar;
					pm.Flag = GameManager.Instance.PlayerMetadata.Flag;
					pm.PlayerType = SimplePlayer.SimplePlayerType.Me;
					foundUser = true;
					_playerPlaceInFriendsLeaderboards = i + 1;
					break;
				}
			}
			if(foundUser) {
				System.Array.Sort(_friendList);
				UpdateFriendsLeaderboards(_friendList, false);	
			}
		}

	}

	/// <summary>
	/// Logged-in players match on FBID alone; guests match only when name, avatar and flag are all
	/// equal.
	/// </summary>
	private bool IsCurrentPlayer(SimplePlayer player) {
		SimplePlayer metadata = GameManager.Instance.PlayerMetadata;
		if(FacebookProxy.Instance.IsLoggedIn) {
			return player.FBID.Equals(metadata.FBID);
		}
		return player.Name.Equals(metadata.Name) && player.Avatar.Equals(metadata.Avatar) && player.Flag.Equals(metadata.Flag);
	}

	/// <summary>
	/// Every entry is marked Random, including the current player's, so global rows carry no Me
	/// marking. A null array is stored as is.
	/// </summary>
	public void UpdateGlobalLeaderboards(SimplePlayer[] newLeaderboard, bool replace) {
		if(newLeaderboard != null) {
			foreach(SimplePlayer pm in newLeaderboard) {
				pm.PlayerType = SimplePlayer.SimplePlayerType.Random;
			}
		}
		_globalList = newLeaderboard;
		_globalContainer.PopulateListItems(ScoreItemPrefab, newLeaderboard, false, null, null, false);
	}
	
	/// <summary>
	/// A null argument leaves the previous friends list in place. With addSelf, the list is copied
	/// into an array one longer, the player's metadata goes in the last slot, and the array is then
	/// sorted. Rows are rebuilt with GUIManager's invite items appended after the friends.
	/// </summary>
	public void UpdateFriendsLeaderboards(SimplePlayer[] newLeaderboard, bool replaceItems, bool addSelf = false) {
		if(newLeaderboard == null) {
			return;
		}
		if(addSelf) { 
			_friendList = new SimplePlayer[newLeaderboard.Length+1];
			newLeaderboard.CopyTo(_friendList, 0);
			_friendList[_friendList.Length-1] = GameManager.Instance.PlayerMetadata;
			System.Array.Sort(_friendList);
		} else {
			_friendList = newLeaderboard;
		}
		foreach(SimplePlayer pm in _friendList) {
			if(GameManager.Instance.PlayerMetadata.FBID != 0 && pm.FBID == GameManager.Instance.PlayerMetadata.FBID) {
				pm.PlayerType = SimplePlayer.SimplePlayerType.Me;
			} else {
				pm.PlayerType = SimplePlayer.SimplePlayerType.Friend;
			}
		}
		_friendsContainer.PopulateListItems(ScoreItemPrefab, _friendList, false, GUIManager.Instance.InviteListPrefab, GUIManager.Instance.InviteFriendItems, false);
	}

    #endregion

    #region Top Menu Content

	/// <summary>
	/// Opens on the global list like the guest path of Show, but without refreshing the player's
	/// rank or running the tutorial hint.
	/// </summary>
	public IEnumerator ShowBar() {	
		gameObject.SetActive(true);
		JellySingletonHolder<TopMenu, TopMenu>.Instance.gameObject.SetActive(true);
		_globalHolder.SetActive(true);
		TopBar.SetActive(true);
		TitleSprite.gameObject.SetActive(true);
		
		Reset();
		yield return StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.Show(this, _globalContainer.gameObject, true, null, false));
	}

	public void Unpress() {
		FriendsButton.IsPushed = GlobalButton.IsPushed = false;
	}
	

	/// <summary>
	/// If the Facebook display takes over (its Show returns true), the title is hidden and the
	/// friends content is not switched in.
	/// </summary>
	private void ShowFriends() {
		if (JellySingletonHolder<TopFacebookDisplay, TopFacebookDisplay>.Instance.Show()) {
			TitleSprite.gameObject.SetActive(false);
			return;
		}
        StartCoroutine(ChangeTitle(FriendsTitleSprite, _friendsHolder.transform));
		StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.SwitchContent(_friendsContainer.gameObject)); 

	}
	
	private void ShowTopPlayers() {
		// Hide reports this flag, so opening the global view marks both lists as seen.
		_seenAllLists = true;
		StartCoroutine(ChangeTitle(GlobalTitleSprite, _globalHolder.transform));
		StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.SwitchContent(_globalContainer.gameObject)); 
	}

	/// <summary>
	/// When content is already open, the swap waits one SwitchContentTime so the new title appears
	/// with the new list rather than over the old one.
	/// </summary>
	private IEnumerator ChangeTitle(string newTitle, Transform newParent) {
		if(JellySingletonHolder<TopMenu, TopMenu>.Instance.IsContentOpen) {
			yield return new WaitForSeconds(JellySingletonHolder<TopMenu, TopMenu>.Instance.SwitchContentTime);	
		}
		TitleSprite.gameObject.SetActive(true);
		TitleSprite.SetSprite(newTitle);
		TitleSprite.transform.parent = newParent;
		TitleSprite.transform.localPosition = _originalTitleLocalPos;
	}

	public override void Init() {
		
	}
	#endregion
}
