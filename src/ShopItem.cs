/*
 * Shows one shop cell. SetItem sets markers, price text, colours and collider for a state, then
 * sets the item sprite and fits it into a 5.5-unit box. A touch shrinks the sprite to 90% through
 * ValueToTween and letting go restores it. OnRelease asks the player island to build this cell's
 * item type.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(ValueToTween))]
public class ShopItem : MonoBehaviour, ITouchable
{
	public GameObject Background;
	public tk2dSprite Item;
	public tk2dSprite Marker;
	public tk2dSprite FixMarker;
	public exSpriteFont Price;
	public exSpriteFont SpecialText;
	public Color DefaultTextColor;
	public Color DefaultStrokeColor;
	public float DefaultStrokeWidth;
	public Color SpecialTextColor;
	public Color SpecialStrokeColor;
	public float SpecialStrokeWidth;
	public Color DisabledColor;

	private Vector3 _maxItemSize = Vector3.zero;
	private Vector3 _defaultItemPos;
	private Vector3 _itemPos;

	private bool _isDamaged;
	
	private ValueToTween _valueToTween;

	private Vector3 _originalScale;

	private bool _isPressed;
	/// <summary>
	/// The setter ignores repeated values, so each real change plays one tween: 1 to 0.9 on press,
	/// back on release.
	/// </summary>
	private bool IsPressed
	{
		get { return _isPressed;}
		set
		{
			if (_isPressed == value) return;
			_isPressed = value;
			if (_isPressed) _valueToTween.Play(1f, 0.9f);
			else _valueToTween.Play(0.9f, 1f);
		}
	}

	public IslandItemType IslandItemType { get; private set; }

	public enum ShopItemState
	{
		Owned,
		Current,
		Locked,
		Damaged,
	}

	private void Awake()
	{
		_valueToTween = GetComponent<ValueToTween>();
		_valueToTween.OnValueChanged = OnValueChanged;

		if (_maxItemSize == Vector3.zero)
		{
			// Box the sprite's longer side is scaled to in SetItem.
			_maxItemSize = new Vector3(5.5f, 5.5f, 1f);
		}

		_defaultItemPos = _itemPos = Item.transform.localPosition;
    }

	public void SetItem(IslandItemType type, int Level, ShopItemState state, int price, tk2dSpriteCollectionData spriteCollectionData = null)
	{
        IslandItemType = type;
		_isDamaged = state == ShopItemState.Damaged;

		Price.gameObject.SetActive(true);
		Marker.gameObject.SetActive(false);
		FixMarker.gameObject.SetActive(false);
		SpecialText.text = string.Empty;
		Background.SetActive(false);

		// Collider off by default; only Current and Damaged turn it back on, so Owned and Locked
		// cells cannot be touched.
		GetComponent<Collider>().enabled = false;
		Item.color = Color.white;

		Price.topColor = Price.botColor = DefaultTextColor;
		Price.outlineWidth = DefaultStrokeWidth;
		Price.outlineColor = DefaultStrokeColor;
		Price.useOutline = DefaultStrokeWidth > 0;

		switch (state)
		{
			case ShopItemState.Owned:
				Marker.gameObject.SetActive(true);
				Price.gameObject.SetActive(false);
				break;
			case ShopItemState.Damaged:
				FixMarker.gameObject.SetActive(true);
				// Damaged adds the fix marker, then shares the Current logic.
				goto case ShopItemState.Current;
			case ShopItemState.Current:
				// Damaged cells show half price, truncated: 1001 becomes 500.
				price = (int)(price * (state == ShopItemState.Damaged ? 0.5f : 1f));
                
				// When affordable, the cell gets the highlight background, special colours and a
				// BUY or FIX label.
				if (price <= CKMClient.Instance.LatestPlayerImage.Cash)
				{
					Background.SetActive(true);
					SpecialText.topColor = SpecialText.botColor = Price.topColor = Price.botColor = SpecialTextColor;
					SpecialText.outlineWidth = Price.outlineWidth = SpecialStrokeWidth;
					SpecialText.outlineColor = Price.outlineColor = SpecialStrokeColor;
					SpecialText.useOutline = Price.useOutline = SpecialStrokeWidth > 0;

					SpecialText.text = state == ShopItemState.Current ? "BUY" : "FIX";
                  
                }

				GetComponent<Collider>().enabled = true;
				// N0 shows thousands separators and no decimals.
				Price.text = price.ToString("N0");

				Price.Commit();
				break;
			case ShopItemState.Locked:
				Item.color = DisabledColor;
				Price.text = price.ToString("N0");

				Price.Commit();
				break;
			default:
				throw new ArgumentOutOfRangeException("state");
		}

		SpecialText.Commit();		
		// A supplied collection is used after a level change; otherwise the name is looked up in
		// Item's current collection.
		if (spriteCollectionData != null)
		{
			Item.SetSprite(spriteCollectionData, ItemContainerBase.GetItemName(type, Level, false));
		}
		else
		{
			Item.SetSprite(ItemContainerBase.GetItemName(type, Level, false));
		}

		// Reset so the bounds below are measured unscaled.
		Item.scale = Vector3.one;

		Vector3 itemSize = Item.GetBounds().size;

		float scaleFactor;

        // Example: bounds 11 by 4 give factor 0.5, so the sprite becomes 5.5 by 2.
        if (itemSize.x >= itemSize.y)
		{
			scaleFactor = (_maxItemSize.x) / itemSize.x;
		}
		else
		{
			scaleFactor = (_maxItemSize.y) / itemSize.y;
		}

		Item.scale = Vector3.one * scaleFactor;
		// Moves the sprite so its bounds centre sits on the default x and the bottom of its bounds
		// on the default y, with offsets scaled by the transform's local scale.
		_itemPos.x = _defaultItemPos.x - (Item.GetBounds().center.x * Item.transform.localScale.x);
		_itemPos.y = _defaultItemPos.y + ((Item.GetBounds().extents.y - Item.GetBounds().center.y) * Item.transform.localScale.y);
		Item.transform.localPosition = _itemPos;
    }

	void Update()
	{
		// Release is detected by any left mouse-up, so lifting the pointer outside the cell still
		// restores the size.
		if (_isPressed && Input.GetMouseButtonUp(0)) {
			IsPressed = false;
		}
	}

	public void OnTouch()
	{
		// Stores the scale before the press so the tween scales relative to it.
		_originalScale = Item.scale;
		IsPressed = true;
	}

	void OnValueChanged(float currentValue) {

		Item.scale = _originalScale * currentValue;
    }

	public void OnRelease()
	{
		IsPressed = false;
		TutorialManager.Instance.OnShopItemPressed();

		// Passes whether this cell was last set up as Damaged.
		IslandManager.Instance.PlayerIsland.TryBuildingItem(IslandItemType, _isDamaged);
	}
}
