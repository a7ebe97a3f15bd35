using UnityEngine;

/// <summary>
/// The game's log: messages at or above the minimum level chosen in InitLogger go to the Unity
/// console (Debug.Log, LogWarning or LogError by level). Until InitLogger runs, and after Destroy,
/// every level is written.
/// </summary>
public class Debugger
{
    #region Enums

    /// <summary>
    /// Message levels, lowest first; a minimum level lets that level and the ones after it through.
    /// </summary>
    public enum LogLevelType
    {
        Log,
        Warn,
        Error
    }

    /// <summary>
    /// Where the log is written.
    /// </summary>
    public enum LogType
    {
        Console
    }

    #endregion

    #region Fields

    private static LogLevelType _minLogLevel = LogLevelType.Log;

    #endregion

    #region Constructors

    protected Debugger()
    {
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Chooses where the log goes and the lowest level written.
    /// </summary>
    public static void InitLogger(LogType logType, LogLevelType minLogLevel = LogLevelType.Log)
    {
        _minLogLevel = minLogLevel;
    }

    /// <summary>
    /// Ends the logger set up by InitLogger; the default (every level) applies again.
    /// </summary>
    public static void Destroy()
    {
        _minLogLevel = LogLevelType.Log;
    }

    /// <summary>
    /// Writes the message when its level is at or above the minimum; context is the object the
    /// console links the message to.
    /// </summary>
    public static void Log(string message, LogLevelType logLevel = LogLevelType.Log, Object context = null)
    {
        if (logLevel < _minLogLevel)
        {
            return;
        }

        switch (logLevel)
        {
            case LogLevelType.Warn:
                Debug.LogWarning(message, context);
                break;
            case LogLevelType.Error:
                Debug.LogError(message, context);
                break;
            default:
                Debug.Log(message, context);
                break;
        }
    }

    #endregion
}
