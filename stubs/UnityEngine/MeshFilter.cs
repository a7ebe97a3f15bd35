// Stand-in for the Unity engine: the component that holds a renderer's mesh.
namespace UnityEngine
{
    /// <summary>
    /// Holds the mesh of its GameObject. Reading mesh gives this filter its own copy, as in Unity.
    /// </summary>
    public sealed class MeshFilter : Component
    {
        private Mesh _sharedMesh;

        /// <summary>This filter's own mesh: a copy of the shared one made on first read (a blank mesh when there is none).</summary>
        public Mesh mesh
        {
            get
            {
                if (_sharedMesh == null)
                {
                    _sharedMesh = new Mesh();
                    _sharedMesh._instanceOwner = this;
                }
                else if (!ReferenceEquals(_sharedMesh._instanceOwner, this))
                {
                    Mesh copy = new Mesh(_sharedMesh);
                    copy.name = _sharedMesh.name + " Instance";
                    copy._instanceOwner = this;
                    _sharedMesh = copy;
                }
                return _sharedMesh;
            }
            set
            {
                _sharedMesh = value;
            }
        }
    }
}
