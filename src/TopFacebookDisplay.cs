/*
 * Fills the Facebook reward labels from login-response bonus values at Start. When the top menu
 * shows, it can swap in a not-connected or no-friends screen in place of the normal content. Init
 * hides both screens; Show checks login first, then friend scores, and tells the caller whether it
 * replaced the content.
 */
using UnityEngine;

using MideRel.Utils;

public class TopFacebookDisplay : JellySingleton<TopFacebookDisplay, TopFacebookDisplay>
{
	private const string SPIN_REWARD_TEXT = "Get {0} spins!";
	private const string STAR_REWARD_TEXT = "Get {0} stars!";
	private const string CASH_REWARD_TEXT = "Get ${0:n0}!";
	
	public GameObject NotConnectedScreen;
	public GameObject NoFriendsScreen;
	public exSpriteFont SpinAmount;
	public exSpriteFont SpinRewardText;
	public exSpriteFont CashRewardText;
	public exSpriteFont StarRewardText;
	public exSpriteFont BottleSpinLabel;
	
	public override void Init()
	{
		NotConnectedScreen.SetActive(false);
		NoFriendsScreen.SetActive(false);
	}

    private void Start()
    {
		SpinAmount.text = GameManager.Instance.InviteSpinBonusFormatted;
		SpinRewardText.text = string.Format(SPIN_REWARD_TEXT, LoginResponseContainer.LoginResponse.Variables.fb_connect_spin_bonus);
		// The star bonus is formatted with group separators before it goes into the {0}
		// placeholder, so 1500 appears as "1,500".
		StarRewardText.text = string.Format(STAR_REWARD_TEXT, LoginResponseContainer.LoginResponse.Variables.fb_connect_rank_point_bonus.ToString("N0"));
		CashRewardText.text = string.Format(CASH_REWARD_TEXT, LoginResponseContainer.LoginResponse.Variables.fb_connect_cash_bonus);
		BottleSpinLabel.text = LoginResponseContainer.LoginResponse.Variables.fb_connect_spin_bonus.ToString();
		
		SpinAmount.Commit();
		SpinRewardText.Commit();
		StarRewardText.Commit();
		CashRewardText.Commit();
		BottleSpinLabel.Commit();
    }
	
	// returns true if there is a custom content to display so the regularly displayed stuff from TopMenu.Show() should be skipped
	public bool Show()
	{
		if(!FacebookProxy.Instance.IsLoggedIn)
		{
			// Show does not wait for the switch coroutine to finish.
			StartCoroutine(TopMenu.Instance.SwitchContent(NotConnectedScreen));
			return true;
		}
		
		// A null or empty score array both count as having no friends.
		if(FacebookProxy.Instance.FriendsScores == null || FacebookProxy.Instance.FriendsScores.Length == 0)
		{
			StartCoroutine(TopMenu.Instance.SwitchContent(NoFriendsScreen));
			return true;
		}
		
		return false;
	}
}
