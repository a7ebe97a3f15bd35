// Stand-in for the Unity engine: the material, a holder of shader properties (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A material: a shader and the named colours, floats, vectors and textures set on it.
    /// </summary>
    public class Material : Object
    {
        private const string MainColor = "_Color";
        private const string MainTexture = "_MainTex";

        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        private Shader _shader;
        private int _renderQueue = -1;

        /// <summary>The renderer whose own instance this is (see Renderer.material), or null for a shared one.</summary>
        internal Renderer _instanceOwner;

        /// <summary>A blank material (a placeholder for art).</summary>
        internal Material()
        {
        }

        /// <summary>
        /// A material using that shader.
        /// </summary>
        public Material(Shader shader)
        {
            _shader = shader;
            name = string.Empty;
        }

        /// <summary>
        /// A copy of another material: its shader, name and every property.
        /// </summary>
        public Material(Material source)
        {
            _shader = source._shader;
            name = source.name;
            _renderQueue = source._renderQueue;
            CopyInto(source._colors, _colors);
            CopyInto(source._floats, _floats);
            CopyInto(source._vectors, _vectors);
            CopyInto(source._textures, _textures);
            CopyInto(source._offsets, _offsets);
        }

        #region Properties

        /// <summary>The shader.</summary>
        public Shader shader
        {
            get { return _shader; }
            set { _shader = value; }
        }

        /// <summary>The main colour ("_Color"; white until set).</summary>
        public Color color
        {
            get { return GetColor(MainColor); }
            set { SetColor(MainColor, value); }
        }

        /// <summary>The main texture ("_MainTex").</summary>
        public Texture mainTexture
        {
            get { return GetTexture(MainTexture); }
            set { SetTexture(MainTexture, value); }
        }

        /// <summary>Draw order: the shader's queue (2000, geometry) until set.</summary>
        public int renderQueue
        {
            get { return _renderQueue < 0 ? 2000 : _renderQueue; }
            set { _renderQueue = value; }
        }

        #endregion

        #region Properties by name

        /// <summary>A colour property; "_Color" is white and others clear until set.</summary>
        public Color GetColor(string propertyName)
        {
            Color value;
            if (_colors.TryGetValue(propertyName, out value))
            {
                return value;
            }
            return propertyName == MainColor ? Color.white : Color.clear;
        }

        public void SetColor(string propertyName, Color color)
        {
            _colors[propertyName] = color;
        }

        /// <summary>A float property (0 until set).</summary>
        public float GetFloat(string propertyName)
        {
            float value;
            return _floats.TryGetValue(propertyName, out value) ? value : 0f;
        }

        public void SetFloat(string propertyName, float value)
        {
            _floats[propertyName] = value;
        }

        /// <summary>A vector property (zero until set).</summary>
        public Vector4 GetVector(string propertyName)
        {
            Vector4 value;
            return _vectors.TryGetValue(propertyName, out value) ? value : Vector4.zero;
        }

        public void SetVector(string propertyName, Vector4 vector)
        {
            _vectors[propertyName] = vector;
        }

        /// <summary>A texture property (null until set).</summary>
        public Texture GetTexture(string propertyName)
        {
            Texture value;
            return _textures.TryGetValue(propertyName, out value) ? value : null;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            _textures[propertyName] = texture;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            _offsets[propertyName] = offset;
        }
        #endregion

        private static void CopyInto<T>(Dictionary<string, T> from, Dictionary<string, T> to)
        {
            foreach (KeyValuePair<string, T> pair in from)
            {
                to[pair.Key] = pair.Value;
            }
        }
    }
}
