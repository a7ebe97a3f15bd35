/*
 * A singleton countdown to the next free slot-machine spin. Init runs only once GameManager is
 * initialised. It loads the seconds from the login response plus LatencyBuffer and calls
 * UpdateCountdown once per second. At zero the countdown stops and asks the client for the spin
 * amount, which goes on to SlotMachine. Show and Hide fade the widget through its GUIFader, and
 * Start places OrSprite between this widget and the slot button.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(GUIFader))]
public class TokenCountdown : JellySingleton<TokenCountdown, TokenCountdown>
{
    private const string TIME_FORMAT = "{0:00}:{1:00}:{2:00}";

    public exSpriteFont TimeText;
    public tk2dSprite Middle;
    public tk2dSprite RightBorder;
    public tk2dSprite LeftBorder;
    public Transform OrSprite;
    public int LatencyBuffer = 2;

    public int RemainingSeconds { get; private set; }
    public GUIFader Fader { get; private set; }

    public override void Init()
    {
        if (!JellySingletonHolder<GameManager, GameManager>.Instance.IsInit)
        {
            return;
        }

        Fader = GetComponent<GUIFader>();
        // The countdown ends LatencyBuffer seconds after the server's figure: 60 plus the default
        // 2 gives 62.
        RemainingSeconds = LoginResponseContainer.LoginResponse.NextFreeSlotSpinSeconds + LatencyBuffer;
        InvokeRepeating("UpdateCountdown", 0, 1);
    }

    void Start()
    {
        var position = RightBorder.transform.position;
        float leftX = position.x + RightBorder.GetBounds().extents.x;
        float rightX = JellySingletonHolder<SlotMachineButton, SlotMachineButton>.Instance.Button.LeftBorder.transform.position.x - JellySingletonHolder<SlotMachineButton, SlotMachineButton>.Instance.Button.LeftBorder.GetBounds().extents.x;
        // OrSprite sits at 44% of the gap between RightBorder's right edge and the slot button's
        // left edge: 100 and 200 give x = 144. Its y and z come from RightBorder's position.
        position.x = leftX + ((rightX - leftX) * .44f);

        OrSprite.transform.position = position;      
    }

    /// <summary>
    /// An inactive widget is activated and given until the end of the frame before the fader is
    /// checked. No fade happens when it is already visible or the free coin is showing.
    /// </summary>
    public IEnumerator Show()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            yield return new WaitForEndOfFrame();
        }

        if (Fader.IsVisible || (JellySingletonHolder<SlotMachine, SlotMachine>.Instance.FreeCoin != null && JellySingletonHolder<SlotMachine, SlotMachine>.Instance.FreeCoin.gameObject.activeSelf))
        {
            yield break;
        }

        yield return StartCoroutine(Fader.FadeIn());
    }

    public void Hide()
    {
        if (!Fader.IsVisible )
        {
            return;
        }
        Fader.FadeOut(null, true);
    }

    /// <summary>
    /// Shows the time first and then decrements, so 3 seconds display 00:00:03, 02, 01 and 00, and
    /// the token request follows on the 00 tick. TimeSpan.Hours excludes whole days, so 90000
    /// seconds (25 h) shows 01:00:00.
    /// </summary>
    void UpdateCountdown()
    {
        var timeSpan = TimeSpan.FromSeconds(RemainingSeconds);
        int hours = timeSpan.Hours;
        int minutes = timeSpan.Minutes;
        int seconds = timeSpan.Seconds;
        TimeText.text = string.Format(TIME_FORMAT, hours, minutes, seconds);
        TimeText.Commit();

        if (RemainingSeconds <= 0)
        {
            CancelInvoke("UpdateCountdown");
            UpdateTokens();
        }
        else
        {
            RemainingSeconds--;
        }
    }

    private void UpdateTokens()
    {
        JellySingletonHolder<ICKMClient, CKMClient>.Instance.GetSlotMachineSpinsAmount(OnGetSlotSpinsResponse);
    }

    /// <summary>
    /// The response is passed on only when a SlotMachine instance exists.
    /// </summary>
    private void OnGetSlotSpinsResponse(GetSlotSpinsAmountResponse getSlotSpinsAmountResponse)
    {
        if (JellySingletonHolder<SlotMachine, SlotMachine>.Instance != null)
        {
            JellySingletonHolder<SlotMachine, SlotMachine>.Instance.UpdateTokens(getSlotSpinsAmountResponse);
        }
    }
}
