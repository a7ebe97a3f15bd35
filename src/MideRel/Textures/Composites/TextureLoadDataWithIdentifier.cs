#region Using Statements
using UnityEngine;
#endregion


namespace MideRel.Textures.Composites {
    /// <summary>
    /// <para> Additional identifier class. </para>
    /// <para> Should be used as callback answer. </para>
    /// </summary>
	public class TextureLoadDataWithIdentifier {
		/// <summary>
		/// Lets the receiver match a result to its request when many loads share one callback.
		/// </summary>
		public object Identifier {
			get;
			private set;
		}

		public bool DidLoad {
			get;
			private set;
		}

		public Texture2D Texture {
			get;
			private set;
		}

		public TextureLoadDataWithIdentifier( object identifier, bool didLoad, Texture2D texture ) {
			Identifier = identifier;
			DidLoad = didLoad;
			Texture = texture;
		}
	}
}
