using System;
using System.Collections.Generic;

/// <summary>
/// The player's news (attacks, steals, promo uses, friends who joined): takes the login's news and
/// the news that later server responses carry while playing, counts the unread ones against the
/// last time the player read the news (kept by SaveManager), and hands them to the listeners
/// (GameManager, the news menu, the side menu's counter).
/// </summary>
public class NewsManager : JellySingleton<NewsManager, NewsManager>
{
    #region Delegates

    /// <param name="news">The processed items, newest first.</param>
    /// <param name="amountUnread">How many of them are unread.</param>
    /// <param name="receivedWhilePlaying">True for news that came with a response while playing.</param>
    /// <param name="secondsSinceLastReadNews">Seconds since the player last read the news.</param>
    public delegate void ProcessNewsHandler(INewsItem[] news, int amountUnread, bool receivedWhilePlaying,
        double secondsSinceLastReadNews);
    #endregion

    #region Events

    public event ProcessNewsHandler OnProcessNews;
    #endregion

    #region Variables

    private bool _isSubscribed;
    #endregion

    #region Public Properties

    /// <summary>
    /// Unread items processed since the news were last marked read.
    /// </summary>
    public int UnreadNewsCount { get; private set; }
    #endregion

    #region Public Functions

    public override void Init()
    {
    }

    /// <summary>
    /// Processes the login's news.
    /// </summary>
    public void ProcessNews(NewsItem[] news)
    {
        ProcessNews(news, false);
    }

    /// <summary>
    /// Sorts the items newest first, counts the unread ones and raises OnProcessNews. An item is
    /// unread when it arrived while playing or happened after the last read time.
    /// </summary>
    public void ProcessNews(NewsItem[] news, bool receivedWhilePlaying)
    {
        var items = new List<INewsItem>();
        if (news != null)
        {
            foreach (NewsItem item in news)
            {
                if (item != null)
                {
                    items.Add(item);
                }
            }
        }
        items.Sort((a, b) => a.CompareTo(b));

        double secondsSinceLastRead = GetSecondsSinceLastReadNews();
        int unread = 0;
        foreach (INewsItem item in items)
        {
            if (receivedWhilePlaying || secondsSinceLastRead > item.SecondsAgo)
            {
                unread++;
            }
        }

        UnreadNewsCount += unread;

        if (OnProcessNews != null)
        {
            OnProcessNews(items.ToArray(), unread, receivedWhilePlaying, secondsSinceLastRead);
        }
    }

    /// <summary>
    /// The player read the news: nothing is unread, and the read time is saved.
    /// </summary>
    public void MarkAllNewsAsRead()
    {
        UnreadNewsCount = 0;
        SaveManager.SetLastReadNewsDateTime();
    }
    #endregion

    #region Private Functions

    /// <summary>
    /// Subscribes in Start, after the level load dropped the client's old subscribers: every later
    /// response may carry news that arrived while playing.
    /// </summary>
    private void Start()
    {
        if (_isSubscribed || CKMClient.Instance == null)
        {
            return;
        }

        CKMClient.Instance.OnServerResponse += OnServerResponse;
        _isSubscribed = true;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (_isSubscribed && CKMClient.Instance != null)
        {
            CKMClient.Instance.OnServerResponse -= OnServerResponse;
        }
    }

    /// <summary>
    /// News that come with any response but the login's (which GameManager hands over itself).
    /// </summary>
    private void OnServerResponse(BaseServerResponse response)
    {
        if (response == null || response is LoginResponse || response.News == null || response.News.Length == 0)
        {
            return;
        }
        ProcessNews(response.News, true);
    }

    private static double GetSecondsSinceLastReadNews()
    {
        DateTime lastRead = SaveManager.GetLastReadNews();
        if (lastRead == DateTime.MinValue)
        {
            return double.MaxValue;
        }
        return (DateTime.Now - lastRead).TotalSeconds;
    }
    #endregion
}
