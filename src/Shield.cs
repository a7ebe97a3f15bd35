/*
 * Shows, fades and hides a shield mesh and its crack overlay. Awake adds a RotateTween and a
 * ValueToTween to the shield object and caches the material's rim and specular colours. It sends
 * tween values to OnValueChanged, which scales both alphas between zero and their original values.
 * ShowShield swings the shield in from -90° on Z. FadeShield fades over 0.5 s, and a fade-out ends
 * by hiding the renderer and the cracks. PlayHideAnimaiton hides after six seconds, or at once if
 * the object is inactive in the hierarchy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shield : MonoBehaviour 
{
	public GameObject ShieldObject;
	public GameObject Cracks;
	public ParticleSystem GlassShatters;
	public float ShieldRotationTime = 0.5f;

	private Hashtable _shieldTweenHT;
	private Vector3 _originalShieldPosition;
	private RotateTween _shieldRotateTween;
	private Material _shieldMat;

	private Color rimColor;
	private Color specColor;

	private float originalRimAlpha;
	private float originalSpecAlpha;

	private ValueToTween _valueToTween;

	private void Awake()
	{
		Cracks.SetActive(false);
		// Raising the cracks' render queue makes them draw after the shield.
		Cracks.GetComponent<Renderer>().material.renderQueue += 5000;

		_shieldRotateTween = ShieldObject.AddComponent<RotateTween>();
		_valueToTween = ShieldObject.AddComponent<ValueToTween> ();
		_shieldMat = ShieldObject.GetComponent<Renderer>().material;
		rimColor = _shieldMat.GetColor ("_RimColor");
		specColor = _shieldMat.GetColor ("_SpecColor");
		// rimColor and specColor are never modified later, so their alphas remain the
		// full-strength reference for every fade.
		originalRimAlpha = rimColor.a;
		originalSpecAlpha = specColor.a;

		_valueToTween.OnValueChanged += OnValueChanged;
	}

	public IEnumerator ShowShield()
	{
		if(!ShieldObject.activeSelf)
		{
			ShieldObject.SetActive(true);
			// Waits one frame after activation before using the renderer and tweens.
			yield return new WaitForEndOfFrame();
		}

		ShieldObject.GetComponent<Renderer>().enabled = true;
		ShieldObject.transform.localEulerAngles = new Vector3(0,0,-90);
		_shieldRotateTween.Play(Vector3.zero, ShieldRotationTime);
	}

	public void FadeInOutShield(float fadeOutTime)
	{
		StartCoroutine (FadeShield (true, fadeOutTime));
	}

	public IEnumerator FadeShield(bool fadeIn, float fadeOutIn = 0)
	{
		if(!ShieldObject.activeSelf)
		{
			ShieldObject.SetActive(true);
			yield return new WaitForEndOfFrame();
		}

		ShieldObject.GetComponent<Renderer>().enabled = true;

		if (fadeIn) 
		{
			// Applies the start value immediately so the shield does not show its previous alpha
			// before the tween's first update.
			_valueToTween.OnValueChanged (0f);

            _valueToTween.Play(0f, 1f, 0.5f);
            // Clears any hide handler left by a fade-out, so finishing this fade-in does not hide
            // the shield.
            _valueToTween.OnTweenComplete = null;

			if(fadeOutIn > 0) 
			{
				yield return new WaitForSeconds (fadeOutIn);
				// Example: FadeInOutShield(2) fades in over 0.5 s, begins fading out at 2 s and is
				// hidden at about 2.5 s.
				StartCoroutine(FadeShield(false));
			}

		} 
		else 
		{
			_valueToTween.OnValueChanged (1f);
            _valueToTween.Play(1f, 0f, 0.5f);
			_valueToTween.OnTweenComplete = OnTweenComplete;
		}
	}

	private void OnTweenComplete()
	{
		ShieldObject.GetComponent<Renderer> ().enabled = false;
		Cracks.SetActive (false);
	}

	private void OnValueChanged(float currentValue)
	{
        Color newRimColor = rimColor;
        // Example: an original rim alpha of 0.8 at tween value 0.5 gives 0.4.
        newRimColor.a = Mathf.Lerp(0f, rimColor.a, currentValue);

        Color newSpecColor = specColor;
        newSpecColor.a = Mathf.Lerp(0f, specColor.a, currentValue);

        _shieldMat.SetColor ("_RimColor", newRimColor);
		_shieldMat.SetColor ("_SpecColor", newSpecColor);
	}

	public void HideShield()
	{
		ShieldObject.GetComponent<Renderer>().enabled = false;
		Cracks.SetActive(false);
	}

	public IEnumerator PlayHideAnimaiton()
	{
		if(!gameObject.activeInHierarchy)
		{
			HideShield();
			yield break;
		}

		// The delay is fixed at six seconds.
		yield return new WaitForSeconds(6f);

		HideShield();
	}
}
