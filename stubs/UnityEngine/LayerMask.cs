// Stand-in for the Unity engine: the layer bit mask.
namespace UnityEngine
{
    /// <summary>
    /// A bit mask of layers, convertible to and from int.
    /// </summary>
    public struct LayerMask
    {
        private static readonly string[] BuiltinLayers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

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

        /// <summary>The number of a layer by name (Unity's built-in layers), or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < BuiltinLayers.Length; i++)
            {
                if (BuiltinLayers[i] != null && BuiltinLayers[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
