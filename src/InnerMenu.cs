/*
 * Runs a side panel with settings and profile views. Once the game manager is initialized, it
 * shifts those views left by half the target width, handles the Android close request and fills
 * the avatar from player metadata. Close slides the side menu's tween back to zero with input
 * disabled. When the tween finishes, it hides the objects and restores GUI-only input.
 * InstantClose skips the animation.
 */
using PirateKings.Input;
using System.Collections;
using UnityEngine;

public class InnerMenu : JellySingleton<InnerMenu, InnerMenu>, ITouchable
{
	public GameObject Settings;

	public Profile Profile;

	public PlayerAvatar PlayerAvatar;

	public GameObject BarExtension;

	private MoveTween _moveTween;

	private void Start()
	{
		if (JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
		{
			// Close and OnTweenComplete rely on this tween, which is assigned only when the game
			// manager reports init.
			_moveTween = JellySingletonHolder<SideMenu, SideMenu>.Instance.GetComponent<MoveTween>();
			Settings.transform.position += Vector3.left * JellySingletonHolder<CameraResolutionManager, CameraResolutionManager>.Instance.TargetSizeDelta.x / 2f;
			Profile.transform.position += Vector3.left * JellySingletonHolder<CameraResolutionManager, CameraResolutionManager>.Instance.TargetSizeDelta.x / 2f;
			JellySingletonHolder<AndroidInputManager, AndroidInputManager>.Instance.OnCloseMenu += OnCloseEvent;
			PlayerAvatar.SetProfile(JellySingletonHolder<GameManager, GameManager>.Instance.PlayerMetadata, false, false, true);
			Object.Destroy(BarExtension);
			BarExtension = null;
		}
	}

	private bool OnCloseEvent()
	{
		// Returning false leaves the close request unhandled when the left menu is already shut;
		// true means it was consumed.
		if (!JellySingletonHolder<SideMenu, SideMenu>.Instance.LeftMenuIsOpen)
		{
			return false;
		}
		StartCoroutine(Close());
		return true;
	}

	public void OnTouch()
	{
		StartCoroutine(Close());
	}

	public void OnRelease()
	{
	}

	private void OnTweenComplete()
	{
		// The callback is cleared because the tween belongs to the shared SideMenu, so later
		// tweens would otherwise re-run this.
		_moveTween.OnTweenComplete = null;
		DisableObjects();
		JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.SetInputMode(PirateKings.Input.InputMode.GuiOnly, false);
	}

	private void DisableObjects()
	{
		Settings.SetActive(false);
		Profile.gameObject.SetActive(false);
		base.gameObject.SetActive(false);
	}

	public IEnumerator Close()
	{
		if (Profile.EditorWasOpened)
		{
			Profile.CancelEditor();
		}
		_moveTween.OnTweenComplete = OnTweenComplete;
		((Vector3JellyTween)_moveTween).Play(Vector3.zero, 0.5f, Easing.EaseType.EaseOutQuint, 0f, true);
		// Input stays off for the 0.5-second slide until OnTweenComplete sets GuiOnly again.
		JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.SetInputMode(PirateKings.Input.InputMode.None, false);
		JellySingletonHolder<StatisticsCamera, StatisticsCamera>.Instance.Hide();
		JellySingletonHolder<SideMenu, SideMenu>.Instance.LeftMenuIsOpen = false;
		yield return new WaitForSeconds(0.3f);
	}

	public void InstantClose()
	{
		if (Profile.EditorWasOpened)
		{
			Profile.CancelEditor();
		}
		JellySingletonHolder<StatisticsCamera, StatisticsCamera>.Instance.Hide();
		JellySingletonHolder<SideMenu, SideMenu>.Instance.LeftMenuIsOpen = false;
		DisableObjects();
	}

	public override void Init()
	{
	}
}
