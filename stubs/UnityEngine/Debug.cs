// Stand-in for the Unity engine: Debug, log lines on standard output and to the registered log callback.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Logging: each message is one line on standard output, and goes to Application's log callback.
    /// </summary>
    public sealed class Debug
    {
        [ThreadStatic]
        private static bool _inCallback;

        public static void Log(object message)
        {
            Write(LogType.Log, message, null);
        }

        /// <summary>
        /// The context argument is ignored in this stub, unlike Unity, which links the Console
        /// message to that object.
        /// </summary>
        public static void Log(object message, Object context)
        {
            Write(LogType.Log, message, null);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogWarning(object message, Object context)
        {
            Write(LogType.Warning, message, null);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, message, Environment.StackTrace);
        }

        public static void LogError(object message, Object context)
        {
            Write(LogType.Error, message, Environment.StackTrace);
        }

        public static void LogException(Exception exception)
        {
            LogException(exception, null);
        }

        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine("[" + type + "] " + text.Replace("\r\n", "\\n").Replace("\n", "\\n"));
            Application.LogCallback callback = Application._logCallback;
            if (callback == null || _inCallback)
            {
                return;
            }
            _inCallback = true;
            try
            {
                callback(text, stackTrace ?? string.Empty, type);
            }
            catch (Exception e)
            {
                Console.Out.WriteLine("[Exception] in log callback: " + e.GetType().FullName + ": " + e.Message);
            }
            finally
            {
                _inCallback = false;
            }
        }
    }
}
