// Stand-in for TextMeshPro's assets: TMP_Asset (material), TMP_FontAsset, TMP_SpriteAsset and its TMP_Sprite
// entries. Plain data the scene or a test fills.
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
    public class TMP_Asset : ScriptableObject
    {
        public Material material;
    }

    public class TMP_FontAsset : TMP_Asset
    {
    }

    public class TMP_SpriteAsset : TMP_Asset
    {
        public List<TMP_Sprite> spriteInfoList = new List<TMP_Sprite>();
    }

    [System.Serializable]
    public class TMP_Sprite
    {
        public int id;
        public string name;
        public Sprite sprite;
    }
}
