using UnityEngine;

namespace PirateKings.Managers.Helpers
{
	/// <summary>
	/// Questions about the platform the game runs on.
	/// </summary>
	public static class RuntimePlatformHelper
	{
		/// <summary>
		/// True in a browser build (WebGL or the web player).
		/// </summary>
		public static bool IsWeb
		{
			get
			{
				RuntimePlatform platform = Application.platform;
				return platform == RuntimePlatform.WebGLPlayer
					|| platform == RuntimePlatform.WindowsWebPlayer
					|| platform == RuntimePlatform.OSXWebPlayer;
			}
		}
	}
}
