// Stand-in for UnityEngine.LayerMask: a 32-bit layer mask with int conversions and the project's fixed layer-name table.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        // Built-in layers 0..5, then the game's layers from 8 on.
        private static readonly string[] names = BuildNames();

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        /// <summary>
        /// Unity reads these names from the project's layer settings; here they are fixed, so any
        /// other name gives -1 from NameToLayer and adds no bit in GetMask.
        /// </summary>
        private static string[] BuildNames()
        {
            string[] table = new string[32];
            for (int i = 0; i < 32; i++)
            {
                table[i] = "";
            }
            table[0] = "Default";
            table[1] = "TransparentFX";
            table[2] = "Ignore Raycast";
            table[4] = "Water";
            table[5] = "UI";
            table[8] = "Ground";
            table[9] = "Trampoline";
            table[10] = "RigidbodyWalkable";
            table[11] = "Player";
            table[12] = "NPC";
            table[13] = "RigidbodyNotWalkable";
            table[14] = "RigidbodyNoCollision";
            table[15] = "OnlyIgnoreRaycast";
            table[16] = "Action";
            return table;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            if (layerNames == null)
            {
                return 0;
            }
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }

        public override string ToString()
        {
            return m_Mask.ToString();
        }
    }
}
