/*
 * A pooled, virtualized vertical list that creates a fixed set of row objects once and recycles
 * them as the container's local Y changes, re-populating each row with the data entry it now
 * stands for. Scrolling moves this transform, clamped between 0 and _maxDrag, reports a 0..1 ratio
 * through OnScroll, then UpdateList rotates rows from one end of ListItems to the other.
 * Init(topY, totalHeight, bottomBuffer) must come before PopulateListItems, which refuses to run
 * while the stored total height is zero. After ScrollRelease, Update replays the last delta with
 * decay as momentum. Rows near the bottom edge are hidden or squished vertically.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class ListItemContainer2 : MonoBehaviour, IScrollable, IListItemContainer
{
	/// <summary>
	/// Together these make MinPointerDeltaToScroll 0.05 inch in pixels, but never below 1: at 320
	/// dpi it is 16, and when Screen.dpi reports 0 it is 1.
	/// </summary>
	private const float _pointerDeltaToScrollInInch = 0.05f;
	private const float _minPointerDeltaToScroll = 1;

	public static float MinPointerDeltaToScroll
	{
		get
		{
			return Mathf.Max(_minPointerDeltaToScroll, Screen.dpi * _pointerDeltaToScrollInInch);
		}
	}

	#region Vars

	/// <summary>
	/// Pool of reusable rows kept in on-screen order: index 0 is the topmost row, and UpdateList
	/// moves items between the ends as the list scrolls.
	/// </summary>
	public List<ListItemBase> ListItems { get; private set; }
	/// <summary>
	/// Extra rows placed after the last data entry; they are created once, from the bottom data of
	/// the first populate.
	/// </summary>
	public ListItemBase[] BottomItems { get; private set; }

	public int Count { get; private set; }

	public float ScrollbarOffset = 0;

	public bool ScrollEnabled = true;

	private Transform _transform;

	/// <summary>
	/// Depth above the mask's bottom edge where rows start to squish; rows deeper than totalHeight
	/// minus this are hidden.
	/// </summary>
	private float _botBuffer;

	private object[] _bottomData;
	private object[] _data;

	private bool _didInit;

	/// <summary>
	/// Pool size, fixed on first populate: the rows that fit the mask plus three.
	/// </summary>
	private int _itemAmount;

	private float _itemBuffer;
	private float _itemHeight;

	/// <summary>
	/// Last scroll delta, reused each frame by Update as the momentum step.
	/// </summary>
	private float _lastDelta;

	/// <summary>
	/// Largest allowed local Y; a negative value means the content fits the mask and scrolling is
	/// off.
	/// </summary>
	private float _maxDrag;

	private bool _scrollVelocityOn;

	/// <summary>
	/// Data index of the first pooled row as of the last UpdateList.
	/// </summary>
	private int _topIndex;

	private float _topY;

	public event System.Action<float> OnScroll;
	private float _absoluteY;
	
	private float _totalHeight;


	public event System.Action OnEnabled;
	public event System.Action OnDisabled;

	private float _totalItemHeight;
	private bool _useSquishing;

	public bool HasItems
	{
		get
		{
			return ListItems != null && ListItems.Count > 0 || (BottomItems != null && BottomItems.Length > 0);
		}
	}

	#endregion

	#region Public Functions

	/// <summary>
	/// <para>Scrolls the list by the given delta. Pass cancelVelocity as false
	/// to keep the current scroll momentum.</para>
	/// </summary>
	public void UpdateScroll(float scrollDelta, bool cancelVelocity = true)
	{
		// Before the first populate ListItems is null, so every scroll is ignored.
		if (!ScrollEnabled || ListItems == null || _maxDrag < 0)
		{
			return;
		}
		
		if (cancelVelocity)
		{
			_scrollVelocityOn = false;
		}

		// Stored even when velocity is cancelled, so a later ScrollRelease resumes from the last
		// drag step.
		_lastDelta = scrollDelta;

		if (scrollDelta == 0)
		{
			return;
		}
		
		var p = transform.localPosition;
		p.y += scrollDelta;
		// 0 shows the first row at the top; _maxDrag shows the last row.
		p.y = Mathf.Clamp(p.y, 0f, _maxDrag);
		transform.localPosition = p;

		if (OnScroll != null)
		{
			OnScroll(Mathf.Clamp01(p.y/_maxDrag));
		}

		UpdateList();
	}

	public void RegisterScrollbar(Scrollbar scrollbar)
	{
		if (scrollbar == null)
		{
			Debugger.Log("Scrollbar parameter is null.", Debugger.LogLevelType.Error);
			return;
		}

		// Assignment replaces any earlier handler, so only the newest scrollbar gets ratio
		// updates; its drags come back through UpdateScrollRatio.
		OnScroll = scrollbar.UpdateScrollRatio;
		scrollbar.OnScroll += UpdateScrollRatio;

		OnEnabled = () =>
		{
			scrollbar.gameObject.SetActive(HasItems);
		};

		OnDisabled = () =>
		{
			scrollbar.gameObject.SetActive(false);
		};
	}

	public void UnregisterScrollbar()
	{
		// Only the ratio reports stop; the scrollbar's own subscription and the enable and disable
		// handlers stay.
		OnScroll = null;
	}

	public void UpdateScrollRatio(float value)
	{
		// Converts a 0..1 ratio to an absolute Y and scrolls by the difference from the current
		// position, cancelling momentum; relies on _transform, which only Init sets.
		_absoluteY = value * _maxDrag;
		UpdateScroll(_absoluteY - _transform.localPosition.y);
	}

	public void ScrollRelease()
	{
		_scrollVelocityOn = true;
	}

	#endregion

	#region Init

	/// <summary>
	/// Call this to init before populating items. The items are only created once, 
	/// on the first populate, so later calls to change total height, etc. will have no effect on them.
	/// </summary>
	/// <param name="topY">Position of the top of the screen.</param>
	/// <param name="totalHeight">Total height of the mask area.</param>
	/// <param name="bottomBuffer">How close to the bottom the bottom buffer gets.</param>
	public void Init(float topY, float totalHeight, float bottomBuffer, bool useSquishing = true)
	{
		// Only stores layout values; rows are built on the first PopulateListItems.
		_botBuffer = bottomBuffer;
		_totalHeight = totalHeight;
		_topY = topY;
		_useSquishing = useSquishing;
		_transform = transform;
	}

	public void PopulateListItems(ListItemBase listItemPrefab,
								   object[] data,
								   bool addAtStart = false,
								   ListItemBase bottomItemPrefab = null,
								   object[] bottomData = null,
		bool allowEmptyList = false)
	{
		// Zero height serves as the not-initialized marker, so Init with totalHeight 0 also blocks
		// populating.
		if (_totalHeight == 0)
		{
			Debug.LogError("Populate called before Init.");
			return;
		}

		// Null data is always ignored; empty data only goes through with allowEmptyList.
		if (data == null || (!allowEmptyList && data.Length == 0))
		{
			return;
		}

		_topIndex = 0;

		var p = transform.localPosition;
		p.y = 0;
		transform.localPosition = p;

		// With addAtStart the new entries go first: 5 existing and 2 new give 7, the new ones at
		// indices 0 and 1.
		if (_data != null && addAtStart)
		{
			var newData = new object[_data.Length + data.Length];
			data.CopyTo(newData, 0);
			_data.CopyTo(newData, data.Length);
			_data = newData;
		}
		else
		{
			_data = data;
		}

		Count = _data.Length;

		int extras = 0;

		//Init if this is the first time
		if (_didInit == false)
		{
			_bottomData = bottomData;
			Init(listItemPrefab, bottomItemPrefab);
		}

		for (int i= 0; i< _itemAmount; i++)
		{
			ListItemBase item = ListItems[i];

			// Surplus rows are also disabled so SetItemVisibility skips them; Populate receives a
			// 1-based index.
			if (_data.Length <= i)
			{
				item.gameObject.SetActive(false);
				item.enabled = false;
			}
			else
			{
				item.gameObject.SetActive(true);
				item.enabled = true;
				item.Populate(i+1, _data[i]);
				PlaceItem(item, i);
			}
		}

		//Bottom Items
		if (BottomItems != null)
		{
			// Bottom rows sit in the slots right after the data and count toward Count.
			extras = (BottomItems.Length);
			Count += extras;
			for (var index = 0; index < extras; index++)
			{
				ListItemBase item = BottomItems[index];
				PlaceItem(item, index + _data.Length);
			}
		}

		// With 10 rows of height 100, buffer 10 and a mask of 800: 10 * 110 - 800 + 100 = 400.
		_maxDrag = GetMaxDrag(_data.Length + extras) - _totalHeight + _itemHeight;
		UpdateList();
	}

	private void Init(ListItemBase listItemPrefab, ListItemBase bottomItemPrefab)
	{
		_itemHeight = listItemPrefab.ItemHeight;
		_itemBuffer = listItemPrefab.YBuffer;
		_totalItemHeight = _itemHeight + _itemBuffer;
		// A mask of 800 and rows of 100 + 10 give 7 rows plus 3, so 10 pooled rows.
		_itemAmount = (int)(Mathf.Abs(_totalHeight) / _totalItemHeight) + 3;
		ListItems = new List<ListItemBase>(_itemAmount);

		for (int i= 0; i< _itemAmount; i++)
		{
			ListItemBase item = Instantiate(listItemPrefab);
			item.name += string.Format("#{0}", i);
			ListItems.Add(item);

			item.transform.parent = transform;
			PlaceItem(item, i);
		}

		// Bottom rows are created only when both a bottom prefab and bottom data are given.
		if (bottomItemPrefab != null && _bottomData != null)
		{
			BottomItems = new ListItemBase[_bottomData.Length];

			for (int i = 0; i < _bottomData.Length; i++)
			{
				ListItemBase item = Instantiate(bottomItemPrefab);
				BottomItems[i] = item;
				item.transform.parent = transform;
				item.Populate(i + 1, _bottomData[i]);
			}

		}

		_didInit = true;
	}

	#endregion

	#region Private Functions

	private float GetMaxDrag(int itemAmount)
	{
		return itemAmount * (_itemHeight + _itemBuffer);
	}

	private void PlaceItem(ListItemBase item, int index)
	{
		// Slot index maps to a downward offset of one row plus buffer per index; the scale reset
		// undoes earlier squishing.
		var pos = Vector3.down * (_itemHeight + _itemBuffer) * index;
		pos.x += item.XBuffer;
		item.transform.localPosition = pos;
		item.transform.localScale = Vector3.one;
	}

	#endregion
	
	#region Message Handlers

	private void OnEnable()
	{
		// Returns to the top like a populate; the pool exists only after a populate, which has
		// already set _data.
		_topIndex = 0;
		_scrollVelocityOn = false;

		var p = transform.localPosition;
		p.y = 0;
		transform.localPosition = p;

		for (int i = 0; i < _itemAmount; i++)
		{
			ListItemBase item = ListItems[i];

			if (_data.Length <= i)
			{
				item.gameObject.SetActive(false);
				item.enabled = false;
			}
			else
			{
				item.gameObject.SetActive(true);
				item.enabled = true;
				item.Populate(i + 1, _data[i]);
				PlaceItem(item, i);
			}
		}

		UpdateList();

	    if (OnEnabled != null)
	    {
	        OnEnabled();
	    }
	}

	public void UpdateVisibileList()
	{
		for (int i=0; i< ListItems.Count; i++)
		{
			// Refreshes pooled rows in place from _topIndex without moving or rotating them,
			// stopping at the end of the data.
			int dataId = _topIndex + i;
			
			if (_data.Length <= dataId)
			{
				break;
			}

			var item = ListItems[i];
			item.Populate((dataId), _data[dataId]);
		}
	}

	private void UpdateList()
	{
		if (ListItems == null)
		{
			return;
		}
	
		// The top row swaps only once it has fully left the top edge.
		float dist = Mathf.Max(transform.localPosition.y - _topY, 0);
		// Whole rows scrolled past topY: Y 350, topY 0, row 110 give 3.
		int topId = (int) (dist/(_totalItemHeight));
		int idDif = topId - _topIndex;

		//Update!
		if(idDif != 0)
		{
			int signFix = 0;

			// Scrolling down moves the first row to the end with data index _itemAmount +
			// _topIndex + k - 1; with a pool of 10, _topIndex 0 and topId 2 the ids are 10 and 11.
			while (idDif > 0)
			{
				signFix++;
				int id = _itemAmount + _topIndex + signFix - 1;
				idDif--;
				var item = ListItems[0];
				ListItems.RemoveAt(0);
				ListItems.Add(item);
				PlaceItem(item, id);

				// Slots past the data are hidden and disabled.
				if (id >= _data.Length)
				{
					item.enabled = false;
					item.gameObject.SetActive(false);
				}
				else
				{
					item.enabled = true;
					item.gameObject.SetActive(true);
					item.Populate(id+1, _data[id]);
				}
			}

			// Scrolling up moves the last row to the front with index _topIndex - k; _topIndex 3
			// and topId 1 give ids 2 then 1.
			while (idDif < 0)
			{
				signFix--;
				int id = _topIndex + signFix;
				idDif++;
				var item = ListItems[ListItems.Count-1];
				ListItems.RemoveAt(ListItems.Count-1);
				ListItems.Insert(0,item);
				PlaceItem(item, id);

				if (id < 0)
				{
					item.enabled = false;
					item.gameObject.SetActive(false);
				}
				else
				{
					item.enabled = true;
					item.gameObject.SetActive(true);
					item.Populate(id+1, _data[id]);
				}
			}
		}

		// check for squish
		for (int i= ListItems.Count-1; i >= 0; i--)
		{
			SetItemVisibility(ListItems[i]);
		}

		Count = _data.Length;

		if (BottomItems != null)
		{
			Count += BottomItems.Length;
			
			foreach (ListItemBase item in BottomItems)
			{
				SetItemVisibility(item);
			}
		}

		// Updated last because both loops work from the old top index.
		_topIndex = topId;
	}

	private void SetItemVisibility(ListItemBase item)
	{
		if (!item.enabled)
		{
			return;
		}

		// Depth of the row's top below the current scroll top: a row at -550 with the container at
		// 100 gives 450.
		float delta = Mathf.Abs(item.transform.localPosition.y) - transform.localPosition.y;

		if (delta > _totalHeight - _botBuffer)
		{
			item.gameObject.SetActive(false);
		}
		else
		{
			item.gameObject.SetActive(true);

			if (_useSquishing == false)
			{
				return;
			}

			// Scale is 1.5 - botBuffer / (totalHeight - delta); with height 800 and buffer 100,
			// delta 650 gives 0.83, while delta 500 gives 1.17 and full size. Rows past the hide
			// line never get here, so the result stays at 0.5 or above.
			float newY = 1 - (_botBuffer / (_totalHeight - delta)) + 0.5f;

			if (newY > 1)
			{
				item.transform.localScale = Vector3.one;
			}
			else
			{
				item.transform.localScale = new Vector3(1, newY, 1); //Squish!
			}
		}
	}

	private void CheckSquish(ListItemBase item, float currentDelta, float currentHeight, float botBuffer)
	{
		if (currentDelta < currentHeight + (_itemHeight + _itemBuffer) && _totalHeight > (currentHeight - currentDelta) - botBuffer)
		{
			item.gameObject.SetActive(true);

			float delta = _totalHeight - (currentHeight - currentDelta);

			if (delta < 0)
			{
				item.transform.localScale = new Vector3(1, 1 - Mathf.Abs(delta / botBuffer), 1);
			}
			else
			{
				item.transform.localScale = Vector3.one;
			}
		}
		else
		{
			item.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		if (!_scrollVelocityOn)
		{
			return;
		}

		// Passing false keeps momentum running while the stored delta is replayed.
		UpdateScroll(_lastDelta, false);

		// Decays by 10% a frame: a step of 20 falls below 0.01 after about 73 frames.
		_lastDelta *= 0.9f;

		if (Mathf.Abs(_lastDelta) < 0.01f)
		{
			_lastDelta = 0;
			_scrollVelocityOn = false;
			CancelInvoke("ScrollVelocity");
		}
	}

	private void OnDisable()
	{
		// With a registered scrollbar this hides it along with the list.
		if (OnDisabled != null)
		{
			OnDisabled();
		}
	}

	#endregion
}
