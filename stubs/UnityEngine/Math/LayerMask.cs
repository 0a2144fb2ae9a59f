// Stand-in for Unity's UnityEngine.LayerMask (Unity's built-in layers; other names get the next free user layer).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
        };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        /// <summary>
        /// Unknown names take the next layer from 8 up and keep it; Unity returns -1 for an
        /// undefined name.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            if (!layers.TryGetValue(layerName, out layer))
            {
                layer = 8 + layers.Count - 5;
                if (layer > 31) return -1;
                layers[layerName] = layer;
            }
            return layer;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
