/*
 * Maintains a vertical stack of Coin objects, kept in an array whose last element is the top coin.
 * Coins are spaced by CoinHeight with a small random XZ offset, and a box collider is resized to
 * cover the whole stack. SetStartingCoins builds the stack in place. AddCoins grows it, dropping
 * the new coins from the top edge of the screen with a move tween when the slot-machine view is
 * current, and placing them directly otherwise. It then refreshes the collider and the slot
 * machine's button. Touches reach the top coin only while Usable is true.
 */
using System;
using System.Collections;
using UnityEngine;

public class CoinStacks : MonoBehaviour, ITouchable
{
	public GameObject CoinPrefab;
	public float CoinHeight = 0.05458069f;

	public float MaxCoinXZRandomness = 0.03f;
	public float CoinFallTime = 0.8f;

	public ParticleSystem AddCoinsEffect;

	private Vector3 _spawnPosition;

	private Coin[] _coins;

	public bool Usable { get; set; }

	private void Start ()
	{
		// Converts the top of the screen to world space, then keeps the stack's own X and Z so
		// coins fall straight down onto it.
		_spawnPosition = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height);
		_spawnPosition.x = transform.position.x;
		_spawnPosition.z = transform.position.z;
	}
	
	public void SetStartingCoins (int amount)
	{
		_coins = new Coin[amount];
		// An empty stack skips SetCollider, which reads _coins[0] and would fail on an empty
		// array.
		if (amount == 0)
		{
			return;
		}

		for (int i = 0; i < _coins.Length; i++) 
		{	
			// Index i places the coin i heights above the base.
			GameObject newCoin = (GameObject)Instantiate (CoinPrefab, CalculateEndCoinPosition( i), Quaternion.identity);
			Coin coinHold = newCoin.GetComponent<Coin>();
			coinHold.transform.parent = transform;
			coinHold.transform.localRotation = Quaternion.identity;
			_coins [i] = coinHold;
		}
		
		SetCollider ();
	}

	public IEnumerator AddCoins (int amount)
	{
		bool showAnimation = JellySingleton<TransitionManager>.Instance.CurrentState == TransitionManager.TransitionState.SlotMachine;
        if(amount <= 0 )
		{
			Debug.LogError ("Invalid coin amount.", gameObject);
			yield break;
		}

		// The effect appears where the topmost new coin will land. With 3 coins and 2 added, that
		// is index 4.
		Instantiate ( AddCoinsEffect, CalculateEndCoinPosition(_coins.Length + amount - 1), Quaternion.identity);

		// The array grows by copying into a larger one, and the new coins fill the tail from the
		// old length up.
		Coin[] temp = new Coin[_coins.Length  + amount];
		_coins.CopyTo(temp,0);
		
		for (int i = _coins.Length; i < temp.Length; i++) 
		{
			GameObject newCoin;
			
			if ( showAnimation )
			{
				newCoin = (GameObject)Instantiate (CoinPrefab, _spawnPosition, Quaternion.identity);
			}
			else
			{
				newCoin = (GameObject)Instantiate (CoinPrefab, CalculateEndCoinPosition( i ), Quaternion.identity);
			}
			Coin coinHold = newCoin.GetComponent<Coin>();
			temp[i] = coinHold;
			coinHold.transform.parent = transform;
			coinHold.transform.localRotation = Quaternion.identity;

			if ( showAnimation )
			{
				Vector3JellyTween.Play<MoveTween>(coinHold.gameObject, CalculateEndCoinPosition(i), CoinFallTime);
				// Each drop starts 0.1 s after the previous one, so the coins fall in a stagger.
				yield return new WaitForSeconds(0.1f);
			}
		}
		
		// The field is replaced only after every new coin exists, so SetCollider below sees the
		// full stack.
		_coins = temp;

		if ( showAnimation )
		{
			// Waits CoinFallTime per added coin before refreshing. With 0.8 and 5 coins that adds
			// 4 s after the staggered drops.
			yield return new WaitForSeconds(CoinFallTime * amount);
		}

		SetCollider ();
        JellySingleton<SlotMachine>.Instance.UpdateButton ();
	}

	private Vector3 CalculateEndCoinPosition(int coinIndex)
	{
		Vector2 randomInCircle = UnityEngine.Random.insideUnitCircle * MaxCoinXZRandomness;
		// Example: index 2 with CoinHeight 0.0546 sits about 0.109 above the stack's origin,
		// shifted by up to 0.03 in X and Z.
		return transform.position + coinIndex* Vector3.up * CoinHeight + new Vector3(randomInCircle.x, 0f, randomInCircle.y);
	}

	public void DestroyCoin( Coin coin )
	{		
		int index = 0;
		bool hasFound = false;
		for( int i = 0; i < _coins.Length; i ++ )
		{
			if(_coins[i] != coin)
			{
				continue;
			}

			hasFound = true;
			index = i;
			break;
		}

		// A coin not in the stack is only logged. Nothing is destroyed.
		if( !hasFound )
		{
			Debug.LogError ("Tried to remove non-existing coin.", gameObject);
			return;
		}

		_coins = _coins.RemoveObjectAtIndex(index);
		Destroy(coin.gameObject);
	}

	private void SetCollider()
	{
		BoxCollider col = (BoxCollider)GetComponent<Collider>();
		// Centres on the middle coin, for example index 2 of 5. Height covers every coin: 5 ×
		// 0.0546 ≈ 0.27.
		col.center = _coins[_coins.Length / 2].transform.localPosition;
		Vector3 size = col.size;
		size.x = _coins[0].transform.localScale.x;
		size.z = _coins[0].transform.localScale.z;
		size.y = CoinHeight * _coins.Length;
		col.size = size;
	}

	public void OnTouch()
    {
		if( Usable )
		{
			// The last element is the top coin. On an empty stack this index is -1, so Usable
			// should only be true while HasCoins holds.
			_coins[_coins.Length-1].OnTouch();
		}
	}

	public void OnRelease()
    {}

	public Coin GetTopCoin()
	{
		// Same top-coin rule as OnTouch. Callers should check HasCoins first.
		return _coins [_coins.Length-1]; 
	}

	public float GetTopCoinAnimationLength()
	{
		return _coins [_coins.Length-1].GetAnimationLength();
	}

	public bool HasCoins()
    {
		return _coins.Length > 0;
	}
}
