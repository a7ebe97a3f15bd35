/*
 * Bundles logging, tracing, Facebook and connection settings as public fields. The field
 * initializers give every new instance its starting values before anything else assigns to it.
 */
namespace Assets.Scripts.Web_Service.ServerObjects
{
    public class PreloginData
    {
        #region Variables

        public string LogURL = "https://sqs.eu-west-1.amazonaws.com/000000000000/LoggingQueueDev";
        public LogLevelType LogLevel;
        public int MaxLogMessageLength = 10000;
        public bool UseOldErrorReporting;
        /// <summary>
        /// Every entry is lower case, so any match against mixed-case log text has to lower the
        /// text or compare case-insensitively.
        /// </summary>
        public string[] IgnoredLogPhrases =
            {
                "host not found",
                "profiler",
                "couldn't connect to host",
                "coroutine couldn't be started",
                "service_not_available",
                "a file of the same name is already loaded",
                "java.io.filenotfoundexception: http://cdn.example",
                "unable to resolve host",
                "java.io.filenotfoundexception: https://graph.facebook.com",
                "an invalid object handle was used",
                "illegal json sequence",
                "doctype html public",
				"got friend atlas, is null: false",
                "no media source in appsflyer attribution"
			};
        public int TraceLogSize = 500;
        /// <summary>
        /// The default is Exception, the highest level below None.
        /// </summary>
        public LogLevelType TraceLogUnityLogLevel = LogLevelType.Exception;
        public bool TraceLogSendOnException = false;
        public bool DontSendFacebookIdsToServer;
        public string OverrideConnectionString;
        /// <summary>
        /// Works as a switch for OverrideConnectionString; the string alone does nothing here.
        /// </summary>
        public bool UseOverrideConnectionString;
        public float FacebookAPITimeout = 30;
        public bool IsBestHttpEnabled = true;
        public int LocalCacheTime = 5;
        public string FacebookBragURL = "https://apps.facebook.com/example_app";

        /// <summary>
        /// Values rise with severity, from Log at 0 to Exception at 3, with None at 4 above them
        /// all.
        /// </summary>
        public enum LogLevelType : byte
        {
            Log = 0,
            Warn = 1,
            Error = 2,
            Exception = 3,
            None = 4
        }
        
        public bool GoogleAnalyticsWebGL;
        public bool RequestPublishPermissionsOnIos9;
        #endregion

    }
}
