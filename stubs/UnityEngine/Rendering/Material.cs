// Stand-in for UnityEngine.Material: a shader reference plus a plain property store keyed by Shader.PropertyToID ids, and keywords.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        Dictionary<int, object> properties = new Dictionary<int, object>();
        HashSet<string> keywords = new HashSet<string>();

        // The renderer whose .material made this instance.
        internal Renderer instanceOwner;

        public Shader shader { get; set; }
        /// <summary>
        /// Reading gives -1 here until a value is set. In Unity, the default means the shader's
        /// queue, and that queue is what reading reports.
        /// </summary>
        public int renderQueue { get; set; } = -1;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            CopyPropertiesFrom(source);
        }

        void CopyPropertiesFrom(Material source)
        {
            foreach (KeyValuePair<int, object> pair in source.properties)
            {
                object value = pair.Value;
                if (value is Vector4[] vectors)
                {
                    value = vectors.Clone();
                }
                properties[pair.Key] = value;
            }
            keywords.UnionWith(source.keywords);
        }

        // Instantiate: a copy with its own property store.
        internal override Object CloneObject()
        {
            Material clone = (Material)base.CloneObject();
            clone.instanceOwner = null;
            clone.properties = new Dictionary<int, object>();
            clone.keywords = new HashSet<string>();
            clone.CopyPropertiesFrom(this);
            return clone;
        }

        /// <summary>
        /// A property never set gives the type's default here (zero, clear black or null), not the
        /// value the shader declares as in Unity.
        /// </summary>
        T Get<T>(int id)
        {
            object value;
            return properties.TryGetValue(id, out value) && value is T ? (T)value : default(T);
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        /// <summary>
        /// Only properties that have been set count here. Unity's HasProperty answers from the
        /// properties the shader declares, set or not.
        /// </summary>
        public bool HasProperty(string name) { return properties.ContainsKey(Shader.PropertyToID(name)); }
        public bool HasProperty(int nameID) { return properties.ContainsKey(nameID); }

        public void SetFloat(string name, float value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { properties[nameID] = value; }
        public float GetFloat(string name) { return Get<float>(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get<float>(nameID); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        public void SetColor(string name, Color value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { properties[nameID] = value; }
        public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get<Color>(nameID); }

        public void SetVector(string name, Vector4 value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { properties[nameID] = value; }

        public void SetTexture(string name, Texture value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { properties[nameID] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name)); }
        public Texture GetTexture(int nameID) { return Get<Texture>(nameID); }

        public void SetTextureOffset(string name, Vector2 value) { properties[Shader.PropertyToID(name + "_Offset")] = value; }
        public Vector2 GetTextureOffset(string name) { return Get<Vector2>(Shader.PropertyToID(name + "_Offset")); }

        /// <summary>
        /// Each call here replaces the stored array, whatever its length. Unity fixes an array
        /// property's size at its first set and cuts later, longer arrays to that size.
        /// </summary>
        public void SetVectorArray(string name, Vector4[] values) { properties[Shader.PropertyToID(name)] = (Vector4[])values.Clone(); }
        public void SetVectorArray(int nameID, Vector4[] values) { properties[nameID] = (Vector4[])values.Clone(); }
        public void SetVectorArray(string name, List<Vector4> values) { properties[Shader.PropertyToID(name)] = values.ToArray(); }
        public void SetVectorArray(int nameID, List<Vector4> values) { properties[nameID] = values.ToArray(); }
        public Vector4[] GetVectorArray(string name) { return Get<Vector4[]>(Shader.PropertyToID(name)); }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }
    }
}
