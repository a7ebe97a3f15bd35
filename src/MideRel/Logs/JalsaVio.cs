/*
 * Static logger that drops messages below MinLogLevel and prefixes the rest with the upper-cased
 * level name. It sends each message to the Unity console at a matching severity and then raises
 * ReceivedLog with the level and the final text.
 */
#region Using Statements
using System;
using UnityEngine;
#endregion

namespace MideRel.Logs {
	public static class JalsaVio {
		public static LogLevelType MinLogLevel = LogLevelType.Trace;
	
		public static event Action<LogLevelType, string> ReceivedLog;

		public static void Log( string message, LogLevelType logLevel = LogLevelType.Log, params object[] parameters ) {
			// Relies on the enum order Trace < Log < Warn < Error < Exception.
			if ( logLevel < MinLogLevel ) {
				return;
			}

			// Formatting applies only when parameters are given, so literal braces pass through
			// unchanged without them. For example, Log("x {0}", LogLevelType.Warn, 5) gives
			// "[WARN] x 5".
			string logMessage = string.Format( "[{0}] {1}", logLevel.ToString().ToUpper() , parameters.Length > 0 ? string.Format( message, parameters ) : message );

			switch ( logLevel ) {
			case LogLevelType.Trace:
			case LogLevelType.Log:
				Debug.Log( logMessage );
				break;
			case LogLevelType.Warn:
				Debug.LogWarning( logMessage );
				break;
			case LogLevelType.Error:
			case LogLevelType.Exception:
				Debug.LogError( logMessage );
				break;
			default:
				throw new ArgumentOutOfRangeException( "logLevel" );
			}

            if ( ReceivedLog != null ) {
                ReceivedLog( logLevel, logMessage );
            }
		}

		// renamed from LogType to stop conflicts with similarly named enum in unity
		public enum LogLevelType {
			Trace,
			Log,
			Warn,
			Error,
			Exception
		}
	}
}
