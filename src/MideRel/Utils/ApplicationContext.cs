#region Using Statements
using MideRel.Logs;
#endregion

namespace MideRel.Utils
{
	/// <summary>
	/// Application-wide reporting for library and game code.
	/// </summary>
	public static class ApplicationContext
	{
		/// <summary>
		/// Reports an error through the library log.
		/// </summary>
		public static void LogError(string message)
		{
			JalsaVio.Log(message, JalsaVio.LogLevelType.Error);
		}
	}
}
