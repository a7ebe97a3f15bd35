/*
 * Shows the SFX and music mute icons whenever their GUIManager sliders reach exactly 0, and syncs
 * both icons with AudioManager's volumes on Start.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {
	public GameObject SFXMuted;
	public GameObject MusicMuted;
	
	private void Start() {
		GUIManager.Instance.AudioVolumeSlider.OnSliderPercentChange += OnSFXChange;
		GUIManager.Instance.MusicVolumeSlider.OnSliderPercentChange += OnMusicChange;
		OnMusicChange(AudioManager.Instance.MusicVolume);
		OnSFXChange(AudioManager.Instance.AudioVolume);
	}
	
	private void OnMusicChange(float f) {
		MusicMuted.SetActive(f == 0);
	}
	
	private void OnSFXChange(float f) {
		SFXMuted.SetActive(f == 0);
	}
}
