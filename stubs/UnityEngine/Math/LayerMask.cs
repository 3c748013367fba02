// Part of the engine stand-in (stubs/UnityEngine): LayerMask and the layer name table (the engine's built-in layers).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] LayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
        };

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        /// <summary>The layer's index, or -1 for a name no layer has.</summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return Array.IndexOf(LayerNames, layerName);
        }

        /// <summary>The layer's name, or "" for an unnamed or out-of-range layer.</summary>
        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= LayerNames.Length)
            {
                return "";
            }
            return LayerNames[layer];
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask mask = new LayerMask(); mask.m_Mask = intVal; return mask; }
    }
}
