// Stand-in for the Loom threading helper: running work on a thread of its own.
using System.Threading;
using UnityEngine;

/// <summary>
/// Loom: starts work on a background thread of its own, handing back the thread so the caller can see whether
/// it is still running.
/// </summary>
public class Loom : MonoBehaviour
{
    #region Methods

    /// <summary>Runs the method with the argument on a new background thread (started at once unless asked not to).</summary>
    public static Thread StartSingleThread(ParameterizedThreadStart targetMethod, object argument, System.Threading.ThreadPriority priority = System.Threading.ThreadPriority.Normal, bool autoStartThread = true)
    {
        var thread = new Thread(targetMethod);
        thread.IsBackground = true;
        thread.Priority = priority;
        if (autoStartThread)
        {
            thread.Start(argument);
        }
        return thread;
    }

    #endregion
}
