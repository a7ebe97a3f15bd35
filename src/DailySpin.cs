/*
 * Controls the daily spin scene's presentation. On Start, and only once the game manager is
 * initialised, it shifts the paytable texture horizontally by FacebookOffset when the proxy
 * reports a login, and resets it otherwise. AnimateVisibility plays the "ShowDaily" clip with
 * !isVisible as its third argument, toggles the dust particles and, when showing, triggers the
 * tutorial's close-daily animation.
 */
using System.Collections.Generic;
using UnityEngine;
using MideRel;
using MideRel.Utils;

public class DailySpin : JellySingleton<DailySpin, DailySpin>
{
	public readonly Vector2 FacebookOffset = new Vector2(0.5f, 0.0f);

	public ParticleSystem DustParticles;
	public Renderer Paytable;
	public List<GameObject> ShipInteriorFiller;

	private void Start()
	{
		if (!JellySingleton<GameManager>.Instance.IsInit)
		{
			return;
		}

		// An X offset of 0.5 slides the texture by half its width. Zero keeps the default.
		Paytable.material.SetTextureOffset ("_MainTex", JBSingleton<FacebookProxy>.Instance.IsLoggedIn ? FacebookOffset : Vector2.zero);
	}

	public void AnimateVisibility(bool isVisible)
	{
		Animation anim = GetComponent<Animation> ();

		if (!anim) 
		{
			ApplicationContext.LogError ("Daily Spin intro animation is missing!");
			return;
		}

		// The clip runs as a coroutine, so the dust and tutorial steps below start without waiting
		// for it.
		StartCoroutine (AnimationUtil.Play (anim, "ShowDaily", !isVisible));

		SetDustVisibility (isVisible);

		if(isVisible)
		{
			TutorialManager.Instance.ShowCloseDailyAnimation();
		}
	}

	public void SetDustVisibility(bool isVisible)
	{
		// Hiding deactivates the particle object. Showing reactivates it and restarts the
		// particles and their children.
		DustParticles.gameObject.SetActive(isVisible);

		if(isVisible)
		{
			DustParticles.Play(true);
		}
	}

	public void OpenPaytable()
	{
		JellySingleton<GUIManager>.Instance.OpenPaytable();
	}

	public override void Init()
	{}
}
