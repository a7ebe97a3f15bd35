/*
 * Forwards Unity log messages to a remote report endpoint and to a trace log. InitLogger reads its
 * settings from PreloginData and registers one of two Unity log callbacks on the first call that
 * gets far enough; with no payload or no report URL it destroys the component instead. For each
 * message, OnLogCallback filters by level, ignored phrases and emptiness, trims the condition and
 * stack trace to the configured length, wraps them with platform and device details in an
 * ErrorReport and posts it from a coroutine. Every message also goes to the trace log, which can
 * email its contents when an exception arrives. The older callback only echoes the first
 * reportable message in development builds.
 */
using System;
using Assets.Scripts.Client.Communication;
using Assets.Scripts.Web_Service.ServerObjects;
using UnityEngine;
using MideRel;
using Object=UnityEngine.Object;

public class ErrorReportingManager : JellySingleton<ErrorReportingManager, ErrorReportingManager>
{
    private const string ERROR_REPORT_MESSAGE_TYPE = "ErrorReport";
    private string _reportUrl;

    // Some coutners
    private int _maxLogMessageLength = 10000;    


    // Initiation variables for ErrorReportManager
    private bool _didInit = false;
    /// <summary>
    /// Starts true so OldOnLogCallback handles exactly one message; it is cleared after the first
    /// message passes the filters.
    /// </summary>
    private bool _didSendBugReport = true;

    /// <summary>
    /// Phrases that suppress a report when found in the lowercased condition; null turns phrase
    /// filtering off.
    /// </summary>
    private string[] _ignoredPhrases;

    private PreloginData.LogLevelType _minLogLevel;
    /// <summary>
    /// Separate threshold for the trace log, so it can record messages that are never reported.
    /// </summary>
    private PreloginData.LogLevelType _minTraceLogLevel;

    public override void Init()
    {
        KeepOneCopyAcrossLevels();
    }    

    public void InitLogger(PreloginData preloginData)
    {
        try
        {
            // A missing payload or an empty LogURL removes this component, so no callback is
            // registered and nothing is reported.
            if (preloginData == null)
            {
                Destroy(this);
                return;
            }
            _reportUrl = preloginData.LogURL;
            if (string.IsNullOrEmpty(_reportUrl))
            {
                Destroy(this);
                return;
            }

            _maxLogMessageLength = preloginData.MaxLogMessageLength;
            _minLogLevel = preloginData.LogLevel;
            _ignoredPhrases = preloginData.IgnoredLogPhrases;
            _minTraceLogLevel = preloginData.TraceLogUnityLogLevel;

            // Settings are refreshed on every call, but a callback is registered only once, so
            // later calls cannot switch between the old and new callbacks.
            if (!_didInit)
            {
                if (preloginData.UseOldErrorReporting)
                {
                    Application.RegisterLogCallback(OldOnLogCallback);
                }
                else
                {
                    Application.RegisterLogCallback(OnLogCallback);
                }
            }
            _didInit = true;
            Debugger.Log("Successfully set up error reporting.", Debugger.LogLevelType.Log);
        }
        catch (Exception e)
        {
            // Failures are logged and swallowed; if one happens before registration, _didInit
            // stays false and a later call can register a callback.
            Debugger.Log(e.Message, Debugger.LogLevelType.Error);
        }
        
    }

    /// <summary>
    /// Payload posted to the report URL; the constructor captures platform, OS and app version when
    /// the message is logged.
    /// </summary>
    class ErrorReport
    {
        public string ErrorHint;
        public string ErrorName;
        public string RawData;

        public string Platform;
        public string PlatformVersion;
        public string AppVersion;

        public AdditionalReportData ExtraData;

        public ErrorReport(string errorHint, string errorName, string rawData)
        {
            ErrorHint = errorHint;
            ErrorName = errorName;
            RawData = rawData;

            Platform = Application.platform.ToString();
            PlatformVersion = SystemInfo.operatingSystem;
            AppVersion = CurrentBundleVersion.UnformattedVersion;

            ExtraData = new AdditionalReportData();
        }

        public class AdditionalReportData
        {
            public string DeviceModel;
            public string DeviceName;
            public string DeviceType;
            public string UDID;
            public string SecretKey;

            public int systemMemorySize;
            public int processorCount;
            public string processorType;
            public int resolutionWidth;
            public int resolutionHeight;
            public float dpi;
            public string graphicsDeviceName;
            public string graphicsDeviceVendor;
            public int graphicsMemorySize;
            public int graphicsPixelFillrate;
            public int maxTextureSize;
            public string unityVersion;

            /// <summary>
            /// Reads device properties in order; if one throws, the empty catch leaves it and every
            /// later field at its default instead of failing the report.
            /// </summary>
            public AdditionalReportData()
            {
                try
                {
                    DeviceModel = SystemInfo.deviceModel;
                    DeviceName = SystemInfo.deviceName;
                    DeviceType = SystemInfo.deviceType.ToString();
                    UDID = SystemInfo.deviceUniqueIdentifier;

                    // SecretKey is left null when no CKMClient instance exists.
                    if (CKMClient.Instance != null)
                    {
                        SecretKey = CKMClient.Instance.SecretKey;
                    }

                    systemMemorySize = SystemInfo.systemMemorySize;
                    processorCount = SystemInfo.processorCount;
                    processorType = SystemInfo.processorType;
                    resolutionWidth = Screen.currentResolution.width;
                    resolutionHeight = Screen.currentResolution.height;
                    dpi = Screen.dpi;
                    graphicsDeviceName = SystemInfo.graphicsDeviceName;
                    graphicsDeviceVendor = SystemInfo.graphicsDeviceVendor;
                    graphicsMemorySize = SystemInfo.graphicsMemorySize;
                    graphicsPixelFillrate = SystemInfo.graphicsPixelFillrate;
                    maxTextureSize = SystemInfo.maxTextureSize;
                    unityVersion = Application.unityVersion;
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Maps Unity log types onto the configured level scale; Assert counts as Error and any other
    /// type maps to None.
    /// </summary>
    private static PreloginData.LogLevelType TranslateUnityErrorType(LogType toTranslate)
    {
        switch (toTranslate)
        {
            case LogType.Error:
                return PreloginData.LogLevelType.Error;
            case LogType.Assert:
                return PreloginData.LogLevelType.Error;
            case LogType.Warning:
                return PreloginData.LogLevelType.Warn;
            case LogType.Log:
                return PreloginData.LogLevelType.Log;
            case LogType.Exception:
                return PreloginData.LogLevelType.Exception;
            default:
                return PreloginData.LogLevelType.None;
        }
    }

    private bool ShouldSendErrorReport(string condition, string stacktrace, LogType type)
    {
        // Don't report an error if that is the intention
        if (string.IsNullOrEmpty(_reportUrl) ||
            string.IsNullOrEmpty(condition))
        {
            return false;
        }

        // Compares enum values numerically, so the declared order of PreloginData.LogLevelType
        // decides which messages pass the minimum level.
        if(TranslateUnityErrorType(type) < _minLogLevel)
        {
            return false;
        }

        if (_ignoredPhrases != null)
        {
            // Only the condition is lowercased; each phrase is matched exactly as given.
            string lowerCaseCondition = condition.ToLower();

            foreach (string s in _ignoredPhrases)
            {
                if (lowerCaseCondition.Contains(s))
                {
                    return false;
                }
            }
        }

        return true;        
    }

    private void OnLogTraceLogCallback(string condition, string stacktrace, LogType type)
    {
        // Any failure in trace logging or mailing is swallowed, so this method never throws back
        // into the log callback.
        try
        {
            if (TranslateUnityErrorType(type) >= _minTraceLogLevel)
            {
                JellyServiceLocator.TraceLogManager.WriteEntry("LOG:    " + type + ":    " + condition + ":    " +
                                                               stacktrace);
            }

            // When enabled in the prelogin data, each exception mails the whole trace log as clear
            // text, tagged with the device identifier.
            if (PreloginManager.Instance.Data.TraceLogSendOnException && type == LogType.Exception)
            {
                string _TraceLog = JellyServiceLocator.TraceLogManager.ExtractLogAsClearText();
                string _TraceLogId = SystemInfo.deviceUniqueIdentifier + ":EXCEPTION";
                SendGridClient.Instance.SendEmail("TraceLog " + _TraceLogId, _TraceLog);
            }
        }
        catch { }
    }

    // Callback send method for Unity Debug.Log() or exceptions
    private void OnLogCallback(string condition, string stacktrace, LogType type)
    {
        try
        {
            // Filtered messages still reach the trace log, then processing stops.
            if (!ShouldSendErrorReport(condition, stacktrace, type))
            {
                OnLogTraceLogCallback(condition, stacktrace, type);
                return;
            }

            // Example: with a limit of 10000, a 12000-character condition keeps its first 10000
            // characters; the stack trace is cut the same way.
            if (!string.IsNullOrEmpty(condition) && condition.Length > _maxLogMessageLength)
            {
                condition = condition.Substring(0, _maxLogMessageLength);
            }

            if (!string.IsNullOrEmpty(stacktrace) && stacktrace.Length > _maxLogMessageLength)
            {
                stacktrace = stacktrace.Substring(0, _maxLogMessageLength);
            }

            // The hint is left empty; the condition becomes the error name and the stack trace the
            // raw data.
            ErrorReport errorMessage = new ErrorReport(string.Empty, condition, stacktrace);

            // Posting runs as a coroutine on this component.
            StartCoroutine(SQSSender.PostReport(_reportUrl, errorMessage, ERROR_REPORT_MESSAGE_TYPE));
        }
        catch { }
        // Runs after a report is queued or after a swallowed failure, so the trace log receives
        // the trimmed text whenever trimming happened.
        OnLogTraceLogCallback(condition, stacktrace, type);
    }

    // Callback method send for Unity Debug.Log() or exceptions
    private void OldOnLogCallback(string condition, string stackTrace, LogType type)
    {
        // Only the first message that passes the filters gets past this check, because the flag is
        // cleared below and never set again.
        if (!_didSendBugReport || !ShouldSendErrorReport(condition, stackTrace, type))
        {
            return;
        }

        // Outside development builds that first message is consumed without any output.
        if (CKMClient.Instance.IsDevelopment)
        {
            Debugger.Log(String.Format("{0}\n{1}", condition, stackTrace), Debugger.LogLevelType.Error);
        }

        _didSendBugReport = false;
    }
}
