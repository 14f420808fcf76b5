// Stand-in for UnityEngine.LayerMask (own code, written from the game's callers).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Unity's built-in layers plus the project's own ("Movie"; layer 9 is the battle 3D UI layer that
        // UtilBattle3DUICamera sets by number). Any other name gets the next free index, once, for the run.
        private static readonly Dictionary<string, int> s_layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Movie", 8 }, { "3DUI", 9 },
        };
        private static int s_next = 10;

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (s_layers)
            {
                int layer;
                if (!s_layers.TryGetValue(layerName, out layer) && s_next < 32)
                {
                    layer = s_next++;
                    s_layers[layerName] = layer;
                }
                else if (!s_layers.ContainsKey(layerName)) layer = -1;
                return layer;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (s_layers)
            {
                foreach (KeyValuePair<string, int> kv in s_layers) if (kv.Value == layer) return kv.Key;
            }
            return "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
