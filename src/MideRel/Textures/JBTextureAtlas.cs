/*
 * Packs textures into one atlas texture with a material, and remaps a mesh's UVs so it shows one
 * packed texture, chosen by key or by index. The constructor stores one rect per texture and, when
 * the key count matches, a key-to-rect lookup. Every remap goes through
 * SetMeshUVAndMaterialForSprite, which uses a JBTextureAtlasMonoHelper to start from the mesh's
 * first UVs, so repeated remaps don't compound. If the texture array is null or empty, every
 * member stays null and later set calls only log a warning.
 */
#region Using Statements
using System.Collections.Generic;
using UnityEngine;
using MideRel.Logs;
#endregion

namespace MideRel.Textures {
	/// <summary>
	/// Packs textures into atlass and provides access to textures either by key or by index.
	/// </summary>
	public class JBTextureAtlas {
		#region Properties
		public Texture2D AtlasTexture {
			get;
			private set;
		}

		public Material AtlasMaterial {
			get;
			private set;
		}
		#endregion
	
		/// <summary>
		/// Filled only when the keys match the textures one to one. Otherwise key lookups return
		/// null.
		/// </summary>
		private readonly Dictionary<string, Rect> _atlasLookup;
		private readonly Rect[] _atlasRects;

		/// <summary>
		/// Composes atlas from array of textures.
		/// </summary>
		/// <param name="keys">String keys from that can be used to identify textures later.</param>
		/// <param name="textures">Textures to be used for atlas.</param>
		/// <param name="shaderToUse">Shader to use with packed atlas.</param>
		public JBTextureAtlas( string[] keys, Texture2D[] textures, Shader shaderToUse = null ) {
			if ( textures == null || textures.Length == 0 ) {
				JalsaVio.Log( "JBTextureAtlas: Tried to pack a null or empty texture array.", JalsaVio.LogLevelType.Warn );
				return;
			}

			AtlasTexture = new Texture2D( 2048, 2048, TextureFormat.ARGB32, false );
			// PackTextures resizes the atlas and returns one rect per input, in 0 to 1 UV space.
			// It uses no padding, a maximum size of 2048, and leaves the atlas no longer readable.
			_atlasRects = AtlasTexture.PackTextures( textures, 0, 2048, true );

			AtlasMaterial = new Material( shaderToUse ?? Shader.Find( "Diffuse" ) ) { mainTexture = AtlasTexture };

			// populate dictionary
			if ( keys != null && keys.Length == _atlasRects.Length ) {
				_atlasLookup = new Dictionary<string, Rect>( _atlasRects.Length );
				for ( int i = 0; i < _atlasRects.Length; i++ ) {
					// A duplicate key keeps its first rect, and the later texture stays reachable
					// by index.
					if ( _atlasLookup.ContainsKey( keys[i] ) ) {
						Debug.LogError( "Duplicate key: " + keys[i] );
					}
					else {
						_atlasLookup.Add( keys[i], _atlasRects[i] );
					}
				}
			}
		}

		public void SetMeshSpriteByKey( MeshRenderer renderer, string key ) {
            Rect? uvRect = GetRectByKey( key );
            if ( !uvRect.HasValue ) {
                JalsaVio.Log( "SetMeshSpriteByKey: No such key found {0}.", JalsaVio.LogLevelType.Warn, key );
                return;
            }

            SetMeshUVAndMaterialForSprite( uvRect.Value, renderer );
		}

        public void SetMeshSpriteByIndex( MeshRenderer renderer, int spriteIndex ) {
            // Accepts indexes from 0 to count minus 1. With 4 textures, index 4 is rejected.
            if ( _atlasRects == null || spriteIndex < 0 || spriteIndex >= _atlasRects.Length ) {
                JalsaVio.Log( "SetMeshSpriteByIndex: No such index found {0}.", JalsaVio.LogLevelType.Warn, spriteIndex );
                return;
            }

            SetMeshUVAndMaterialForSprite( _atlasRects[ spriteIndex ], renderer );
        }

	    private void SetMeshUVAndMaterialForSprite( Rect uvRect, MeshRenderer renderer ) {
            if ( renderer == null || AtlasMaterial == null ) {
	            return;
	        }

            MeshFilter meshFilter = renderer.GetComponent<MeshFilter>();
            if ( meshFilter == null ) {
				return;
            }

            // MeshFilter.mesh gives this renderer its own mesh instance, so changing its UVs
            // leaves other objects that share the asset untouched.
            Mesh mesh = meshFilter.mesh;
            if ( mesh == null ) {
                return;
            }

			// set material
			renderer.material = AtlasMaterial;

			// set uv
	        Vector2[] uvArray = null;

            // The helper is added on the first remap of this object. It saves the mesh's UVs
            // before they are overwritten below, and later remaps read those saved UVs.
            JBTextureAtlasMonoHelper helper = renderer.GetComponent<JBTextureAtlasMonoHelper>();
            if ( helper == null ) {
                // didn't have a hlper created, lets create one
                JBTextureAtlasMonoHelper newHelper = renderer.gameObject.AddComponent<JBTextureAtlasMonoHelper>();
                newHelper.SetUV();
                // mesh.uv still holds the original UVs at this point, the same values SetUV just
                // saved.
                uvArray = mesh.uv;
            }
            else {
                uvArray = helper.OriginalUV;
            }
            
	        Vector2[] atlasUV = new Vector2[uvArray.Length];
			
			for ( int i = 0; i < atlasUV.Length; i++ ) {
				Vector2 uv = uvArray[i];

				// Scales each original UV into the packed rect. With rect x 0.5, y 0, width 0.5
				// and height 0.25, UV (1, 1) becomes (1, 0.25) and (0, 0) becomes (0.5, 0).
				atlasUV[i] = new Vector2( uv.x*uvRect.width + uvRect.x, uv.y*uvRect.height + uvRect.y );
			}
			
			mesh.uv = atlasUV;
	    }

        public Rect? GetRectByKey( string key ) {
			// Null when construction stopped early or when the keys did not match the textures.
			if ( AtlasTexture == null || _atlasRects == null || _atlasLookup == null ) {
				return null;
			}
            
            Rect uvRect;
            if ( _atlasLookup.TryGetValue( key, out uvRect ) ) {
                return uvRect;
            }

            return null;
        }
	}
}
