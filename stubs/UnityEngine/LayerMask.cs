// Stand-in for the Unity engine: the layer bit mask.
namespace UnityEngine
{
    /// <summary>
    /// A bit mask of layers, convertible to and from int.
    /// </summary>
    public struct LayerMask
    {
        private int _mask;

        /// <summary>The mask's bits.</summary>
        public int value { get { return _mask; } set { _mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask._mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask._mask = intVal;
            return mask;
        }
    }
}
