using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Receives the install's conversion data from AppsFlyer (the SDK calls didReceiveConversionData
/// on this object by its GameObject name; on the web the data is made from the page's referral
/// parameters), and once the player is logged in, gives a non-organic install's data to the server
/// (v3.3/change/attributiondata/ and v3.2/change/referral). Lives from the preloader on through
/// the main scene.
/// </summary>
public class AppsFlyerTrackerCallbacks : JellySingleton<AppsFlyerTrackerCallbacks, AppsFlyerTrackerCallbacks>
{
    #region Constants

    private const string KEY_STATUS = "af_status";
    private const string KEY_MEDIA_SOURCE = "media_source";
    private const string KEY_CAMPAIGN = "campaign";
    private const string KEY_DEEP_LINK = "af_dp";
    private const string STATUS_NON_ORGANIC = "Non-organic";

    // The page's referral parameters (see WebReferralManager).
    private const string WEB_PARAM_AD_NETWORK = "adnet";
    private const string WEB_PARAM_AD_REFERRAL = "adref";
    #endregion

    #region Variables

    private string _rawConversionData;
    private Dictionary<string, string> _conversionData;
    private LoginResponse _loginResponse;
    private bool _didSendAttribution;
    private int _pendingRequests;
    #endregion

    #region Public Properties

    /// <summary>
    /// True once the login response was processed and the attribution calls it started answered.
    /// </summary>
    public bool IsLoginResponseProcessed { get; private set; }
    #endregion

    #region Public Functions

    public override void Init()
    {
        KeepOneCopyAcrossLevels();
    }

    /// <summary>
    /// Conversion data made from the web page's referral parameters (ad network and referral), or
    /// null when the page had none.
    /// </summary>
    public string GenerateConversionDataForWebPlatform(Dictionary<string, string> httpGetParams)
    {
        string network;
        if (httpGetParams == null || !httpGetParams.TryGetValue(WEB_PARAM_AD_NETWORK, out network) || string.IsNullOrEmpty(network))
        {
            return null;
        }

        string referral;
        httpGetParams.TryGetValue(WEB_PARAM_AD_REFERRAL, out referral);

        return JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            { KEY_STATUS, STATUS_NON_ORGANIC },
            { KEY_MEDIA_SOURCE, network },
            { KEY_CAMPAIGN, referral ?? string.Empty }
        });
    }

    /// <summary>
    /// The SDK's conversion data: a JSON object of strings.
    /// </summary>
    public void didReceiveConversionData(string conversionData)
    {
        Debugger.Log("AppsFlyer: conversion data " + conversionData, Debugger.LogLevelType.Log);
        _rawConversionData = conversionData;
        _conversionData = ParseConversionData(conversionData);

        // Data that comes after the login goes to the server at once.
        if (_loginResponse != null)
        {
            SendAttribution();
        }
    }

    public void didReceiveConversionDataWithError(string error)
    {
        Debugger.Log("AppsFlyer: conversion data error " + error, Debugger.LogLevelType.Warn);
    }

    /// <summary>
    /// The player logged in: a non-organic install's data goes to the server, unless the server
    /// already holds attribution data for the player.
    /// </summary>
    public void ProcessLoginResponse(LoginResponse loginResponse)
    {
        _loginResponse = loginResponse;
        IsLoginResponseProcessed = false;

        if (loginResponse != null && loginResponse.AttributionData != null && loginResponse.AttributionData.Length > 0)
        {
            _didSendAttribution = true;
        }

        SendAttribution();
        if (_pendingRequests == 0)
        {
            IsLoginResponseProcessed = true;
        }
    }

    /// <summary>
    /// A coroutine to yield on: it ends when the login response is processed, or after
    /// timeoutSeconds.
    /// </summary>
    public Coroutine WaitUntilLoginResponseIsProcessed(float timeoutSeconds)
    {
        return StartCoroutine(WaitUntilLoginResponseIsProcessedRoutine(timeoutSeconds));
    }
    #endregion

    #region Private Functions

    private IEnumerator WaitUntilLoginResponseIsProcessedRoutine(float timeoutSeconds)
    {
        float timeLimit = Time.time + timeoutSeconds;
        while (!IsLoginResponseProcessed && Time.time < timeLimit)
        {
            yield return null;
        }
    }

    private void SendAttribution()
    {
        if (_didSendAttribution || _conversionData == null || _loginResponse == null)
        {
            return;
        }

        string status;
        if (!_conversionData.TryGetValue(KEY_STATUS, out status) || status != STATUS_NON_ORGANIC)
        {
            return;
        }

        _didSendAttribution = true;
        CKMClient client = (CKMClient)CKMClient.Instance;
        int gameVersion;
        int.TryParse(CurrentBundleVersion.Version, out gameVersion);

        _pendingRequests += 2;
        client.SetAttributionData(gameVersion, SystemInfo.deviceUniqueIdentifier, _rawConversionData, response => OnRequestAnswered());
        client.SetReferral(GetValue(KEY_MEDIA_SOURCE), GetValue(KEY_DEEP_LINK), GetValue(KEY_CAMPAIGN), response => OnRequestAnswered());
    }

    private void OnRequestAnswered()
    {
        _pendingRequests--;
        if (_pendingRequests <= 0)
        {
            _pendingRequests = 0;
            IsLoginResponseProcessed = true;
        }
    }

    private string GetValue(string key)
    {
        string value;
        return _conversionData.TryGetValue(key, out value) ? value : string.Empty;
    }

    private static Dictionary<string, string> ParseConversionData(string conversionData)
    {
        if (string.IsNullOrEmpty(conversionData))
        {
            return null;
        }

        try
        {
            var parsed = JsonConvert.DeserializeObject<Dictionary<string, object>>(conversionData);
            var result = new Dictionary<string, string>();
            foreach (KeyValuePair<string, object> pair in parsed)
            {
                result[pair.Key] = pair.Value == null ? string.Empty : pair.Value.ToString();
            }
            return result;
        }
        catch (JsonException e)
        {
            Debugger.Log("AppsFlyer: unreadable conversion data: " + e.Message, Debugger.LogLevelType.Error);
            return null;
        }
    }
    #endregion
}
