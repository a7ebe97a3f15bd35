/*
 * Asks the hosting web page for a referral string and hands the caller a dictionary built from it.
 * ParseHttpParams resets the shared fields, starts a coroutine that polls _isResultReady each
 * frame, and then calls the page script. The reply fills _result and sets the flag, and the
 * coroutine delivers the result once and then clears it.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using MideRel;
using MideRel.Logs;
using MideRel.Utils;

namespace PirateKings.Managers.Analytics
{
	public class WebReferralManager : MonoBehaviour
	{
		private const string GET_REFERRAL_JS_FUNCTION_NAME = "GetReferral";
		/// <summary>
		/// This must equal the name of the callback method below, because the page is given this
		/// string so it can reply to this object.
		/// </summary>
		private const string GET_REFERRAL_JS_CALLBACK_FUNCTION_NAME_S = "GetHttpGetParamsCallback";

		private bool _isResultReady;
		public Action<Dictionary<string, string>> _resultCallback;
		private Dictionary<string, string> _result;

		public void ParseHttpParams(Action<Dictionary<string, string>> resultCallback)
		{
			_result = null;
			_resultCallback = resultCallback;
			_isResultReady = false;
			IEnumerator rsult = GetHttpParamsCoroutine();
			StartCoroutine(rsult);
			Application.ExternalCall(GET_REFERRAL_JS_FUNCTION_NAME, gameObject.name, GET_REFERRAL_JS_CALLBACK_FUNCTION_NAME_S);

		}

		private IEnumerator GetHttpParamsCoroutine()
		{
			while (!_isResultReady)
			{
				yield return null;
			}

			if (_resultCallback != null)
			{
				_resultCallback(_result);
				_resultCallback = null;
			}
			_result = null;
		}

		private void GetHttpGetParamsCallback(string referrals)
		{
			JellyServiceLocator.TraceLogManager.WriteEntry("WebReferralManager::GetHttpGetParamsCallback() referrals=" + referrals, "Main");
			try
			{
				if (!string.IsNullOrEmpty(referrals))
				{
					// A reply of "fb.spring" gives adnet "fb" and adref "spring". A reply with no
					// dot leaves _result null, and any parts after the second are dropped.
					string[] splitedRefs = referrals.Split('.');
					if (splitedRefs.Length > 1)
					{
						Dictionary<string, string> vals = new Dictionary<string, string>();
						vals.Add("adnet", splitedRefs[0]);
						vals.Add("adref", splitedRefs[1]);
						_result = vals;
					}
				}
			}
			catch
			{
				_result = null;
			}
			finally
			{
				// Set even after an exception, so the waiting coroutine always ends.
				_isResultReady = true;
			}
		}

	}
}
