/*
 * Result of one texture load: whether it succeeded and the texture, both set only by the
 * constructor.
 */
#region Using Statements
using UnityEngine;
#endregion

namespace MideRel.Textures.Composites {
	public class TextureLoadData {
		public bool DidLoad {
			get;
			private set;
		}

		public Texture2D Texture {
			get;
			private set;
		}

		public TextureLoadData( bool didLoad, Texture2D texture ) {
			DidLoad = didLoad;
			Texture = texture;
		}
    }
}
