using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A load-test bot: its own game client (a CKMClient copy allowed next to the game's) logs in to the
/// chosen server as a player of its own and spins the wheel, one action after a random delay, until
/// its spins run out or the server cannot be reached. Counts the client's timeouts.
/// </summary>
public class StressTestBot : MonoBehaviour
{
    #region Variables

    private CKMClient _client;
    private int _botId;
    private int _spinResult = -1;
    private bool _isWaitingForResponse;
    #endregion

    #region Public Properties

    /// <summary>
    /// True from the start until the bot stopped (no spins left, or no server).
    /// </summary>
    public bool IsActive { get; private set; }

    /// <summary>
    /// Requests of this bot that timed out.
    /// </summary>
    public int Timeouts { get; private set; }

    /// <summary>
    /// Spins this bot made.
    /// </summary>
    public int SpinCount { get; private set; }
    #endregion

    #region Public Functions

    /// <summary>
    /// Logs the bot in as player "botId" with the other bots as its Facebook friends, then spins.
    /// </summary>
    /// <param name="botId">The bot's id, also its Facebook id.</param>
    /// <param name="server">The server to load.</param>
    /// <param name="spinResult">The wheel result to ask for (a cheat of dev servers), -1 for none.</param>
    /// <param name="friends">The Facebook ids of all bots of the test.</param>
    public void StartBot(int botId, CKMClient.ServerType server, int spinResult, List<string> friends)
    {
        _botId = botId;
        _spinResult = spinResult;

        // The copy must be allowed before its Awake runs, so it is added to an inactive object.
        var clientObject = new GameObject(string.Format("Bot #{0} client", botId));
        clientObject.SetActive(false);
        _client = clientObject.AddComponent<CKMClient>();
        _client.AllowMultipleCopies = true;
        _client.TargetServer = server;
        clientObject.SetActive(true);

        _client.OnTimeout += OnTimeout;
        _client.OnCompleteConnectionFailure += OnConnectionFailure;

        IsActive = true;
        _isWaitingForResponse = true;
        _client.Login("StressTestBot_" + botId, null, null, botId.ToString(), "Bot " + botId, null,
            friends != null ? friends.ToArray() : new string[0], CurrentBundleVersion.Version, null, OnLogin);
    }
    #endregion

    #region Private Functions

    private void OnLogin(LoginResponse response)
    {
        _isWaitingForResponse = false;
        if (response == null || !response.IsValid)
        {
            Debugger.Log(string.Format("Bot #{0}: login failed", _botId), Debugger.LogLevelType.Error);
            IsActive = false;
            return;
        }

        // The client's spin reads the login's flags there, as the game's own login leaves them.
        LoginResponseContainer.LoginResponse = response;
        StartCoroutine(SpinLoop());
    }

    private IEnumerator SpinLoop()
    {
        while (IsActive)
        {
            yield return new WaitForSeconds(GetActionDelay());

            Player player = _client.LatestPlayerImage;
            if (player == null || player.Spins <= 0)
            {
                Debugger.Log(string.Format("Bot #{0}: out of spins after {1} spins", _botId, SpinCount), Debugger.LogLevelType.Log);
                IsActive = false;
                yield break;
            }

            _isWaitingForResponse = true;
            _client.SpinWheel(_spinResult, OnSpin);
            while (_isWaitingForResponse && IsActive)
            {
                yield return null;
            }
        }
    }

    private void OnSpin(SpinWheelResponse response)
    {
        _isWaitingForResponse = false;
        if (response != null && response.IsValid)
        {
            SpinCount++;
        }
    }

    private void OnTimeout()
    {
        Timeouts++;
    }

    private void OnConnectionFailure()
    {
        Debugger.Log(string.Format("Bot #{0}: server unreachable", _botId), Debugger.LogLevelType.Error);
        _isWaitingForResponse = false;
        IsActive = false;
    }

    /// <summary>
    /// A random delay between the test's bounds.
    /// </summary>
    private static float GetActionDelay()
    {
        StressTest test = StressTest.Instance;
        if (test == null)
        {
            return 1f;
        }
        return Random.Range(test.MinActionDelay, test.MaxActionDelay);
    }

    private void OnDestroy()
    {
        if (_client != null)
        {
            _client.OnTimeout -= OnTimeout;
            _client.OnCompleteConnectionFailure -= OnConnectionFailure;
            Destroy(_client.gameObject);
        }
    }
    #endregion
}
