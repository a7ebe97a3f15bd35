/*
 * Keeps a mesh's UVs as they were at the first successful SetUV call. Later calls leave them
 * unchanged, so the atlas can always remap from the original UVs.
 */
using UnityEngine;

namespace MideRel.Textures
{
    public class JBTextureAtlasMonoHelper : MonoBehaviour 
    {
        public Vector2[] OriginalUV { get; private set; }

        public void SetUV()
        {
            if ( OriginalUV != null ) 
            {
                return;
            }

            MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
            if ( meshFilter == null || meshFilter.mesh == null ) 
            {
                return;
            }

            OriginalUV = meshFilter.mesh.uv;
        }
    }
}
