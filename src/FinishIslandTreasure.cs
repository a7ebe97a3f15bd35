/*
 * Runs the treasure chest reward shown after finishing an island. ShowChest activates the object
 * and rewinds the chest sequence; the chest then opens on touch release, or after AutoOpenTime
 * through AutoOpenChest, which also makes this object the only modal input target. OpenChest
 * blocks input, plays the sequence and schedules a sound at 2 seconds and the finish routine at 3
 * seconds. That routine plays the spin animation, copies spins from the latest player image to the
 * game manager and spin bar, waits for any queued wheel switch, restores menus, rewinds the
 * sequence, restores input and hides the object.
 */
using UnityEngine;
using System.Collections;
using MideRel;
using PirateKings.Input;

[RequireComponent(typeof(BoxCollider))]
public class FinishIslandTreasure: JellySingleton<FinishIslandTreasure, FinishIslandTreasure>, ITouchable {
	
	public GameObject ChestContainer;
	public SpinAnimation SpinAnimation;
	public ParticleSystem DisappearFx;
	
	public float AutoOpenTime = 2f;
	public float SpinSoundDelay;
	
	[HideInInspector]
	public bool IsPlaying;
	
	#region implemented abstract members of JellySingletonBase
	/// <summary>
	/// Both start hidden; ShowChest and OpenChest turn them back on.
	/// </summary>
	public override void Init ()
	{
		SpinAnimation.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}
	#endregion
	
	public void OnTouch() {
	}

	public void OnRelease() {
		OpenChest();
	}
	
	public void OpenChest() {
		// Cancels a pending auto-open so a touch during the AutoOpenTime wait does not open the
		// chest twice.
		CancelInvoke("OpenChest");
		SpinAnimation.gameObject.SetActive(true);
		
		// Input stays off until the end of the post-wheel-switch coroutine re-enables it.
		JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.SetInputMode(InputMode.None, false);
		JellySingletonHolder<TreasureChestSequence, TreasureChestSequence>.Instance.Sequence.Play();
		
		Invoke("PlaySoundEffect", 2);
		Invoke("FinishSequence", 3);
	}

	private void PlaySoundEffect()
	{
		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.ShopItemBuiltStar, false, 1);	
	}
	
	void FinishSequence() {
		StartCoroutine(FinishSequenceEnumerator());
	}
	
	IEnumerator FinishSequenceEnumerator() {
		StartCoroutine(SpinAnimation.Play());
		yield return new WaitForSeconds(SpinSoundDelay);
		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.WheelWinSpins, false, 1);		
		// Together with the first wait this totals the animation length: a 3 second animation with
		// a 1 second delay plays the sound at 1 and continues at 3.
		yield return new WaitForSeconds(SpinAnimation.GetAnimationLength() - SpinSoundDelay);
		// The spin count shown is the one reported in the client's latest player image.
		JellySingletonHolder<GameManager, GameManager>.Instance.Spins = JellySingletonHolder<ICKMClient, CKMClient>.Instance.LatestPlayerImage.Spins;
		JellySingletonHolder<SpinBar, SpinBar>.Instance.UpdateSpinsBarVisual(JellySingletonHolder<GameManager, GameManager>.Instance.Spins);
		JellySingletonHolder<AudioManager, AudioManager>.Instance.PlayFX(AudioManager.SoundFXType.SpinBarFill, false, 1);
		yield return new WaitForSeconds(1.5f);

		FinishSequenceEnumeratorPostWheelSwitch();
	}
	
	void FinishSequenceEnumeratorPostWheelSwitch() {
		StartCoroutine(FinishSequenceEnumeratorPostWheelSwitchCoro());
	}

	IEnumerator FinishSequenceEnumeratorPostWheelSwitchCoro() {
		if (JellySingletonHolder<IWheel, Wheel>.Instance.HasQueuedWheelSwitch)
		{
			bool doneWheelSwitch = false;
			var switchAnimationPromise = JellySingletonHolder<IWheel, Wheel>.Instance.PlayQueuedWheelSwitchAnimation();
			// The callback flips the flag on any outcome, and the loop below polls it once per
			// frame.
			switchAnimationPromise.WhenAnyResult(() => doneWheelSwitch = true);

			while (!doneWheelSwitch)
			{
				yield return null;
			}
		}

		JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowSideMenu();
		JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowTopRightMenu();

		// At level 2 the rating popup replaces the navigation buttons.
		if (JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.CurrentLevel == 2)
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowMessagePopup(MessagePopup.PopupType.Rating);
		}
		else
		{
			JellySingletonHolder<GUIManager, GUIManager>.Instance.ShowNavigationButtons();
		}

		JellySingletonHolder<IslandManager, IslandManager>.Instance.PlayerIsland.ResetFlagPosition();
		JellySingletonHolder<GUIManager, GUIManager>.Instance.TryShowingMaxCapIcon();
		DisappearFx.Play(true);
		
		// The short wait lets DisappearFx start before the chest is hidden.
		yield return new WaitForSeconds(0.3f);
		ChestContainer.SetActive(false);
		
		JellySingletonHolder<TreasureChestSequence, TreasureChestSequence>.Instance.Sequence.Stop();
		JellySingletonHolder<TreasureChestSequence, TreasureChestSequence>.Instance.Sequence.RunningTime = 0;
		
		yield return new WaitForSeconds(0.50f);	
		
		JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.SetInputMode(InputMode.All, false);
		JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.ClearModal();
		
		// Deactivating stops this coroutine from resuming later, but the lines below still run now
		// because no yield follows.
		gameObject.SetActive(false);

		JellySingletonHolder<CompletedIslandsTutorial, CompletedIslandsTutorial>.Instance.TryStartingIslandsTutorial();
		IsPlaying = false;
	}
	
	public void ShowChest() {
		gameObject.SetActive(true);
		ChestContainer.SetActive(true);
		JellySingletonHolder<TreasureChestSequence, TreasureChestSequence>.Instance.Sequence.Stop();
		JellySingletonHolder<TreasureChestSequence, TreasureChestSequence>.Instance.Sequence.RunningTime = 0;
	}
	
	public void AutoOpenChest() {
		Invoke("OpenChest", AutoOpenTime);
		JellySingletonHolder<LegacyInputManager, LegacyInputManager>.Instance.SetModal(new GameObject[] {this.gameObject});
	}
}
