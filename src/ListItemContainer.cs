/*
 * Lays list rows out in one vertical column and scrolls them with clamping and release momentum.
 * It shows only rows near the visible window and shrinks rows entering the bottom fade band.
 * PopulateListItems builds or extends two arrays: main rows come first and externally added rows
 * follow. It then recomputes the scroll limit and visibility. UpdateScroll, ScrollRelease and
 * Update together move the container's own local Y.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListItemContainer : MonoBehaviour, IListItemContainer {

	public enum PopulateType {
		AppendExternal = 0,
		Replace = 1,
		Update = 2,
		AppendPrefix = 3,
		AppendSuffix = 4,
	}

	#region Public Members
	public bool ScrollEnabled = true;
	public int BottomFix = 0;
	#endregion

	public ListItemBase[] ListItems { get; private set; }
	public ListItemBase[] AddedExternalItems { get; private set; }
	
	#region Private Members

	private const string EXCEPTION_TEXT = "Error: attempted to update ListItemContainer with data array of unmatching length.";

	private float           _itemHeight;
	private float           _maxHeight;
	private float           _maxDrag;
	private float           _lastDelta;
	private float           _itemBuffer;
	private bool            _scrollVelocityOn;
	private int             _indexAddition;
	#endregion

	
	#region Public Methods
	/// <summary>
	/// Null or empty data returns without touching existing rows. Row height and spacing are taken
	/// from the prefab, so every row is assumed to be the same size.
	/// </summary>
	public void PopulateListItems(ListItemBase listItemPrefab, object[] data, PopulateType populateType = PopulateType.Replace) {
		if(data == null || data.Length == 0) {
			return;
		}
		_itemHeight = listItemPrefab.ItemHeight;
		_itemBuffer = listItemPrefab.YBuffer;
		_maxHeight = JellySingletonHolder<TopMenu, TopMenu>.Instance.BottomYPosition + BottomFix;
		// Only AppendSuffix and AppendExternal change this, so new rows are written after the existing ones.
		_indexAddition = 0;
		switch(populateType) {
			case PopulateType.Replace:
                if (ListItems != null)
                {
					foreach(ListItemBase go in ListItems) {
						Destroy (go.gameObject);
					}
				}
				ListItems = new ListItemBase[data.Length];
				break;
			case PopulateType.AppendExternal:
				// New external rows are written after the existing ones.
				_indexAddition = AddedExternalItems == null ? 0 : AddedExternalItems.Length;
				AddedExternalItems = AddArrayLength(AddedExternalItems, data.Length, false);
				break;
			case PopulateType.Update:
				// A length mismatch is only logged; UpdateItems still runs afterwards.
				if(ListItems.Length != data.Length) {
					Debug.LogError(EXCEPTION_TEXT);
				}
				break;
			case PopulateType.AppendSuffix:
				_indexAddition = ListItems == null ? 0 : ListItems.Length;
				ListItems = AddArrayLength(ListItems, data.Length, false);
				break;
			case PopulateType.AppendPrefix:
				// The old rows move to the end of the array and the new rows fill the front, since
				// _indexAddition stays 0.
				ListItems = AddArrayLength(ListItems, data.Length, true);
				break;

		}
		switch(populateType) {
			case PopulateType.AppendExternal:
				PopulateItems(listItemPrefab, data, AddedExternalItems);
				break;
			case PopulateType.Replace:
			case PopulateType.AppendPrefix:
			case PopulateType.AppendSuffix:
				PopulateItems(listItemPrefab, data, ListItems);
				break;
			case PopulateType.Update:
				UpdateItems(data);
				break;
		}
		// Main rows are placed first, then external rows continue in the same column, so j is
		// shared.
		int j = 0;

		if(ListItems != null && ListItems.Length != 0) {
			for(int i = 0; i < ListItems.Length; i++) {
				PlaceItem(ListItems[i], j);
				j++;
			}
		}
		if(AddedExternalItems != null && AddedExternalItems.Length != 0) {
			for(int i = 0; i < AddedExternalItems.Length; i++) {
				PlaceItem(AddedExternalItems[i], j);
				j++;
			}
		}
		// The scroll limit is total content height minus the visible height plus one row. For
		// example, 10 rows of 40 with a buffer of 10 and _maxHeight 300 gives 500 - 300 + 40 =
		// 240. A negative value disables scrolling.
		_maxDrag = GetMaxDrag(ListItems) + GetMaxDrag(AddedExternalItems) - _maxHeight + _itemHeight;		
		UpdateVisibility();
	}

	/// <summary>
	/// Returns a new, larger array and leaves the caller to store it. With prefix set, the old
	/// items are copied to the end.
	/// </summary>
	private ListItemBase[] AddArrayLength(ListItemBase[] relevantList, int length, bool prefix) {
		if(length <= 0) {
			Debug.LogError("Array length additions must be larger than 0.");
		}
		// if exists, copy. 
		if(relevantList == null || relevantList.Length == 0) {
			relevantList = new ListItemBase[length];
		} else {
			ListItemBase[] temp = relevantList;
			relevantList = new ListItemBase[temp.Length + length];
			temp.CopyTo (relevantList, prefix ? length : 0);
		}
		return relevantList;
	}

	private float GetMaxDrag(ListItemBase[] items) {
		if(items == null || items.Length == 0) {
			return 0;
		}
		return items.Length * (_itemHeight + _itemBuffer);
	}

	private void UpdateItems(object[] data) {
		for(int i = 0; i < ListItems.Length; i++) {
			ListItemBase item = ListItems[i];
			object item2 = data[i];
			item.Populate(i+1, item2);
		}
	}

	/// <summary>
	/// Each new row gets its 1-based index within data, not its overall position in the list.
	/// </summary>
	private void PopulateItems(ListItemBase listItemPrefab, object[] data, ListItemBase[] relevantArray) {
		for(int i = 0; i < data.Length; i++) {
			object item = data[i];
			ListItemBase newSL = Instantiate(listItemPrefab) as ListItemBase;
			newSL.Populate(i+1, item);
			newSL.transform.parent = this.transform;
			relevantArray[i + _indexAddition] = newSL;
		}

	}
		
	/// <summary>
	/// Row n sits n × (height + buffer) below the container's origin, shifted right by its own
	/// XBuffer.
	/// </summary>
	private void PlaceItem(ListItemBase item, int index) {
		Vector3 pos = Vector3.down * (_itemHeight + _itemBuffer) * index;
		pos.x += item.XBuffer;
		item.transform.localPosition = pos;
	}

	/// <summary>
	/// Re-enabling always resets the scroll to the top and stops any momentum.
	/// </summary>
	private void OnEnable() {
		_scrollVelocityOn = false;
		Vector3 pos = transform.localPosition;
		pos.y = 0;
		transform.localPosition = pos;
		UpdateVisibility();
	}
	#endregion

	#region Public Methods

	/// <summary>
	/// The delta is stored even when it is zero, so ScrollRelease continues from the most recent
	/// drag speed. Position is clamped to the range 0 to _maxDrag.
	/// </summary>
	public void UpdateScroll(float scrollDelta, bool cancelVelocity = true) {
		if(!ScrollEnabled || ((ListItems == null && AddedExternalItems == null) || _maxDrag < 0)) {
			return;
		}
		if(cancelVelocity) {
			_scrollVelocityOn = false;
		}
		_lastDelta = scrollDelta;
		if(scrollDelta == 0) {
			return;
		}

		Vector3 pos = transform.localPosition;
		pos.y += scrollDelta;
		pos.y = Mathf.Clamp(pos.y, 0, _maxDrag);
		transform.localPosition = pos;
		UpdateVisibility();
	}

	/// <summary>
	/// currentItemYPos tracks each row's bottom edge in unscrolled space, advancing by one height
	/// and one buffer per row across both arrays.
	/// </summary>
	private void UpdateVisibility() {
		if(ListItems == null)
			return;
		float yDelta = transform.localPosition.y;
		float currentItemYPos = 0;
		float botBuffer = JellySingletonHolder<TopMenu, TopMenu>.Instance.ScrollFold.Bounds.extents.y;
		for(int i = 0; i < ListItems.Length; i++) {
			currentItemYPos += _itemHeight;
			ListItemBase item = ListItems[i];
			
			CheckSquish (item, yDelta, currentItemYPos, botBuffer);

			currentItemYPos += _itemBuffer;
		}
		if(AddedExternalItems == null)
			return;

		for(int i = 0; i < AddedExternalItems.Length; i++) {
			currentItemYPos += _itemHeight;
			ListItemBase item = AddedExternalItems[i];
			
			CheckSquish (item, yDelta, currentItemYPos, botBuffer);
			
			currentItemYPos += _itemBuffer;
		}
	}
	
	/// <summary>
	/// A row stays active until it has scrolled more than one slot above the top, and while its
	/// on-screen bottom is above _maxHeight + botBuffer. Past _maxHeight it is scaled vertically by
	/// the overshoot. For example, with _maxHeight 300 and botBuffer 20, a bottom at 310 gives a
	/// scale of 0.5 and a bottom at 320 is hidden.
	/// </summary>
	private void CheckSquish(ListItemBase item, float currentDelta, float currentHeight, float botBuffer) {
		if(currentDelta < currentHeight+(_itemHeight+_itemBuffer) && _maxHeight > currentHeight-currentDelta-botBuffer) {
			item.gameObject.SetActive(true);
			float itemSquishedPx = _maxHeight-(currentHeight-currentDelta);
			if(itemSquishedPx < 0) {
				item.transform.localScale = new Vector3(1f, 1-Mathf.Abs(itemSquishedPx/botBuffer), 1f);
			} else {
				item.transform.localScale = Vector3.one;
			}
		} else {
			item.gameObject.SetActive(false);
		}
	}

	#endregion

	#region MonoBehaviour Methods

	/// <summary>
	/// Momentum runs only after ScrollRelease. Each frame it reapplies the last delta without
	/// cancelling velocity, then decays it by 10%, and stops below 0.01.
	/// </summary>
	void Update() {
		if(!_scrollVelocityOn) {
			return;
		}
		UpdateScroll(_lastDelta, false);
		_lastDelta *= .9f; //friction
		if(Mathf.Abs(_lastDelta) < .01f) {
			_lastDelta = 0;
			_scrollVelocityOn = false;
			CancelInvoke("ScrollVelocity");
		}
	}

	/// <summary>
	/// Any later UpdateScroll call with the default cancelVelocity stops this momentum.
	/// </summary>
	public void ScrollRelease() {
		_scrollVelocityOn = true;
	}

	#endregion
}
