// Stand-in for UnityEngine.Shader: named shaders, stable property ids, and the global property and keyword store.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly List<string> idNames = new List<string>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<int, object> globals = new Dictionary<int, object>();
        static readonly HashSet<string> globalKeywords = new HashSet<string>();

        public Shader()
        {
        }

        /// <summary>
        /// An unknown name gives a new shader with that name here, where Unity returns null for a
        /// shader it can't find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                shaders[name] = shader;
            }
            return shader;
        }

        /// <summary>
        /// Ids here count up from 0 in order of first request; Unity's ids are opaque numbers that
        /// stay the same only within one run.
        /// </summary>
        public static int PropertyToID(string name)
        {
            int id;
            if (!ids.TryGetValue(name, out id))
            {
                id = idNames.Count;
                ids[name] = id;
                idNames.Add(name);
            }
            return id;
        }

        internal static T GetGlobal<T>(int id)
        {
            object value;
            return globals.TryGetValue(id, out value) && value is T ? (T)value : default(T);
        }

        public static void SetGlobalFloat(string name, float value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalFloat(int nameID, float value) { globals[nameID] = value; }
        public static float GetGlobalFloat(string name) { return GetGlobal<float>(PropertyToID(name)); }
        public static float GetGlobalFloat(int nameID) { return GetGlobal<float>(nameID); }

        public static void SetGlobalColor(string name, Color value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalColor(int nameID, Color value) { globals[nameID] = value; }
        public static Color GetGlobalColor(string name) { return GetGlobal<Color>(PropertyToID(name)); }
        public static Color GetGlobalColor(int nameID) { return GetGlobal<Color>(nameID); }

        public static void SetGlobalVector(string name, Vector4 value) { globals[PropertyToID(name)] = value; }
        public static void SetGlobalVector(int nameID, Vector4 value) { globals[nameID] = value; }

        public static void EnableKeyword(string keyword) { globalKeywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { globalKeywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return globalKeywords.Contains(keyword); }

        // Driver: forget the global properties and keywords (ids stay stable).
        public static void ResetGlobals()
        {
            globals.Clear();
            globalKeywords.Clear();
        }
    }
}
