#region Using Directives

using System;
using System.Collections;

using Assets.Scripts.Web_Service;
using Assets.Scripts.Web_Service.ServerObjects;
using Newtonsoft.Json;
using UnityEngine;
#endregion

/// <summary>
/// Loads the settings the game needs before login (PreloginData: logging, trace log, Facebook,
/// an override server address...) from the server's prelogin endpoint, falling back to the
/// defaults when the server cannot give them, and holds the push-notification deep link.
/// It lives on its own GameObject and stays across levels, since the main scene reads it too.
/// </summary>
public class PreloginManager : JellySingleton<PreloginManager, PreloginManager>
{
    #region Constants

    /// <summary>
    /// Seconds to wait for the prelogin data before going on with the defaults.
    /// </summary>
    private const float PRELOGIN_TIMEOUT = 10f;
    #endregion

    #region Variables

    private PushNotificationDeepLinkHandler _pushNotificationDeepLinkHandler;
    #endregion

    #region Public Properties

    /// <summary>
    /// The prelogin data; null until LoadPreloginData finished.
    /// </summary>
    public PreloginData Data { get; private set; }

    /// <summary>
    /// The handler of the push notification the game was opened from.
    /// </summary>
    public PushNotificationDeepLinkHandler PushNotificationDeepLinkHandler
    {
        get
        {
            if (_pushNotificationDeepLinkHandler == null)
            {
                _pushNotificationDeepLinkHandler = new PushNotificationDeepLinkHandler();
            }
            return _pushNotificationDeepLinkHandler;
        }
    }

    #endregion

    #region Initialization

    /// <summary>
    /// Keeps the first copy across levels; a copy that a later level brings is removed.
    /// </summary>
    public override void Init()
    {
        if (!ReferenceEquals(JellySingletonHolder<PreloginManager, PreloginManager>.Instance, this))
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Reads the push notification the game was opened from.
    /// </summary>
    public void LoadDeepLinkData()
    {
        PushNotificationDeepLinkHandler.InitializeAndExtractDeepLinkData();
    }

    /// <summary>
    /// Gets the prelogin data (GET of the server's "prelogin" endpoint), sets Data, and then calls
    /// callback. When the request fails or its answer cannot be read, Data holds the defaults.
    /// </summary>
    public IEnumerator LoadPreloginData(Action callback)
    {
        PreloginData data = null;
        var client = JellySingletonHolder<ICKMClient, CKMClient>.Instance as CKMClient;
        if (client != null)
        {
            var request = new WSCommunicator(client.PreloginDataURL, null, PRELOGIN_TIMEOUT);
            while (!request.isDone)
            {
                yield return null;
            }

            if (string.IsNullOrEmpty(request.error))
            {
                try
                {
                    data = JsonConvert.DeserializeObject<PreloginData>(request.text);
                }
                catch (Exception e)
                {
                    Debugger.Log("Could not read the prelogin data: " + e.Message, Debugger.LogLevelType.Warn, gameObject);
                }
            }
            else
            {
                Debugger.Log("Could not load the prelogin data from " + request.url + ": " + request.error, Debugger.LogLevelType.Warn, gameObject);
            }
        }

        if (data == null)
        {
            Debugger.Log("Using the default prelogin data", Debugger.LogLevelType.Log, gameObject);
            data = new PreloginData();
        }
        Data = data;

        if (callback != null)
        {
            callback();
        }
    }

    #endregion
}
