/*
 * Shows one sliding message panel at a time for attack, steal and robbed-by news, plus a
 * finished-last-island notice. Any request that arrives while a panel is visible is queued. Each
 * Show method fills MessageText, colors the player name and cash by character index, picks the
 * icon and buttons, then starts the Show coroutine, which slides the panel in with MoveTween. Hide
 * slides the panel back to the position captured at initialization. OnHideComplete then runs the
 * stored close callback, deactivates the object, and either replays the next queued request or
 * reopens the finished-island notice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MideRel.Logs;
using MideRel.Utils;
using PirateKings.Input;
using UnityEngine;

[RequireComponent(typeof(MoveTween))]
public class ActionPopup : JellySingleton<ActionPopup, ActionPopup>
{
    /// <summary>
    /// Holds one postponed Show request. The parameters are boxed in the same order as the matching
    /// Show method's arguments, and OnHideComplete casts them back by position, so the two must
    /// stay in step.
    /// </summary>
    public class ActionQueue
    {
        public enum ActionQueueType
        {
            Attack,
            AttackedBy,
            AttackBlocked,
            Steal,
            StolenBy
        }

        public object[] parameters;
        public ActionQueueType type;

        public ActionQueue(ActionQueueType type, params object[] parameters)
        {
            this.type = type;
            this.parameters = parameters;
        }
    }

    private const string ATTACK_EFFECT_DESIGNATOR = "@";

    private const string BACKGROUND_TEXTURE = "mini_popup_bg";

    private const string STEAL_TEXT_FORMAT = "You stole ${0:n0}\nfrom {1}!";
    private const string INTERRUPTED_STEAL_TEXT_FORMAT = "Someone found\n{0} first!\nYou get only ${1}";
    private const string ATTACKED_TEXT_FORMAT = "You attacked {0}'s\n{1} and {2} it!";
    private const string ATTACK_VERB = "attacked";
    private const string REVERNGE_VERB = "revenged";
    private const string ATTACKED_BY_UNFORMATTED = "{0} just {1}\nand @{2} your {3}!";
    private const string SHIELDED_UNFORMATTED = "{0} just {1}\nyou but you had a shield!";
    private const string ROBBED_UNFORMATTED = "{0} just stole\n${1:N0} from you!";

    private const string ATTACKED_BY_TEXTURE = "Cannon";
    private const string DEFENDED_TEXTURE = "Shield";
    private const string ROBBED_TEXTURE = "Skull";

    private const string DAMAGE_TEXT_FORMAT = "You damaged {0}'s\n{1} and won ${2}";
    private const string DESTROY_TEXT_FORMAT = "You destroyed {0}'s\n{1} and won ${2}";
    private const string BLOCK_TEXT_FORMAT = "{0} blocked your\nattack, you get ${1}";
    private const string DAMAGED = "damaged";
    private const string DESTROYED = "destroyed";
    private const string NEW_ISLANDS_TEXT = "More NEW islands coming soon!";
    private const string KEEP_PLAYING_TEXT = "* you can keep playing on this island for now";

    public exSpriteFont MessageText;
    public exSpriteFont MessageText2;

    public Vector3 VisiblePosition;
    public Vector3 NoIconVisiblePosition;
    public Vector3 ContentPosition;
    public Vector3 NoButtonContentPosition;

    public Transform Content;
    public GameObject OKButton;
    public GameObject SmallOKButton;
    public GameObject BragButton;
    public tk2dSprite Icon;
    public tk2dSprite IconBackground;
    public tk2dSprite IconFrame;
    public Vector3 IconPosition = new Vector3(-243.3975f, -168.0439f, -2f);
    public Vector3 StealIconPosition = new Vector3(-245.7212f, -169.499f, -2f);
    public Vector3 FinishedIslandContentPosition = new Vector3(-192.4478f, -129.4721f, -1f);
    public Vector3 FinishedIslandVisiblePosition = new Vector3(0, 250.0317f, -9f);
    public Vector3 ShieldIconSize = new Vector3(0.65f, 0.65f, 0.65f);

    public float SlideTime = 0.75f;
    public float IconTextOffset = 154.7756f;
    public float IconText2Offset = 159;
    public bool Visible = false;

    public Transform Buttons;
    public Transform Texts;
    public Vector3 ButtonsWebPosition = new Vector3(-52.7f, -105f, 0);
    public Vector3 TextsWebPosition = new Vector3(-206.85f, -130f, 0);

    private float _initialTextPosX;
    private float _initialText2PosX;

    private Vector3 _invisiblePosition;
    private MoveTween _moveTween;
    /// <summary>
    /// Requests made while Visible is true, replayed first in first out, one per completed hide.
    /// </summary>
    private readonly Queue<ActionQueue> _queuedMessages = new Queue<ActionQueue>();
    /// <summary>
    /// _onPopupClosed runs in OnHideComplete after the slide-out finishes. _onPopupCloseClicked is
    /// set only by ShowAttack and runs inside Hide as soon as hiding starts.
    /// </summary>
    private Action _onPopupClosed;
    private Action _onPopupCloseClicked;
    /// <summary>
    /// Set when Show hid the statistics camera, so that OnHideComplete may show it again.
    /// </summary>
    private bool _hidStatisticsCamera;
    private bool _initialized;
    private BragManager.BragType _currentBragType;
    private SimplePlayer _currentPlayer;
    private string _bragParameter;
    /// <summary>
    /// True while the finished-island notice is up. A new request then hides it so the queued
    /// message can play, and GotCloseEvent refuses to dismiss it.
    /// </summary>
    private bool _isFinishedIslandVisible;

    private Transform _transform;

    #region Private methods

    public override void Init()
    {
        Initialize();
    }

    public void Initialize()
    {
        // The guard keeps GotCloseEvent from being subscribed twice when both Init and a direct
        // call run.
        if (_initialized)
            return;

        _initialized = true;
        _transform = transform;
        _moveTween = GetComponent<MoveTween>();
        // The local position at first initialization becomes the off-screen rest position that
        // Hide slides back to, so the panel is expected to sit there at this point.
        _invisiblePosition = _transform.localPosition;   

        // MessageText2 is only used by the finished-island notice, so it starts switched off.
        if (MessageText2.gameObject.activeSelf)
        {
            MessageText2.gameObject.SetActive(false);
        }

        AndroidInputManager.Instance.OnCloseMenu += GotCloseEvent;
    }

    /// <summary>
    /// Close-menu handler. It returns false, leaving the event to other handlers, while the popup
    /// is inactive or the finished-island notice is up. Otherwise it hides the popup and returns
    /// true.
    /// </summary>
    private bool GotCloseEvent()
    {
        if (!gameObject.activeSelf || _isFinishedIslandVisible) return false;
        Hide();
        return true;
    }

    private void OnHideComplete()
    {
        _isFinishedIslandVisible = false;
        // The camera is shown again only if Show hid it and the side menu is still open on the
        // profile. Otherwise the flag stays set.
        if (_hidStatisticsCamera && SideMenu.Instance.LeftMenuIsOpen && SideMenu.Instance.Profile.activeSelf)
        {
            _hidStatisticsCamera = false;
            StatisticsCamera.Instance.Show();
        }

        // The callback is cleared after running so that a later hide cannot fire it again.
        if (_onPopupClosed != null)
        {
            _onPopupClosed();
            _onPopupClosed = null;
        }

        if (MessageText2.gameObject.activeSelf)
        {
            MessageText2.gameObject.SetActive(false);
        }

        LegacyInputManager.Instance.ClearModal();
        gameObject.SetActive(false);

        // Visible is cleared before dequeuing so that the replayed Show call renders instead of
        // queueing itself again.
        Visible = false;

        // Unboxing needs exact types, so the queued time must be a float and the amounts must be
        // ints. The Show signatures guarantee this when they enqueue.
        if (_queuedMessages.Count > 0)
        {
            var action = _queuedMessages.Dequeue();
            var parameters = action.parameters;
            switch (action.type)
            {
                case ActionQueue.ActionQueueType.Attack:
                    ShowAttack(parameters[0] as SimplePlayer, parameters[1] as string, (bool) parameters[2],
                        parameters[3] as string, parameters[4] as Action);
                    break;
                case ActionQueue.ActionQueueType.AttackedBy:
                    ShowAttackedBy(parameters[0] as string, parameters[1] as AttackNewsData, (float) parameters[2],
                        parameters[3] as Action);
                    break;
                case ActionQueue.ActionQueueType.AttackBlocked:
                    ShowAttackBlocked(parameters[0] as SimplePlayer, parameters[1] as string, 
                        parameters[2] as Action);
                    break;
                case ActionQueue.ActionQueueType.Steal:
                    var stolen = (int) parameters[1];
                    var interrupted = (bool) parameters[2];
                    ShowSteal(parameters[0] as SimplePlayer, stolen, interrupted, parameters[3] as Action);
                    break;
                case ActionQueue.ActionQueueType.StolenBy:
                    var robbed = (int) parameters[1];
                    ShowRobbedBy(parameters[0] as string, robbed, (float) parameters[2], parameters[3] as Action);
                    break;
                default:
                    // A request type with no case here throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
        else
        {
            // With the queue empty, the finished-island notice may come back, subject to
            // ReopenFinishedLastIsland's checks.
            ReopenFinishedLastIsland();
        }
    }

    /// <summary>
    /// Colors characters from index up to, but not including, lastIndex. For example, (5, 8) colors
    /// three characters.
    /// </summary>
    private void ColorText(int index, int lastIndex, Color color)
    {
        for (var i = index; i < lastIndex; i++)
        {
            MessageText.ColorChar(i, color);
        }
    }

    /// <summary>
    /// There is no yield before the end, so the whole body runs at StartCoroutine. It marks the
    /// popup visible, hides the statistics camera if it is showing, and slides the panel to
    /// position.
    /// </summary>
    private IEnumerator Show(Vector3 position, float time = 0)
    {
        Visible = true;
        if (!gameObject.activeSelf) gameObject.SetActive(true);

        if (StatisticsCamera.Instance.IsVisible)
        {
            StatisticsCamera.Instance.Hide();
            _hidStatisticsCamera = true;
        }

        // Clearing the completion handler stops an earlier slide-out from calling OnHideComplete
        // once this slide-in replaces it.
        _moveTween.OnTweenComplete = null;
        _moveTween.Play(position, SlideTime);

        // A positive time hides the panel after the slide plus the display time; for example, time
        // 3 with SlideTime 0.75 calls Hide after 3.75 s. A time of zero or less cancels any
        // pending auto-hide, so the panel stays until Hide is called.
        if (time > 0)
        {
            Invoke("Hide", time + SlideTime);
        }
        else
        {
            CancelInvoke("Hide");
        }

        yield break;
    }

    /// <summary>
    /// Layout for messages that need a tap: the icon is hidden, and the panel shows either one OK
    /// button or a small OK plus Brag, with those buttons passed to SetModal. It also hides the
    /// side menu, slides in the top-right menu and shows without a timeout.
    /// </summary>
    private void ShowBlockingMessage(bool withBrag = false)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        if (GUIManager.Instance.SideMenuSlider.IsVisible)
        {
            GUIManager.Instance.HideSideMenu();
        }

        if (!GUIManager.Instance.TopRightMenuSlider.IsVisible)
            GUIManager.Instance.TopRightMenuSlider.SlideIn(null);

        Icon.gameObject.SetActive(false);
        IconBackground.gameObject.SetActive(false);
        IconFrame.gameObject.SetActive(false);

        if (withBrag)
        {
            SmallOKButton.SetActive(true);
            BragButton.SetActive(true);
            OKButton.SetActive(false);
            LegacyInputManager.Instance.SetModal(SmallOKButton, BragButton);
        }
        else
        {
            SmallOKButton.SetActive(false);
            BragButton.SetActive(false);
            OKButton.SetActive(true);
            LegacyInputManager.Instance.SetModal(OKButton);
        }

        Content.localPosition = ContentPosition;
        StartCoroutine(Show(NoIconVisiblePosition));
    }

    public void ShowSteal(SimplePlayer player, int stolenAmount, bool interrupted, Action callback = null)
    {
        // While a panel is visible the request is queued. If that panel is the finished-island
        // notice, it is hidden so the queue moves on.
        if (Visible)
        {
            _queuedMessages.Enqueue(new ActionQueue(ActionQueue.ActionQueueType.Steal,
                player, stolenAmount, interrupted, callback));
            if (_isFinishedIslandVisible)
            {
                Hide();
            }
            return;
        }

        var stolenAmountTxt = stolenAmount.ToString("N0");
        var text = interrupted
            ? string.Format(INTERRUPTED_STEAL_TEXT_FORMAT, player.Name, stolenAmountTxt)
            : string.Format(STEAL_TEXT_FORMAT, stolenAmountTxt, player.Name);
        MessageText.text = text;

        MessageText.ClearColors();

        int startIndex;
        int endIndex;
        // In the interrupted text {0} is the first placeholder, so its template index (14, after
        // "Someone found\n") is also the name's index in the formatted text. In the normal text
        // the name follows "from ", which gives LastIndexOf("from") + 5. The colored range is the
        // name's length plus one.
        startIndex = interrupted ? INTERRUPTED_STEAL_TEXT_FORMAT.IndexOf("{") : text.LastIndexOf("from") + 5;
        endIndex = startIndex + player.Name.Length + 1;
        ColorText(startIndex, endIndex, Color.cyan);

        // The yellow range starts at the first '$' and covers the sign plus the formatted amount.
        // For example, 1234 formats with N0 as "1,234" in an English culture, giving six
        // characters.
        startIndex = text.IndexOf("$");
        endIndex = startIndex + stolenAmountTxt.Length + 1;
        ColorText(startIndex, endIndex, Color.yellow);

        MessageText.Commit();

        // These three values are what Brag sends if the player taps the Brag button.
        _bragParameter = stolenAmount.ToString("N0");
        _currentPlayer = player;
        _currentBragType = BragManager.BragType.Steal;

        // Brag is offered only when FacebookProxy reports the player's Facebook id as a friend.
        var withBrag = JBSingleton<FacebookProxy>.Instance.IsFriend(player.FBID.ToString());
        ShowBlockingMessage(withBrag);
        _onPopupClosed = callback;
    }

    /// <summary>
    /// Called from the Brag button. It uses the player, brag type and parameter stored by the last
    /// ShowSteal, ShowAttack or ShowAttackBlocked.
    /// </summary>
    public void Brag()
    {
        BragManager.IsBraggingInitiated = true;
        BragManager.Brag(_currentPlayer.FBID.ToString(), _currentBragType, _bragParameter, BragCallback);
    }

    /// <summary>
    /// Clears the bragging flag, logs the post id or the failure reason at Trace level, and hides
    /// the popup in either case.
    /// </summary>
    private void BragCallback(bool didSucceed, string postId, string reason)
    {
        BragManager.IsBraggingInitiated = false;
        if (didSucceed)
            JalsaVio.Log("Brag posted successfully: {0}", JalsaVio.LogLevelType.Trace, postId);
        else
            JalsaVio.Log("Brag posting failed: {0}", JalsaVio.LogLevelType.Trace, reason);

        Hide();
    }

    /// <summary>
    /// Queues the same way as ShowSteal. The callback goes to _onPopupCloseClicked, so it fires
    /// when Hide starts rather than after the slide-out.
    /// </summary>
    public void ShowAttack(SimplePlayer player, string attackedItem, bool isDestroyed, string wonCash, Action callback = null)
    {
        if (Visible)
        {
            _queuedMessages.Enqueue(new ActionQueue(ActionQueue.ActionQueueType.Attack,
                player, attackedItem, isDestroyed, wonCash, callback));
            if (_isFinishedIslandVisible)
            {
                Hide();
            }
            return;
        }

        var index = 0;
        if (isDestroyed)
        {
            MessageText.text = string.Format(DESTROY_TEXT_FORMAT, 
                player.Name, attackedItem.ToLower(), wonCash);
            // {0} is the first placeholder, so its template index is where the name starts: 14
            // after "You destroyed " and 12 after "You damaged ".
            index = DESTROY_TEXT_FORMAT.IndexOf("{");
        }
        else
        {
            MessageText.text = string.Format(DAMAGE_TEXT_FORMAT, 
                player.Name, attackedItem.ToLower(), wonCash);
            index = DAMAGE_TEXT_FORMAT.IndexOf("{");
        }

        MessageText.ClearColors();

        var startIndex = index;
        // The range is the name's length plus two. For "Bob" starting at 14 it colors indices 14
        // to 18, the name with its "'s".
        var endIndex = startIndex + player.Name.Length + 2;
        ColorText(startIndex, endIndex, Color.cyan);

        // LastIndexOf finds the '$' in front of the won cash, and the range covers that sign plus
        // wonCash's characters.
        startIndex = MessageText.text.LastIndexOf("$");
        endIndex = startIndex + wonCash.Length + 1;
        ColorText(startIndex, endIndex, Color.yellow);

        MessageText.Commit();

        // The brag parameter is the lowercased item, and the brag type follows isDestroyed.
        _bragParameter = attackedItem.ToLower();
        _currentPlayer = player;
        _currentBragType = isDestroyed ? BragManager.BragType.AttackDestroy : BragManager.BragType.AttackDamage;

        var withBrag = JBSingleton<FacebookProxy>.Instance.IsFriend(player.FBID.ToString());
        ShowBlockingMessage(withBrag);
        _onPopupCloseClicked = callback;
    }

    /// <summary>
    /// Same flow as ShowAttack, but the callback runs after the slide-out. The name opens the text,
    /// so its cyan range starts at 0 and covers only the name itself.
    /// </summary>
    public void ShowAttackBlocked(SimplePlayer player, string gainedGold, Action callback = null)
    {
        if (Visible)
        {
            _queuedMessages.Enqueue(new ActionQueue(ActionQueue.ActionQueueType.AttackBlocked,
                player, gainedGold, callback));
            if (_isFinishedIslandVisible)
            {
                Hide();
            }
            return;
        }

        MessageText.text = string.Format(BLOCK_TEXT_FORMAT, 
            player.Name, gainedGold);

        MessageText.ClearColors();
        var index = 0;
        index = BLOCK_TEXT_FORMAT.IndexOf("{");
        var startIndex = index;
        var endIndex = startIndex + player.Name.Length;
        ColorText(startIndex, endIndex, Color.cyan);

        startIndex = MessageText.text.LastIndexOf("$");
        endIndex = startIndex + gainedGold.Length + 1;
        ColorText(startIndex, endIndex, Color.yellow);

        MessageText.Commit();

        // A shield brag carries no parameter.
        _bragParameter = string.Empty;
        _currentPlayer = player;
        _currentBragType = BragManager.BragType.AttackShield;
        var withBrag = JBSingleton<FacebookProxy>.Instance.IsFriend(player.FBID.ToString());
        ShowBlockingMessage(withBrag);
        _onPopupClosed = callback;
    }

    /// <summary>
    /// News layout without buttons: the icon is shown, the content sits at NoButtonContentPosition,
    /// and the panel can auto-hide after time.
    /// </summary>
    public void ShowAttackedBy(string playerName, AttackNewsData attackNewsData, float time = 0, Action callback = null)
    {
        if (Visible)
        {
            _queuedMessages.Enqueue(new ActionQueue(ActionQueue.ActionQueueType.AttackedBy,
                playerName, attackNewsData, time, callback));
            if (_isFinishedIslandVisible)
            {
                Hide();
            }
            return;
        }

        Icon.transform.localPosition = IconPosition;

        MessageText.ClearColors();
        int startIndex;
        int endIndex;

        var verb = attackNewsData.Type == AttackType.Revenge ? REVERNGE_VERB : ATTACK_VERB;
        // In every case the attacker's name is the first placeholder, at template index 0, and is
        // colored cyan.
        switch (attackNewsData.Result)
        {
            // A shield result has no result word. It uses the shield sprite scaled to
            // ShieldIconSize, while the other cases reset the scale to one.
            case AttackResult.Shield:
                MessageText.text = string.Format(SHIELDED_UNFORMATTED, playerName, verb);
                startIndex = SHIELDED_UNFORMATTED.IndexOf("{");
                endIndex = startIndex + playerName.Length;
                ColorText(startIndex, endIndex, Color.cyan);
                Icon.SetSprite(DEFENDED_TEXTURE);
                Icon.scale = ShieldIconSize;
                break;
            case AttackResult.DestroyedItem:
                MessageText.text = string.Format(ATTACKED_BY_UNFORMATTED, playerName, verb,
                    DESTROYED,
                    IslandItemNameConverter.GetItemName(attackNewsData.AttackedItem));
                startIndex = ATTACKED_BY_UNFORMATTED.IndexOf("{");
                endIndex = startIndex + playerName.Length;
                ColorText(startIndex, endIndex, Color.cyan);

                // The '@' in front of {2} marks where the result word begins. Its index is read
                // first, then the marker is removed, which shifts every later character left by
                // one, so the index now points at the word's first letter. The name comes before
                // the marker, so its indices are unchanged.
                startIndex = MessageText.text.IndexOf("@");
                MessageText.text = MessageText.text.Replace("@", string.Empty);

                // The destroyed word is colored red, while the damaged case below uses yellow.
                endIndex = startIndex + DESTROYED.Length;
                ColorText(startIndex, endIndex, Color.red);

                Icon.SetSprite(ATTACKED_BY_TEXTURE);
                Icon.scale = Vector3.one;
                break;
            case AttackResult.DamagedItem:
                MessageText.text = string.Format(ATTACKED_BY_UNFORMATTED, playerName, verb,
                    DAMAGED,
                    IslandItemNameConverter.GetItemName(attackNewsData.AttackedItem));
                startIndex = ATTACKED_BY_UNFORMATTED.IndexOf("{");
                endIndex = startIndex + playerName.Length;
                ColorText(startIndex, endIndex, Color.cyan);

                startIndex = MessageText.text.IndexOf("@");
                MessageText.text = MessageText.text.Replace("@", string.Empty);
                endIndex = startIndex + DAMAGED.Length;
                ColorText(startIndex, endIndex, Color.yellow);

                Icon.SetSprite(ATTACKED_BY_TEXTURE);
                Icon.scale = Vector3.one;
                break;
        }

        MessageText.Commit();
        OKButton.SetActive(false);
        SmallOKButton.SetActive(false);
        BragButton.SetActive(false);
        Icon.gameObject.SetActive(true);
        IconBackground.gameObject.SetActive(true);
        IconFrame.gameObject.SetActive(true);
        Content.localPosition = NoButtonContentPosition;
        // The object is activated before StartCoroutine because Unity cannot start a coroutine on
        // an inactive GameObject.
        if (!gameObject.activeSelf) gameObject.SetActive(true);
        StartCoroutine(Show(VisiblePosition, time));
        _onPopupClosed = callback;
    }

    /// <summary>
    /// Same layout as ShowAttackedBy, with the skull sprite moved to StealIconPosition. The name at
    /// template index 0 is cyan, and the '$' with the amount is yellow.
    /// </summary>
    public void ShowRobbedBy(string playerName, int stolenAmount, float time = 0, Action callback = null)
    {
        if (Visible)
        {
            _queuedMessages.Enqueue(new ActionQueue(ActionQueue.ActionQueueType.StolenBy,
                playerName, stolenAmount, time, callback));
            if (_isFinishedIslandVisible)
            {
                Hide();
            }
            return;
        }

        var stolenAmountTxt = stolenAmount.ToString("N0");
        MessageText.text = string.Format(ROBBED_UNFORMATTED, playerName, stolenAmountTxt);
        MessageText.ClearColors();
        var startIndex = ROBBED_UNFORMATTED.IndexOf("{");
        var endIndex = startIndex + playerName.Length;
        ColorText(startIndex, endIndex, Color.cyan);

        startIndex = MessageText.text.LastIndexOf("$");
        endIndex = startIndex + stolenAmountTxt.Length + 1;
        ColorText(startIndex, endIndex, Color.yellow);

        MessageText.Commit();
        OKButton.SetActive(false);
        SmallOKButton.SetActive(false);
        BragButton.SetActive(false);
        Icon.gameObject.SetActive(true);
        Icon.scale = Vector3.one;
        IconBackground.gameObject.SetActive(true);
        IconFrame.gameObject.SetActive(true);
        Icon.SetSprite(ROBBED_TEXTURE);
        Icon.transform.localPosition = StealIconPosition;
        Content.localPosition = NoButtonContentPosition;
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        StartCoroutine(Show(VisiblePosition, time));

        _onPopupClosed = callback;
    }

    /// <summary>
    /// Does not check Visible or queue. It sets _isFinishedIslandVisible first, so close-menu
    /// events are ignored and incoming requests hide it.
    /// </summary>
    public IEnumerator ShowFinishedLastIsland(float time = 0, Action callback = null)
    {
        _isFinishedIslandVisible = true;
        MessageText.text = NEW_ISLANDS_TEXT;
        MessageText.ClearColors();
        // Indices 5 to 7 are "NEW", just after "More ".
        ColorText(5, 8, Color.yellow);
        MessageText.Commit();
        MessageText2.gameObject.SetActive(true);
        MessageText2.text = KEEP_PLAYING_TEXT;
        MessageText2.Commit();
        OKButton.SetActive(false);
        SmallOKButton.SetActive(false);
        BragButton.SetActive(false);
        Icon.gameObject.SetActive(false);
        IconBackground.gameObject.SetActive(false);
        IconFrame.gameObject.SetActive(false);
        Content.localPosition = FinishedIslandContentPosition;
        _onPopupClosed = callback;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }
        yield return StartCoroutine(Show(FinishedIslandVisiblePosition, time));
    }

    #endregion

    /// <summary>
    /// Hides the popup.
    /// </summary>
    public void Hide()
    {
        // When active, the panel slides out and OnHideComplete runs from the tween's completion
        // handler. When inactive, OnHideComplete runs at once, so the callbacks and the queue
        // still advance.
        if (gameObject.activeSelf)
        {
            _moveTween.OnTweenComplete = OnHideComplete;
            _moveTween.Play(_invisiblePosition, SlideTime);
        }
        else
        {
            OnHideComplete();
        }
        
        // This callback runs immediately, before the slide-out ends, and only once.
        if (_onPopupCloseClicked != null)
        {
            _onPopupCloseClicked();
            _onPopupCloseClicked = null;
        }
    }

    private void ReopenFinishedLastIsland()
    {
        // The notice comes back only when it is not already up and the island view is showing with
        // no transition. The side menu must also be fully closed (slide progress 0), and the last
        // island must be finished.
        if (_isFinishedIslandVisible || TransitionManager.Instance.CurrentState != TransitionManager.TransitionState.MyIslandView
            || TransitionManager.Instance.IsTransitioning || SideMenu.Instance.DraggbleUI.CurrentSlideProgress > 0
            || !IslandManager.Instance.DidFinishMaxIsland)
        {
            return;
        }
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        StartCoroutine(ShowFinishedLastIsland());
    }
}
