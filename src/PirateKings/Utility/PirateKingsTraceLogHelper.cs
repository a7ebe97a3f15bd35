using MideRel;
using MideRel.Logs;

namespace PirateKings.Utility
{
	/// <summary>
	/// Joins the library log to the trace log: once initialized, every JalsaVio message that
	/// passes its level filter is also written to the "Main" trace log.
	/// </summary>
	public static class PirateKingsTraceLogHelper
	{
		private const string TRACE_EVENT_TYPE = "Main";

		private static bool _isInitialized;

		/// <summary>
		/// Starts forwarding; later calls do nothing.
		/// </summary>
		public static void Initialize()
		{
			if (_isInitialized)
			{
				return;
			}
			_isInitialized = true;
			JalsaVio.ReceivedLog += OnLibraryLog;
		}

		private static void OnLibraryLog(JalsaVio.LogLevelType logLevel, string message)
		{
			JellyServiceLocator.TraceLogManager.WriteEntry(message, TRACE_EVENT_TYPE);
		}
	}
}
