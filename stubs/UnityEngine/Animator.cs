// Stand-in for the Unity engine: the Animator component and its state info (nothing moves).
namespace UnityEngine
{
    /// <summary>
    /// What an Animator layer is playing: the state's name, its length (0: states play in zero time) and how far
    /// it has got.
    /// </summary>
    public struct AnimatorStateInfo
    {
        private readonly string _name;
        private readonly float _length;
        private readonly float _normalizedTime;

        internal AnimatorStateInfo(string name, float length, float normalizedTime)
        {
            _name = name;
            _length = length;
            _normalizedTime = normalizedTime;
        }

        /// <summary>Length of the state in seconds.</summary>
        public float length { get { return _length; } }

        /// <summary>How far the state has got: 1 when it has played once.</summary>
        public float normalizedTime { get { return _normalizedTime; } }

        /// <summary>Whether the state has that name.</summary>
        public bool IsName(string name)
        {
            return _name == name;
        }
    }

    /// <summary>
    /// An Animator: keeps the state last played. Its states have no clips here, so they play in zero time.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        private string _state = string.Empty;

        /// <summary>
        /// Plays the state of that name.
        /// </summary>
        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        /// <summary>
        /// Plays the state of that name on a layer.
        /// </summary>
        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        /// <summary>
        /// Plays the state of that name on a layer from a normalized time.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            _state = stateName ?? string.Empty;
        }

        /// <summary>
        /// The state a layer plays now (one layer here).
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_state, 0f, 1f);
        }
    }
}
