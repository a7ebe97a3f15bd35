/*
 * Opens support, FAQ, store and web pages through Application.OpenURL, using login-response
 * dynamic parameters to pick links and to choose between a support web page and a mailto support
 * email. Both support paths first build a trace log ID through SendTraceLog, which also emails the
 * log text. They then attach that ID plus player and device details: as an escaped query string
 * for the web page, or as a text block appended to the email body.
 */
using System;
using System.Security.Policy;
using System.Text;
using Assets.Scripts.Web_Service;
using MideRel.Logs;
using MideRel;
using UnityEngine;
using Object=UnityEngine.Object;

public static class ExternalLinkManager
{
    private const string WINDOW_OPEN_UNFORMATTED = "window.open('{0}','_blank')";
    private const string HTTP_PREFIX = "http://";
    private const string HTTPS_PREFIX = "https://";

    private const string SUPPORT_PAGE_URL = "https://www.islandgame.example/ckm/new-support/index.html";
    private const string WEBSITE_URL = "http://www.studio.example";


    public static void OpenFAQPage()
    {		
        // A null parameter falls back to the built-in support page; an empty string is not null
        // and is opened as is.
        string faqLink = LoginResponseContainer.LoginResponse.GetDynamicParameterByName("FAQPageLink");

        if (faqLink == null)
        {
            Application.OpenURL(SUPPORT_PAGE_URL);
            return;
        }

        Application.OpenURL(faqLink);
    }

    public static void OpenMainSupportPage()
    {
        // The email path runs only when SupportEmailEnabled is exactly "1"; a missing parameter
        // defaults to "0" and takes the web path.
        if (LoginResponseContainer.LoginResponse.GetDynamicParameterByName("SupportEmailEnabled", "0") == "1")
        {
            SendSupportEmail();
            return;
        }

        string _TraceLogId = SendTraceLog();

        // CustomSupportButtonLink falls back to the built-in support page, and the query string
        // from GetSupportParamters is appended directly after whichever link is used.
        Application.OpenURL(LoginResponseContainer.LoginResponse.GetDynamicParameterByName("CustomSupportButtonLink", SUPPORT_PAGE_URL) + GetSupportParamters(_TraceLogId));
    }

    public static string SendTraceLog()
    {
        try
        {
            var _TraceLog = JellyServiceLocator.TraceLogManager.ExtractLogAsClearText();

            // The ID is the device identifier, a colon, then the Base64 of the UTF-8 bytes of the
            // local short time string, so logs sent from one device at the same short time share
            // an ID.
            var _TraceLogId = SystemInfo.deviceUniqueIdentifier + ":" + Convert.ToBase64String(new UTF8Encoding().GetBytes(DateTime.Now.ToShortTimeString()));
            _TraceLogId = GetTracelogId(_TraceLogId);

            SendTracelogToConsoleIfDevelopmentOrEditor(_TraceLogId, _TraceLog);

            SendGridClient.Instance.SendEmail("TraceLog " + _TraceLogId, _TraceLog);

            return _TraceLogId;
        }
        catch (Exception e)
        {           
            return e.Message;
        }        
    }

    private static string GetTracelogId(string baseTracelogId)
    {
        // Production clients get the bare ID; others get a "DEV CLIENT: " prefix.
        if (CKMClient.Instance.IsProduction) return baseTracelogId;

        return "DEV CLIENT: " + baseTracelogId;
    }

    private static void SendTracelogToConsoleIfDevelopmentOrEditor(string traceLogId, string traceLogData)
    {
    }

    private static void SendColoredTracelogToConsoleIfEditor(string traceLogId, string traceLogData, string colorName)
    {
        Debug.Log("TRACELOG ID: " + traceLogId);

        var lines = traceLogData.Split('\n');
        foreach (var line in lines)
        {
            Debug.Log("<color=" + colorName + ">TRACELOG: " + line + "</color>");
        }
    }

    private static void SendSupportEmail()
    {  
        string supportEmail = LoginResponseContainer.LoginResponse.GetDynamicParameterByName("SupportEmail");
        string supportEmailSubject = LoginResponseContainer.LoginResponse.GetDynamicParameterByName("SupportTitle");
        string supportEmailMessage = LoginResponseContainer.LoginResponse.GetDynamicParameterByName("SupportBody");

        Debug.Log("Opening support email");

        // All three parameters must be present; if any is null, no email opens and only a log line
        // is written.
        if(supportEmail == null || supportEmailSubject == null || supportEmailMessage == null)
        {
            MideRel.Logs.JalsaVio.Log("Error retrieving support parameters", MideRel.Logs.JalsaVio.LogLevelType.Log);
            return;
        }
        supportEmailSubject = WWW.EscapeURL(supportEmailSubject).Replace("+","%20");

        string _TraceLogId = SendTraceLog();
        // The trace log is sent before the mail client opens, and its ID lands in the data block
        // after two line breaks.
        supportEmailMessage = supportEmailMessage + "\n\n" + GetSupportEmailData(_TraceLogId);
        
        string mailToData = string.Format("mailto:{0}?subject={1}&body={2}", supportEmail, supportEmailSubject, WWW.EscapeURL(supportEmailMessage).Replace("+","%20"));
        Debug.Log("Opening support mail: " + supportEmail);
        Application.OpenURL(mailToData);
    }

    public static void OpenFanPage()
    {
        Application.OpenURL("https://www.islandgame.example/ckmpage.html");
    }

    public static void OpenStudioPage()
    {
        Application.OpenURL(WEBSITE_URL);
    }

    public static void OpenAppInStore()
    {
        Application.OpenURL("market://details?id=com.example.islandgame"); // open store page, if installed program is stores app
    }

    private static string GetSupportParamters(string traceLogId)
    {
        string aggregatedSecretKey = SaveManager.AllSecretKeys;
        // Caps the aggregated keys at 1000 characters: a 1500-character value sends its first
        // 1000, and a 40-character value is sent whole; every value except the trace log ID is
        // then URL-escaped.
        int aggregatedLimit = aggregatedSecretKey.Length < 1000 ? aggregatedSecretKey.Length : 1000;

        return string.Format(
            "?SK={0}&ASK={1}&FBID={2}&Name={3}&Platform={4}&OS={5}&Spins={6}&ipu={7}&TLID={8}",
            WWW.EscapeURL(CKMClient.Instance.SecretKey),
            WWW.EscapeURL(aggregatedSecretKey.Substring(0, aggregatedLimit)),
            WWW.EscapeURL(FacebookProxy.Instance.UserID),
            WWW.EscapeURL(LoginResponseContainer.LoginResponse.PlayerMetaData.Name),
            WWW.EscapeURL(Application.platform.ToString()),
            WWW.EscapeURL(SystemInfo.operatingSystem),
            WWW.EscapeURL(GameManager.Instance.Spins.ToString()),
            WWW.EscapeURL(LoginResponseContainer.LoginResponse.IPU.ToString()),
            traceLogId
        );
    }

    private static string GetSupportEmailData(string traceLogId)
    {
        // Fourteen placeholders, 0 to 13, are filled in order by the arguments below; the time
        // here is UTC, unlike the local time used in the trace log ID.
        return string.Format("\nPlease do not delete the text below this line\n" +
            "=============================================\n" +
            "UTC Time: {0}\n" +
            "Game Version: {1}\n" +
            "FB ID: {2}\n" +
            "Game ID: {3}\n" +
            "All Game ID: {4}\n" +
            "Ingame Name: {5}\n" +
            "Platform: {6}\n" +
            "Device: {7}\n" +
            "OS Version: {8}\n" +
            "Remaining Spins: {9}\n" +
            "NTVX: {10} {11}_{12}\n" +
            "TRACEID: {13}\n" +
            "=============================================",
            DateTime.UtcNow,
            CurrentBundleVersion.UnformattedVersion,
            FacebookProxy.Instance.UserID,
            CKMClient.Instance.SecretKey,
            SaveManager.AllSecretKeys,
            LoginResponseContainer.LoginResponse.PlayerMetaData.Name,
            Application.platform,
            SystemInfo.deviceModel,
            SystemInfo.operatingSystem,
            GameManager.Instance.Spins,
            LoginResponseContainer.LoginResponse.IPU,
            LoginResponseContainer.LoginResponse.Oru,
            LoginResponseContainer.LoginResponse.Or,
            traceLogId
        );
    }

    public static void OpenPage(string redirectLink)
    {
        if (!redirectLink.ToLower().Contains(HTTP_PREFIX) && !redirectLink.ToLower().Contains(HTTPS_PREFIX))
        {
            redirectLink = HTTP_PREFIX + redirectLink;
        }
        Application.OpenURL(redirectLink);
    }		

    public static void OpenGameCenterHelp()
    {
    }
   
}
