/*
 * Plays one looping music track and sound effects through three audio sources: the music source on
 * this object, plus two child sources that Start creates, one for overlapping one-shots and one
 * for a single looping effect. Music and effect levels are held in MusicVolume and AudioVolume.
 * They change through the two GUI volume sliders, through SetVolumes and through a timed fade, and
 * are saved when a slider is released. Effects are chosen by SoundFXType, whose numeric value is
 * an index into the SoundFX clip array. PlayFX does nothing until Start has finished, because the
 * child sources exist only after it.
 */
using System.Collections;
using System.Collections.Generic;
using Smackware.Promises;
using UnityEngine;

[RequireComponent( typeof( AudioSource ) )]
public class AudioManager : JellySingleton<AudioManager, AudioManager>
{
	/// <summary>
	/// Each value is the index of its clip in SoundFX, so the numbers must match the array order. A
	/// value with no slot, or with a null slot, is skipped silently by PlayFX. Values carry
	/// explicit numbers, so reordering lines leaves the indices unchanged, while changing a number
	/// points it at another clip.
	/// </summary>
	public enum SoundFXType
	{
		// autowheel
		WheelButtonPress = 0,
		WheelSpinLoop = 1,
		WheelSpinEnd = 2,
		WheelWinCashSmall = 3,
		WheelWinSpins = 4,
		WheelWinSteal = 5,
		WheelWinAttack = 6,
		WheelWinShield = 7,

		//attack cannon
		AttackCannonShoot = 8,
		AttackCannonWhistle = 9,
		AttackBoom = 10,
		AttackShieldCrack = 11,

		// daily spin
		DailyReelSpin = 12,
		DailyReelStop = 13,
		DailyCashFlow = 14,
		DailyLeverPull = 15,

		// shop
		ShopBuild = 16,
		ShopItemBuiltStar = 17,
		ShopItemBuy = 18,
		StarGain = 19,
		UIClick = 20,
		Transition = 21,
		WaterSplash = 22,
		TreasureJump = 23,
		TreasureHit = 24,
		ShieldGainSuccess = 25,
		ShieldGainFail = 26,
		StealNumberPop = 27,
		StealCashBounce = 28,
		StealCashExplode = 29,
		Confetti = 30,
		TreasureChestExplosion = 31,
		TreasureChestCashCount = 32,
		CashKingBarChange = 33,
		CashKingBarStars = 34,
		SpinBarFill = 35,
		WheelButtonPressFail = 36,
		AttackReturn = 37,
		WheelWinCashMedium = 38,
		WheelWinCashLarge = 39,
		FoundCashKing = 40,
		FlyToOtherIsland = 41,
		DailyLeverRelease = 42,
		IslandDown = 43,
		IslandUp = 44,
		NotEnoughCash = 45,
		PaytableZoom = 46,
		StarBounce = 47,
		StealIslandZoom = 48,
		StealReturnToWheel = 49,
		AttackSparksBlowOut = 50,
		AttackCannonRotate = 51,
		AttackSparkLoop = 52,
		AttackSparksStart = 53,
		AvatarShow = 54,
		DailyFreeCoinSpinLoop = 55,
		TreasureChestReadyShake = 56,
		TreasureChestZoom = 57,
		TreasureBreakTheLockShow = 58,
		ScrollOpen = 59,
		ScrollClose = 60,
		PremiumPurchaseSpins = 61,
		PremiumPurchaseCash = 62,
		WheelStop1 = 63,
		WheelStop2 = 64,
		WheelStop3 = 65,
		WheelStop4 = 66,
		WheelStop5 = 67,
		DailySlotWin = 68,
		DailySlotBigWin = 69,
		DailySlotInsertCoin = 70,
		DailySlotCoinFly = 71,
		ArriveToIsland = 72,
		FlagDrop = 73,
		OpenMap = 74,
		MapDrop1 = 75,
		MapDrop2 = 76,
		ShipSail = 77,
		DailyCoinsDrop = 78,
		WheelButtonRelease = 79,
		StealTrumpetsPositive = 80,
		StealTrumpetsBroken = 81,
		SlotCoinsDrop = 82,
		StealBadgeEffect = 83,
		TopMenuShow = 84,
		TopMenuHide = 85,
		TopMenuChange = 86,
		CompletedIslandsCashClaim = 87,
		CompletedIslandsCoinHit = 88,
		CompletedIslandsButtonClick = 89,
		CompletedIslandsBuyPirate = 90,
		CompletedIslandsPirateLand = 91,
		WheelSwitchRegularSliceChange = 92, //change slice on lever pull
		WheelSwitchCenterIn = 93, //transition to switch
		WheelSwitchCenterOut = 94, //revert to main
		WheelSwitchTopIn = 95, //transition to switch
		WheelSwitchTopOut = 96, //revert to main
		WheelSwitchBottomIn = 97, //transition to switch
		WheelSwitchBottomOut = 98, //revert to main
		WheelSwitchSpecialSlicePre = 99, // on hit
		WheelSwitchSpecialSliceSlam = 100, // on hit
		WheelSwitchSpecialSlicePost = 101, // on hit
		WheelSwitchBaseOpening = 102, //when the switch opens
		StealSuccessWinnning = 103,
		StealSuccessNotWinning = 104,
	}

	/// <summary>
	/// Child source for effects played with PlayOneShot, so several can overlap; it is null until
	/// Start creates it.
	/// </summary>
	private AudioSource _fxSource;
	/// <summary>
	/// Child source with looping enabled; it holds one clip at a time, so a new looping PlayFX
	/// replaces the current loop.
	/// </summary>
	private AudioSource _fxLooper;

	/// <summary>
	/// Fallback levels that SetVolumes uses when it receives NaN for the matching volume.
	/// </summary>
	public float DefaultAudioVolume = 1.0f;
	public float DefaultMusicVolume = 0.5f;
	/// <summary>
	/// Current levels as set by the sliders, SetVolumes or the fade; PlayFX skips all effects while
	/// AudioVolume is zero or below.
	/// </summary>
	public float AudioVolume;
	public float MusicVolume;
	/// <summary>
	/// Set last in Start and checked first by PlayFX, so no effect is played before the child
	/// sources exist.
	/// </summary>
	private bool _isInit;
	
	/// <summary>
	/// Music level saved by TurnOffMusic for RestorePreviousMusicVolume; it starts at 0.
	/// </summary>
	private float _previousMusicVolume;

	/// <summary>
	/// the music for the day. 
	/// </summary>
	public AudioClip DayMusic;
	

	/// <summary>
	/// An array of sfx , not character specific.
	/// </summary>
	[HideInInspector]
	public AudioClip[] SoundFX;


	// Use this for initialization
	void Start()
	{
		// Unity's bool check treats a destroyed object as false. If the GameManager is not
		// initialised yet, Start returns early, leaves _isInit false and creates no sources. Since
		// Unity calls Start only once, effects then stay silent for this component's lifetime.
		if( !this || !gameObject || !JellySingletonHolder<GameManager, GameManager>.Instance.IsInit )
			return;

		// The percent-change handlers apply new levels live, while the release handlers persist
		// them once dragging ends.
		JellySingletonHolder<GUIManager, GUIManager>.Instance.AudioVolumeSlider.OnSliderPercentChange += OnAudioVolumeChange;
		JellySingletonHolder<GUIManager, GUIManager>.Instance.MusicVolumeSlider.OnSliderPercentChange += OnMusicVolumeChange;
		JellySingletonHolder<GUIManager, GUIManager>.Instance.MusicVolumeSlider.OnSliderRelease += OnSliderRelease;
		JellySingletonHolder<GUIManager, GUIManager>.Instance.AudioVolumeSlider.OnSliderRelease += OnSliderRelease;
		// The music source starts at whatever MusicVolume holds when Start runs.
		GetComponent<AudioSource>().volume = MusicVolume;
		GetComponent<AudioSource>().clip = DayMusic;
		GetComponent<AudioSource>().Play();

		// Both child objects are parented to this one, so they are destroyed along with it.
		var go = new GameObject( "FX source" );
		_fxSource = go.AddComponent<AudioSource>();
		go.transform.parent = transform;

		go = new GameObject( "FX loop source" );
		_fxLooper = go.AddComponent<AudioSource>();
		_fxLooper.loop = true;
		go.transform.parent = transform;

		_isInit = true;
	}

	/// <summary>
	/// Saves the current level, then mutes through the same handler the slider uses. Calling it
	/// twice before restoring saves 0, so the restore then keeps the music silent.
	/// </summary>
	public void TurnOffMusic()
	{
		_previousMusicVolume = MusicVolume;
		OnMusicVolumeChange(0);
	}

	public void RestorePreviousMusicVolume()
	{
		OnMusicVolumeChange(_previousMusicVolume);
	}

	/// <summary>
	/// Runs when either slider is released, so prefs are written once per drag rather than on every
	/// change.
	/// </summary>
	private void OnSliderRelease()
	{
		SaveManager.SavePlayerPrefs();
	}


	/// <summary>
	/// The level is stored even while the music object is inactive; the source volume is written
	/// only while it is active.
	/// </summary>
	private void OnMusicVolumeChange( float f )
	{
		MusicVolume = f;
		if( GetComponent<AudioSource>() &&
			GetComponent<AudioSource>().gameObject &&
			GetComponent<AudioSource>().gameObject.activeSelf )
			GetComponent<AudioSource>().volume = MusicVolume;
	}

	/// <summary>
	/// Updates the one-shot source and asks FireworksAudioManager to refresh its own volume; the
	/// looping source's volume is not changed here.
	/// </summary>
	private void OnAudioVolumeChange( float f )
	{
		AudioVolume = f;
		if( _fxSource && _fxSource.gameObject && _fxSource.gameObject.activeSelf )
			_fxSource.volume = AudioVolume;
		
		JellySingletonHolder<FireworksAudioManager, FireworksAudioManager>.Instance.UpdateVolume();
	}

	/// <summary>
	/// For example, a NaN audio level with musicVol 0.3 gives AudioVolume = DefaultAudioVolume and
	/// MusicVolume = 0.3. Both values are then pushed to the sliders.
	/// </summary>
	public void SetVolumes( float audioVol, float musicVol )
	{
		if( float.IsNaN( audioVol ) )
			audioVol = DefaultAudioVolume;
		if( float.IsNaN( musicVol ) )
			musicVol = DefaultMusicVolume;
		
		AudioVolume = audioVol;
		MusicVolume = musicVol;

		JellySingletonHolder<GUIManager, GUIManager>.Instance.AudioVolumeSlider.UpdatePercentage( audioVol, true, false );
		JellySingletonHolder<GUIManager, GUIManager>.Instance.MusicVolumeSlider.UpdatePercentage( musicVol, true, false );
	}

	/// <summary>
	/// Returns a promise that the fade coroutine resolves when it ends. The coroutine runs on this
	/// component, so deactivating or destroying this object stops the fade before Resolve is
	/// reached.
	/// </summary>
	public Promise SetVolumesSmooth( float sfxVol, float musicVol, float duration )
	{
		var p = new Promise();
		StartCoroutine(SetVolumesSmoothCoro( sfxVol, musicVol, duration, p ) );
		return p;
	}

	private IEnumerator SetVolumesSmoothCoro( float sfxVol, float musicVol, float duration, Promise promise )
	{
		// The fade starts from the current levels, not from the defaults.
		float elapsed = 0;
		float startTime = Time.time;
		float startSfxVol = AudioVolume;
		float startMusicVol = MusicVolume;
		do
		{
			elapsed = Time.time - startTime;
			// Example: fading from 1.0 to 0.0 over 2 s, at 0.5 s elapsed t is 0.25, giving 0.75.
			// Mathf.Lerp clamps t at 1 once the duration has passed.
			float t = elapsed / duration;
			float currentSfxVol = Mathf.Lerp( startSfxVol, sfxVol, t );
			float currentMusicVol = Mathf.Lerp( startMusicVol, musicVol, t );
			SetVolumes( currentSfxVol, currentMusicVol );
			yield return null;
		} while( elapsed < duration );

		// The promise resolves only after the exact target levels are set.
		SetVolumes( sfxVol, musicVol );
		promise.Resolve();
	}

	/// <summary>
	/// Returns silently when not initialised, when the volume is at or below zero, when the
	/// GameManager is not initialised, when the index is outside SoundFX, or when the slot is
	/// empty.
	/// </summary>
	public void PlayFX( SoundFXType toPlay, bool isLoop = false, float pitch = 1 )
	{
		if( !_isInit )
			return;

		if( AudioVolume <= 0 || !JellySingletonHolder<GameManager, GameManager>.Instance.IsInit )
			return;
		if( SoundFX.Length <= ( int )toPlay || ( int )toPlay < 0 )
			return;
		var clip = SoundFX[( int )toPlay];
		if( clip == null )
			return;

		// Looping effects replace the single loop, while one-shots overlap on the other source.
		// Pitch is set on the source each call, with a default of 1.
		if( isLoop )
		{
			_fxLooper.clip = clip;
			_fxLooper.pitch = pitch;
			_fxLooper.Play();
		}
		else
		{
			_fxSource.pitch = pitch;
			_fxSource.PlayOneShot( clip );
		}
	}

	/// <summary>
	/// Unlike PlayFX, this has no range check. It gives the length in seconds, or 0 for an empty
	/// slot.
	/// </summary>
	public float GetFXLength( SoundFXType toGet )
	{
		var clip = SoundFX[( int )toGet];
		if( clip == null )
			return 0;

		return clip.length;
	}

	/// <summary>
	/// Stops the one-shots currently playing as well as the loop.
	/// </summary>
	public void StopAllFX()
	{
		_fxSource.Stop();
		_fxLooper.Stop();
	}

	public void StopFXLoop()
	{
		_fxLooper.Stop();
	}

	/// <summary>
	/// Plays on the one-shot source at its current pitch, with the same volume and GameManager
	/// checks as the public overload but without the _isInit check.
	/// </summary>
	private void PlayFX( AudioClip clip )
	{
		if( AudioVolume <= 0 || !JellySingletonHolder<GameManager, GameManager>.Instance.IsInit )
			return;

		_fxSource.PlayOneShot( clip );
	}

	/// <summary>
	/// Singleton hook that does no work; setup happens in Start.
	/// </summary>
	public override void Init()
	{
	}
}
