#region Using Statements
using UnityEngine;
#endregion


namespace MideRel.Textures.Composites {
    /// <summary>
    /// <para> Collected results of group download. </para>
    /// <para> Should be used as callback parameter. </para>
    /// </summary>
	public class TexturesLoadData {
		#region Properties
		/// <summary>
		/// Arrays are expected to line up by index: DidLoad[i] describes Textures[i].
		/// </summary>
		public bool[] DidLoad {
			get;
			private set;
		}

		public Texture2D[] Textures {
			get;
			private set;
	    }
		#endregion

		#region Public methods
		public TexturesLoadData( bool[] didLoad, Texture2D[] textures ) {
			DidLoad = didLoad;
			Textures = textures;
		}
		#endregion			
	}
}
