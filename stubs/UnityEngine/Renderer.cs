// Stand-in for the Unity engine: renderers, holders of what the code sets (nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// Base of the renderers: whether it draws, its material, and its bounds. Reading material gives this
    /// renderer its own copy, as in Unity.
    /// </summary>
    public class Renderer : Component
    {
        private bool _enabled = true;
        private Material _sharedMaterial;

        /// <summary>Whether the renderer draws.</summary>
        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        /// <summary>This renderer's own material: a copy of the shared one made on first read (a blank one when there is none).</summary>
        public Material material
        {
            get
            {
                if (_sharedMaterial == null)
                {
                    _sharedMaterial = new Material();
                    _sharedMaterial.name = string.Empty;
                    _sharedMaterial._instanceOwner = this;
                }
                else if (!ReferenceEquals(_sharedMaterial._instanceOwner, this))
                {
                    Material copy = new Material(_sharedMaterial);
                    copy.name = _sharedMaterial.name + " (Instance)";
                    copy._instanceOwner = this;
                    _sharedMaterial = copy;
                }
                return _sharedMaterial;
            }
            set
            {
                _sharedMaterial = value;
            }
        }

        /// <summary>The world box of the renderer: a unit cube at the transform's position.</summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.one); }
        }
    }

    /// <summary>
    /// Draws the mesh of the GameObject's MeshFilter.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Draws a sprite, tinted by a colour.
    /// </summary>
    public sealed class SpriteRenderer : Renderer
    {
        private Sprite _sprite;
        private Color _color = Color.white;

        /// <summary>The sprite drawn.</summary>
        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }

        /// <summary>The tint (white until set).</summary>
        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
