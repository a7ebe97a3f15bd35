/*
 * Keeps a ListItemContainer2 populated with the items whose IncludedInFilter accepts the current
 * filter text, passing an optional bottom prefab and bottom data along on each populate. Either
 * Initialize overload stores the items, subscribes to a text input and populates at once. Text
 * changes only record the filter and a timestamp, and Update repopulates once typing has paused
 * for FilterChangeThresholdSeconds. OnListPopulate subscribers are notified after each populate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class ItemListFilter : MonoBehaviour {
	private ListItemBase _listItemPrefab;
	private ListItemContainer2 _listItemContainer;
	private TextInput _filterTextInput;
	private InputField _canvasFilterTextInput;

	private float _lastFilterChangeTime = 0f;
	private float _lastListPopulateTime = 0f;
	
	/// <summary>
	/// Debounce delay: the list is rebuilt only after this long passes without a further filter
	/// change.
	/// </summary>
	[SerializeField] private float FilterChangeThresholdSeconds = 0.1f;

	private string _currentFilter = String.Empty;
	private System.Text.RegularExpressions.Regex _rightToLeftRegex = new System.Text.RegularExpressions.Regex("\\p{IsArabic}|\\p{IsHebrew}");
	private IFilterable[] _allItems;
	
	public event Action OnListPopulate;

	private ListItemBase _listContainer2BottomItemPrefab;
	private object[] _listContainer2BottomData;
	
	public System.Collections.Generic.List<IFilterable> CurrentFilterResults { get; private set; }
	
	public void Initialize(ListItemContainer2 listItemContainer, ListItemBase listItemPrefab, IFilterable[] allItems, TextInput filterTextInput, 
	                       ListItemBase bottomItemPrefab = null, object[] bottomData = null, Text visibleTextInput = null) {

		_allItems = allItems;
		_listItemPrefab = listItemPrefab;
		_listItemContainer = listItemContainer;
		_filterTextInput = filterTextInput;
		_filterTextInput.OnValueChange += FilterValueChangedCallback;
        
		_listContainer2BottomItemPrefab = bottomItemPrefab;
		_listContainer2BottomData = bottomData;
		_inputVisibleText = visibleTextInput;
		
		PopulateFiltered();
    }

	public void Initialize(ListItemContainer2 listItemContainer, ListItemBase listItemPrefab, IFilterable[] allItems, InputField filterTextInput, 
	                       ListItemBase bottomItemPrefab = null, object[] bottomData = null, Text visibleTextInput = null) {
		
		_allItems = allItems;
		_listItemPrefab = listItemPrefab;
		_listItemContainer = listItemContainer;
		_canvasFilterTextInput = filterTextInput;
		_canvasFilterTextInput.onValueChange.AddListener(FilterValueChangedCallback);
		
		_listContainer2BottomItemPrefab = bottomItemPrefab;
		_listContainer2BottomData = bottomData;
		_inputVisibleText = visibleTextInput;
		
		PopulateFiltered();
	}

	public void ClearFilter() {
		if(_filterTextInput != null) {
			_filterTextInput.Clear();
		}
		if(_canvasFilterTextInput != null) {
			_canvasFilterTextInput.text = String.Empty;
		}

		PopulateFiltered();
	}

	/// <summary>
	/// _updatingText blocks re-entry while the visible text is updated. The unconverted text
	/// becomes the filter, while the right-to-left fixed version is only displayed.
	/// </summary>
	private void FilterValueChangedCallback(string text) {
		if(_updatingText) {
			return;
		}

		_updatingText = true;

		_currentFilter = text;
		text = Localization.FixRightToLeft(text);

		if(_inputVisibleText != null) {
			_inputVisibleText.text = text;
		}
		
		_lastFilterChangeTime = Time.time;
		_updatingText = false;
	}

	private void CanvasFilterValueChangedCallback(InputField inputField) {
		_currentFilter = inputField.text;
		_lastFilterChangeTime = Time.time;
	}
	
	private IFilterable[] GetFilteredItems(string filterText) {
		
		// The filter is lowercased once here, and each item decides its own match against that
		// lowercase text.
		string lowerFilter = filterText.ToLower();
		System.Collections.Generic.List<IFilterable> items = new List<IFilterable>();
		foreach(IFilterable item in _allItems) {
			if(item.IncludedInFilter(lowerFilter)) {
				items.Add(item);
			}
		}

		return items.ToArray();
	}
	
	private void PopulateFiltered() {
		IFilterable[] filteredItems;
		
		// A null or empty filter shows the whole item array without building a new one.
		if(String.IsNullOrEmpty(_currentFilter)) {
			filteredItems = _allItems;
		} else {
			filteredItems = GetFilteredItems(_currentFilter);
		}
		
		// CurrentFilterResults is a fresh list each time, so callers holding the previous list
		// keep the old results.
		CurrentFilterResults = new System.Collections.Generic.List<IFilterable>(filteredItems);
		_listItemContainer.PopulateListItems(_listItemPrefab, filteredItems, false, _listContainer2BottomItemPrefab, _listContainer2BottomData);
		_lastListPopulateTime = Time.time;
		
		if(OnListPopulate != null) {
			OnListPopulate();
		}
	}

	/// <summary>
	/// True only when a change is newer than the last populate and the threshold has passed since
	/// it. For example, with the 0.1s default a change at 5.00s refreshes on the first frame after
	/// 5.10s; the populate time is then newer, and refreshing stops.
	/// </summary>
	private bool ShouldRefreshList {
		get {
			return _lastListPopulateTime < _lastFilterChangeTime &&
				(_lastFilterChangeTime + FilterChangeThresholdSeconds) < Time.time;
		}
	}
	
	private bool _updatingText;
	private Text _inputVisibleText;
	
	private void Update() {
		if(ShouldRefreshList) {
			PopulateFiltered();
		}
	}

	/// <summary>
	/// Clearing the event releases every subscriber's handler along with this component.
	/// </summary>
	private void OnDestroy() {
		OnListPopulate = null;
	}
}
