/*
 * Drives the sky, sun/moon pivot and ambient colour from the time of day, taken from the device
 * clock or from _testHour when IsTest is set. Each frame Update writes the day fraction to the sky
 * material's _GameTime property, sets the sun/moon X rotation from the hour, and may push a colour
 * sampled from GradientAmbient to every ambient renderer. Ambient colour is sent on each of the
 * first 30 frames after Start, on frames whose count is a multiple of the skip interval, and on
 * every frame in test mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PirateKings;

#pragma warning disable 0649

public class DayNightManager : MonoBehaviour {
	
	const int						SECONDS_PER_HOUR								= 60 * 60;
	const int						SECONDS_PER_DAY									= 24 * SECONDS_PER_HOUR;

	const string					SHADER_AMBIENT_COLOR_PROPERTY_NAME				= "_AmbientColor";
	const string					SKY_SHADER_GAME_TIME_PROPERTY_NAME				= "_GameTime";
	
	[SerializeField]
	public bool IsTest;
	
	[SerializeField]
	bool					_useTestColor;
	[SerializeField]
	public float					_testHour;
	[SerializeField]
	List<Renderer>					_ambientRenderers;

	public float TimeMultiplier = 1;
	public Renderer SkyCylinder;
	public Transform SunMoon;
	public int ShowSun = 9;
	public int ShowMoon = 20;
	public float SunMoonOffset;
	public GameObject FireFlies;
	public Gradient GradientAmbient;
	public Color TestColor = Color.gray;
	public bool TestTime;
	
	int								_ambientHourChange;
	float							_ambientLightProgress;
	Color							_initialAmbientLight;
	Color							_targetAmbientLight;
	Vector2							_textureOffset;
	
	/// <summary>
	/// The gradient is sampled at the day fraction: 18:00 is 64800 / 86400 = 0.75.
	/// </summary>
	Color							TimedAmbientLightColor									{ get { return GradientAmbient.Evaluate(TotalDaySeconds / SECONDS_PER_DAY); } }
	
	float							TotalDaySeconds											{ get {
			if (IsTest)
			{
				// _testHour 18 gives 64800 seconds; fractional hours such as 6.5 give 23400.
				return _testHour * SECONDS_PER_HOUR;
			}
			else
			{
				return (float)DateTime.Now.TimeOfDay.TotalSeconds;
			}
		}}
	
	Vector3							_sunMoonRotation;
	Material						_skyMat;
	
	void ResetSunMoonRotation () {
		_sunMoonRotation.y = 0;
		_sunMoonRotation.z = 0;
	}
	
	private int						_forceSetAmbientThresholdFrames							= 30;
	
	/// <summary>
	/// EMPIRICAL
	/// This is the amount of frames that will pass between each setting of the ambient light (for performance).
	/// It covers 300 seconds at the application target frame rate, which is taken to be at least 30.
	/// </summary>
	static int						AMBIENT_COLOR_CALC_FRAME_SKIP_INTERVAL			= 30;
	
	protected void Awake () {
		// A target of 60 gives 300 * 60 = 18000 frames; any target below 30, including an unset
		// one, counts as 30, giving 9000.
		AMBIENT_COLOR_CALC_FRAME_SKIP_INTERVAL = 300 * Mathf.Max(Application.targetFrameRate, 30);
	}
	
	void Start () {
		ResetSunMoonRotation();

		_skyMat = SkyCylinder.material;
		
		_startExecuteFrame = Time.frameCount;
	}
	
	void Update()
	{
		// Lerp from 0 to 1 clamps its input, so the value is the day fraction kept within 0..1.
		_skyMat.SetFloat(SKY_SHADER_GAME_TIME_PROPERTY_NAME,
		                 Mathf.Lerp(0, 1, TotalDaySeconds / SECONDS_PER_DAY));
		
		_sunMoonRotation.x = CalculateSunMoonRotationX();
		SunMoon.localEulerAngles = _sunMoonRotation;

		SetAmbientLightIfRequired();
	}
	
	int _startExecuteFrame;

	private void SetAmbientLightIfRequired()
	{
		// Frames counted from Start, so the first 30 frames always refresh the colour regardless
		// of the interval.
		bool forceSetAmbient = (Time.frameCount - _startExecuteFrame) < _forceSetAmbientThresholdFrames;
		bool passedIntervalCount = Time.frameCount % AMBIENT_COLOR_CALC_FRAME_SKIP_INTERVAL == 0;
		
		if (forceSetAmbient || passedIntervalCount || IsTest)
		{
			SetAmbientRendererColorAccordingToAmbientLight(TimedAmbientLightColor);
		}
	}

	private void SetAmbientRendererColorAccordingToAmbientLight(Color ambientLightColor)
	{
		foreach (Renderer r in _ambientRenderers)
		{
			r.material.SetColor(SHADER_AMBIENT_COLOR_PROPERTY_NAME, ambientLightColor);
		}
	}

	private float CalculateSunMoonRotationX()
	{
		float hour = (TotalDaySeconds / SECONDS_PER_HOUR);
		
		// Daytime arc: with ShowSun 9 and ShowMoon 20, hour 14.5 gives t = 0.5 and a rotation of
		// 25.
		if (hour >= ShowSun && hour < ShowMoon)
		{
			return Mathf.Lerp(60, -10, (hour - ShowSun) / (ShowMoon - ShowSun));
		}
		else if (hour >= ShowMoon)
		{
			// Evening runs over four hours: hour 22 with ShowMoon 20 gives t = 0.5 and about
			// -135.85.
			return Mathf.Lerp(-120 - 1, - 150 - 0.7f, (hour - ShowMoon) / 4f);			
		}
		
		// Early hours: hour 3 gives t = 0.5 and about -170.35; from hour 6 until ShowSun the
		// clamped Lerp holds -190.
		return Mathf.Lerp(-150 - 0.7f, - 180 - 10, hour / 6f);
	}
}
