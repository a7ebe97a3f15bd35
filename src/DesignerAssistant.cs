/*
 * Holds inspector settings for an animation, particle system or tween test, with its key and
 * speed; it runs no behavior.
 */
using UnityEngine;

public class DesignerAssistant : MonoBehaviour 
{
	public TestType Type;
	public KeyCode ActivationKey;
	public float AnimationSpeed = 1;

	public string AnimationName;

	public TweenType CurrentTweenType;
	public VectorTweenData VectorTweenData;
	public FloatTweenData FloatTweenData;
	
	public enum TestType
	{
		Animation,
		ParticleSystem,
		Tween
	};

	public enum TweenType
	{
		Move,
		Rotate,
		Scale,
		Value
	};

	void Start()
	{
	}
}
