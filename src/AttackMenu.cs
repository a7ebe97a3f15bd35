/*
 * Drives the attack target menu, which shows a revenge list and a friends list as two holders
 * inside the shared TopMenu scroll area. Start sizes both list containers from the TopMenu scroll
 * geometry and then hides the menu. Show reactivates it and hands RevengeHolder to TopMenu, so
 * revenge is the first content seen. UpdateRevengeList builds the revenge rows through one
 * ItemListFilter, copies the revenge entries' ExtraData onto the login friend scores and rebuilds
 * the friend rows through the second filter. ShowFriends and ShowRevenge clear the relevant filter
 * before asking TopMenu to switch content.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AttackMenu : JellySingleton<AttackMenu, AttackMenu>, ITopMenuContent {
	public const float HeaderHeight = 0f;

	public AttackItem AttackItemPrefab;
	public PlayerAvatar Avatar;
	public TopButton FriendsButton, RevengeButton;
	public exSpriteFont TargetName;
	public tk2dSprite TitleSprite;
	public Vector3 ContentOffset = new Vector3(10f, 0f, 0f);
	public Vector3 ContentOffsetWeb = new Vector3(7f, 0f, 0f);
	public string FriendsTitleSprite = "attack_seq_friends to attack";
	public string RevengeTitleSprite = "attack_seq_people to revenge";
	public Vector2 TitleWebScale = new Vector2(1.3f, 1.3f);
	public GameObject TopBar;
	
	public Scrollbar FriendsScrollbar, RevengeScrollbar;

	public Vector3 ButtonsContainerWebPosition = new Vector3(231.6909f, -62.44922f, 0f);
	public Transform ButtonsContainer;
	public Vector3 AvatarContainerWebPosition = new Vector3(-316.5503f, -77.85693f, 0f);
	public Transform AvatarContainer;
	public Vector3 AvatarWebScale = new Vector3(24f, 24f, 24f);

	[SerializeField] private GameObject FriendsHolder;
	[SerializeField] private GameObject RevengeHolder;
	private Vector3 _originalTitleLocalPos;
	
	[SerializeField] private ListItemContainer2 _friendsContainer;
	[SerializeField] private ListItemContainer2 _revengeContainer;

	[SerializeField] private ItemListFilter _friendsFilter, _revengeFilter;
	[SerializeField] private TextInput _friendsFilterText, _revengeFilterText;

	/// <summary>
	/// Everything is activated and the title reset to the revenge sprite before TopMenu.Show runs,
	/// because that call is given RevengeHolder as the content to display.
	/// </summary>
	public IEnumerator Show() {
		TitleSprite.gameObject.SetActive(true);
		JellySingletonHolder<TopMenu, TopMenu>.Instance.gameObject.SetActive(true);
		this.gameObject.SetActive(true);
		RevengeHolder.SetActive(true);
		TopBar.SetActive(true);
		Reset();
		yield return StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.Show(this, RevengeHolder));
	}

	public void Hide() {
		TitleSprite.gameObject.SetActive(false);
		FriendsHolder.SetActive(false);
		RevengeHolder.SetActive(false);
		gameObject.SetActive(false);
		TopBar.SetActive(false);
	}

	/// <summary>
	/// Only the title and the two tab buttons are reset; list contents and filter text are left as
	/// they are.
	/// </summary>
	public void Reset() {
		TitleSprite.SetSprite(RevengeTitleSprite);
		FriendsButton.IsPushed = false;
		RevengeButton.IsPushed = false;
	}

	/// <summary>
	/// While GameManager is not initialised the whole setup is skipped, so the containers are not
	/// initialised and the menu is not hidden here.
	/// </summary>
	private void Start() {
		if(!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit) {
			return;
		}

		// yPos is the vertical distance from this menu to the TopMenu scroll transform, and the
		// padding is TopMenu's bottom position raised by 25 units; both containers get these
		// values plus the ScrollFold half-height.
		float yPos = (JellySingletonHolder<TopMenu, TopMenu>.Instance.Scroll.position - transform.position).y;
		float topBottomPadding = JellySingletonHolder<TopMenu, TopMenu>.Instance.BottomYPosition - 25f;

		_friendsContainer.Init(yPos, topBottomPadding, JellySingletonHolder<TopMenu, TopMenu>.Instance.ScrollFold.Bounds.extents.y, true);
		_revengeContainer.Init(yPos, topBottomPadding, JellySingletonHolder<TopMenu, TopMenu>.Instance.ScrollFold.Bounds.extents.y, true);

		// Both holders sit at the same local position, so switching tabs swaps them in place.
		Vector3 pos = Vector3.zero + ContentOffset;
		RevengeHolder.transform.localPosition = pos;
		FriendsHolder.transform.localPosition = pos;

		_originalTitleLocalPos = TitleSprite.transform.localPosition;

		Hide();
	}

	/// <summary>
	/// The random player always takes index 0 and the revenge entries follow in order; for example,
	/// three revenge players give the four-element array [random, r0, r1, r2]. The player objects
	/// themselves are retagged, so the new type is seen by anything else holding them.
	/// </summary>
	public void UpdateRevengeList(SimplePlayer randomPlayer, SimplePlayer[] revengeList) {
		randomPlayer.PlayerType = SimplePlayer.SimplePlayerType.Random;
		SimplePlayer[] combinedPlayers = new SimplePlayer[revengeList.Length + 1];
		combinedPlayers[0] = randomPlayer;
		for (int i = 0; i < revengeList.Length; i++) {
			SimplePlayer p = revengeList[i];
			p.PlayerType = SimplePlayer.SimplePlayerType.Revenge;
			combinedPlayers[i + 1] = p;
		}

		_revengeFilter.Initialize(_revengeContainer, AttackItemPrefab, combinedPlayers, _revengeFilterText);
		
		// Friend rows already built under FriendsHolder are given the new combined list; children
		// without an AttackItem are skipped.
		for(int i = 0; i < FriendsHolder.transform.childCount; ++i) {
			AttackItem it = FriendsHolder.transform.GetChild(i).GetComponent<AttackItem>();
			if(it == null) {
				continue;
			}
			it.OnRevengeListUpdate(combinedPlayers);
		}

		InitializeScrollBar();
		// Receives only the revenge entries, not the random player.
		SyncFriendListFromRevengeList(revengeList);
	}

	/// <summary>
	/// Keyed by FBID; when two players share an FBID the later one in the array wins.
	/// </summary>
	private Dictionary<long, SimplePlayer> GetPlayerListAsDict(SimplePlayer[] players) {
		Dictionary<long, SimplePlayer> dict = new Dictionary<long, SimplePlayer>();
		
		foreach(SimplePlayer player in players) {
			dict[player.FBID] = player;
		}
		
		return dict;
	}

	/// <summary>
	/// Copies the extra data of the revenge list entries onto the matching friend list entries.
	/// </summary>
	/// <param name="revengeList">Revenge list.</param>
	private void SyncFriendListFromRevengeList(SimplePlayer[] revengeList) {
		// Without login friend scores there is nothing to sync, and the friends list is left
		// untouched.
		if(LoginResponseContainer.LoginResponse.FriendScores == null) {
			return;
		}

		SimplePlayer[] syncedFriendList = LoginResponseContainer.LoginResponse.FriendScores;
		Dictionary<long, SimplePlayer> revengeListDict = GetPlayerListAsDict(revengeList);
		Dictionary<long, SimplePlayer> friendListDict = GetPlayerListAsDict(syncedFriendList);
		
		// Friends absent from the revenge list get their ExtraData cleared, so each friend's
		// ExtraData reflects only the current revenge list.
		foreach(KeyValuePair<long, SimplePlayer> it in friendListDict) {
			long key = it.Key;
			SimplePlayer player = it.Value;
			if(!revengeListDict.ContainsKey(key)) {
				player.ExtraData = string.Empty;
				continue;
			}
			player.ExtraData = revengeListDict[key].ExtraData;
		}
		
		// The dictionary values are the same objects as the login array, so the edits above land
		// in that array before it is rebuilt into the friends container.
		UpdateFriendsList(syncedFriendList, replace:true);
	}

	/// <summary>
	/// Each player is tagged Friend even when replace is false, but only replace rebuilds the rows,
	/// passing GUIManager's invite prefab and invite items as the list's bottom entries.
	/// </summary>
	public void UpdateFriendsList(SimplePlayer[] friendsList, bool replace) {
		if(friendsList == null) {
			return;
		}
		
		foreach(SimplePlayer p in friendsList) {
			p.PlayerType = SimplePlayer.SimplePlayerType.Friend;
		}

		if(replace) {
			_friendsFilter.Initialize(_friendsContainer,
			                          AttackItemPrefab,
			                          friendsList, 
			                          _friendsFilterText, 
			                          JellySingletonHolder<GUIManager, GUIManager>.Instance.InviteListPrefab,
			                          JellySingletonHolder<GUIManager, GUIManager>.Instance.InviteFriendItems);
		}
	}

	public void ShowTarget(SimplePlayer target) {
		TargetName.text = target.Name;
		TargetName.Commit();
		Avatar.SetProfile(target);
	}

	/// <summary>
	/// When TopFacebookDisplay.Show returns true, the menu does not switch to the friends list.
	/// </summary>
	private void ShowFriends() {
		AnalyticsManager.LogAttackOpenedFriends();
		if(JellySingletonHolder<TopFacebookDisplay, TopFacebookDisplay>.Instance.Show()) {
			return;
		}
		
		// Clearing the filter repopulates the full list before it becomes visible.
		_friendsFilter.ClearFilter();
		
		StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.SwitchContent(FriendsHolder));
	}

	private void ShowRevenge() {
		AnalyticsManager.LogAttackOpenedRevenge();
		_revengeFilter.ClearFilter();
		
		StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.SwitchContent(RevengeHolder));
	}

	/// <summary>
	/// Destroys any assigned scrollbar objects and drops both references, so later calls have
	/// nothing left to destroy.
	/// </summary>
	private void InitializeScrollBar() {
		if(FriendsScrollbar != null) {
			Destroy(FriendsScrollbar.gameObject);
		}
		if(RevengeScrollbar != null) {
			Destroy(RevengeScrollbar.gameObject);
		}
		
		FriendsScrollbar = null;
		RevengeScrollbar = null;
	}

	public override void Init() {}
}
