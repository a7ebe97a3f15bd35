/*
 * Singleton, through JBSingleton, exposing one assignable Shader field named
 * FacebookFriendsShader.
 */
#region Using Statements
using UnityEngine;
using MideRel.Utils;
#endregion

namespace MideRel.FacebookConnector.Utils {
	public class JellyFacebookSettings : JBSingleton<JellyFacebookSettings> {
		#region Properties
		public Shader FacebookFriendsShader;
		#endregion
	}
}
