// Stand-in for UnityEngine.ScriptableObject: data objects created with CreateInstance, which fills their
// serialized fields like the serializer and sends Awake and OnEnable.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal bool enableSent;

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            return Engine.CreateScriptableObject(type);
        }
    }
}
