// Stand-in for the Unity engine: the shader (a name only; nothing is drawn).
namespace UnityEngine
{
    /// <summary>
    /// A shader, known by its name.
    /// </summary>
    public sealed class Shader : Object
    {
        internal Shader()
        {
        }

        /// <summary>
        /// A blank shader of that name.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }
}
