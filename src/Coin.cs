/*
 * Makes a coin that the player taps to insert into the slot machine. A tap counts only if the
 * mouse button is released within MaxTouchTime of OnTouch. Then the coin asks the slot machine to
 * accept it and plays its fly animation and sounds. If the machine refuses, a "coin already
 * inserted" popup appears instead. While untouched and Rotating, the model spins about Y.
 */
using System.Collections;
using UnityEngine;

public class Coin : MonoBehaviour, ITouchable
{
	public GameObject Model;
	public string AnimationName = "Coin";
	public bool Rotating;
	public float RotateSpeed = 200;
	public float MaxTouchTime = 1f;

	private bool _touched;
	private float _touchTime;

	private AnimationClip _animationClip;

	private void Start ()
    {
		_touched = false;
	}

	private void Update ()
    {
		// Release is polled here through mouse button 0, since OnRelease does nothing. With
		// MaxTouchTime 1, a touch at 3.0 s released at 3.6 s inserts the coin, while a release at
		// 4.2 s is ignored.
		if (_touched && Input.GetMouseButtonUp(0)) 
        {
			_touched = false;
			if (Time.time - _touchTime < MaxTouchTime) 
            {
                SlotMachine slot = JellySingleton<SlotMachine>.Instance;

				if (slot.TryInsertCoin(this)) 
                {
					StartCoroutine (InsertCoin ());
				} 
				else 
				{
					JellySingleton<GUIManager>.Instance.ShowSimpleTextPopup(SimpleTextPopup.MessageTextType.CoinAlreadyInserted, false, 2f);
				}
			}
		}

		if (!_touched && Rotating)
        {
			Model.transform.Rotate(0,RotateSpeed * Time.deltaTime,0);
		}
	}

	public void OnTouch()
    {
		_touched = true;
		_touchTime = Time.time;
	}

	public void OnRelease()
    {}

	public IEnumerator InsertCoin()
    {
		Model.GetComponent<Animation>().Play(AnimationName);
		JellySingleton<AudioManager>.Instance.PlayFX (AudioManager.SoundFXType.DailySlotCoinFly, false);
		// The insert sound waits until the named clip has finished playing.
		yield return new WaitForSeconds(Model.GetComponent<Animation>()[AnimationName].length);
        JellySingleton<SlotMachine>.Instance.PlayInsertCoinSound();
    }

	public float GetAnimationLength()
    {
		// Reads the Animation's default clip, not the clip looked up by AnimationName.
		return Model.GetComponent<Animation>().clip.length;
	}

	public void ResetState()
	{
		// Samples the clip at time 0 so the model returns to its first frame before reuse.
		Model.GetComponent<Animation> ().GetClip (AnimationName).SampleAnimation(Model, 0);

		_touched = false;
	}
}
