using UnityEngine;
using System.Collections;

/// <summary>
/// Top menu content showing the rival whose cash can be stolen; labels are filled from the latest
/// player image on each Show.
/// </summary>
public class StealMenu : JellySingleton<StealMenu, StealMenu>, ITopMenuContent
{
	public exSpriteFont	PlayerName;
	public exSpriteFont Cash;
	public GameObject TopBar;
	public float TopBarWebPositionX = -105f;
	
	public IEnumerator Show()
	{
		// The top menu is activated before this content so its Show coroutine can run on an active
		// object.
		JellySingletonHolder<TopMenu, TopMenu>.Instance.gameObject.SetActive(true);
		gameObject.SetActive(true);
		
		PlayerName.text = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.CashKing.Name;
		PlayerName.Commit();
		PlayerName.gameObject.SetActive(true);
		
		Cash.text = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.CashKingCash.ToString("N0");
		Cash.Commit();
		Cash.gameObject.SetActive(true);

		TopBar.SetActive(true);
		
		Reset();
		
		// Completes only when the top menu's Show coroutine finishes, with this screen passed as
		// its content. Only the top bar shows, pinned until the steal unpins it.
		yield return StartCoroutine(JellySingletonHolder<TopMenu, TopMenu>.Instance.Show(this, null, true, null, true));
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
		
		PlayerName.gameObject.SetActive(false);
		Cash.gameObject.SetActive(false);
		TopBar.SetActive(false);
		
		// Hiding also resets the rival avatar's state, so the next Show starts from a fresh
		// avatar.
		JellySingletonHolder<StealCashKingAvatar, StealCashKingAvatar>.Instance.ResetState();
	}
	
	public void Reset()
	{
	}
	
	public override void Init()
	{
	}
}
