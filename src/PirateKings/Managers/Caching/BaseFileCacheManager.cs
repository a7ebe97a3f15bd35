/*
 * Shared helpers for the file cache managers. These are not MonoBehaviours, so their coroutines
 * run on the GameManager singleton. Both log methods write through JalsaVio, and LogException
 * appends the exception message when one is given.
 */
using System;
using MideRel;
using MideRel.Logs;
using UnityEngine;

namespace PirateKings.Managers.Caching
{
	public abstract class BaseFileCacheManager {

		protected BaseFileCacheManager(){}
        
		protected Coroutine StartCoroutineInternal( System.Collections.IEnumerator coroutineBody ) {
			return JellySingletonHolder<GameManager, GameManager>.Instance.StartCoroutineHelper(coroutineBody);
		}
        
		protected void LogTrace(string message) {
			JalsaVio.Log( message );
		}
        
		protected void LogException(string message, Exception e = null) {
			message = e == null ? message : string.Format("{0}. Exception: {1}", message, e.Message);
			JalsaVio.Log( message );
		}
	}
}
