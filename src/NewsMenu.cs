/*
 * Top-menu page that lists received news in a pooled scrolling list. Init creates a holder with a
 * ListItemContainer2, sizes it from TopMenu's scroll area, and subscribes to NewsManager, whose
 * batches are prepended to the list. Show clears the unread counter and hands the holder to
 * TopMenu; Hide marks all news read and lets queued popups appear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewsMenu : JellySingleton<NewsMenu, NewsMenu>, ITopMenuContent
{
	private GameObject NewsHolder;
    public NewsMenuItem NewsItemPrefab;
    public tk2dSprite NoNewsText;
	
	public Scrollbar NewsScrollbar;
    
    private ListItemContainer2 _newsContainer;

    private const string TITLE_TEXT = "ISLAND NEWS!";
    
	public Vector3 ContentOffset = new Vector3(-4f, 0f, 0f);
	public Vector3 ContentOffsetWeb = new Vector3(0, 0, 0);
	
	public Vector3 NoNewsWebScale = new Vector3(1.5f, 1.5f, 1f);
	public Vector3 NoNewsWebPosition = new Vector3(0f, -325f, 0f);

	public IEnumerator Show()
	{
		JellySingleton<SideMenu>.Instance.NewsCounter.SetNotifications(0);

		TopMenu.Instance.gameObject.SetActive(true);
		gameObject.SetActive(true);

		NewsHolder.SetActive(true);

		Reset();

		TopMenu.Instance.PinCloseToTop();
	
		// Waits until TopMenu has finished showing the page.
		yield return StartCoroutine(TopMenu.Instance.Show(this, NewsHolder, false, TITLE_TEXT));
	}

	public void Hide()
	{
		OtherPlayerIslandManager.Instance.ReturnToWheel();
		// Marks news read when closing, not when opening.
		NewsManager.Instance.MarkAllNewsAsRead();
		Disable();
		JellySingleton<GUIManager>.Instance.ShowQueuedPopups();
	}

	private void Disable()
	{
		if (NewsScrollbar != null)
		{
			NewsScrollbar.gameObject.SetActive(false);
		}

		if (NewsHolder != null)
		{
			NewsHolder.SetActive(false);
		}
		gameObject.SetActive(false);
	}

	public void Reset()
	{
	}

	public override void Init()
	{
		// If the game isn't initialized yet nothing is subscribed and NewsHolder stays null.
		if (GameManager.Instance.IsInit == false)
			return;

		NewsManager.Instance.OnProcessNews += OnProcessNewsCallback;
		
		NewsHolder = new GameObject("News Items");
        NewsHolder.transform.parent = transform;

        _newsContainer = NewsHolder.AddComponent<ListItemContainer2>();

		InitializeScrollBar();

		// Top Y relative to this menu, mask height from TopMenu's bottom position plus 55, and the
		// fold's half-height as the squish depth.
		_newsContainer.Init((TopMenu.Instance.Scroll.position - transform.position).y,
		                    TopMenu.Instance.BottomYPosition + 55f,
		                    TopMenu.Instance.ScrollFold.Bounds.extents.y);

		NewsHolder.transform.localPosition = Vector3.zero + ContentOffset;
	}

    private void OnProcessNewsCallback(INewsItem[] news, int amountUnread, bool receivedWhilePlaying, double secondsSinceLastReadNews)
    {
        AddNewsItemsToMenu(news);
    }

	private void InitializeScrollBar()
	{
		// No scrollbar is registered with the container, which is why Disable checks it for null.
		Destroy(NewsScrollbar.gameObject);
		NewsScrollbar = null;
	}

	private void Start()
	{
		Disable();
	}

	public bool IsNoNewsTextDisplayed
	{
		get { return NoNewsText.gameObject.activeSelf; }
		private set { NoNewsText.gameObject.SetActive(value); }
	}

	private void AddNewsItemsToMenu(INewsItem[] newsItems)
	{
		if (newsItems.Length > 0 && IsNoNewsTextDisplayed)
			IsNoNewsTextDisplayed = false;

		// Each batch goes before existing entries, so newer batches appear first; the first batch
		// also builds the row pool from the prefab.
		_newsContainer.PopulateListItems(NewsItemPrefab, newsItems, addAtStart: true);
	}
}
