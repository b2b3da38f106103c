// Stand-in for the engine's serializer as the scripts see it: filling null serialized fields on AddComponent and
// CreateInstance, and Instantiate's copy (clone the hierarchy, copy serialized data, point references at the clones).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Serializer
    {
        static readonly Assembly StubAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly MethodInfo MemberwiseCloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        const int MaxDepth = 10;

        static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
                || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        // Instance fields of the type and its bases, stopping at the engine's own base classes.
        static FieldInfo[] FieldsOf(Type type)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(type, out result))
            {
                return result;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
            }
            result = list.ToArray();
            s_Fields[type] = result;
            return result;
        }

        static bool IsStub(Type t)
        {
            return t.Assembly == StubAssembly;
        }

        static bool IsSerializedField(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized)
            {
                return false;
            }
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static bool HasSerializableFlag(Type t)
        {
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        // Types the serializer writes: primitives, enums, strings, engine objects, engine structs, [Serializable]
        // classes and structs of the game or the stand-ins, and arrays / Lists of those. Not System collections.
        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            // Jagged arrays and nested lists (int[][], List<List<int>>) pass this test, though
            // Unity's serializer does not write them.
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (t.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer)
            {
                return false;
            }
            if (t.IsValueType)
            {
                return IsStub(t) || HasSerializableFlag(t);
            }
            return HasSerializableFlag(t) && !t.IsAbstract;
        }

        // ---- fill ----

        internal static void Fill(object obj)
        {
            Fill(obj, 0, new HashSet<Type>());
        }

        static void Fill(object obj, int depth, HashSet<Type> stack)
        {
            foreach (FieldInfo f in FieldsOf(obj.GetType()))
            {
                if (IsStub(f.DeclaringType) || !IsSerializedField(f))
                {
                    continue;
                }
                Type ft = f.FieldType;
                if (ft.IsValueType)
                {
                    if (!ft.IsPrimitive && !ft.IsEnum && !IsStub(ft) && HasSerializableFlag(ft) && ft.Assembly != typeof(object).Assembly
                        && depth < MaxDepth && stack.Add(ft))
                    {
                        object boxed = f.GetValue(obj);
                        Fill(boxed, depth + 1, stack);
                        f.SetValue(obj, boxed);
                        stack.Remove(ft);
                    }
                    continue;
                }
                if (f.GetValue(obj) != null)
                {
                    continue;
                }
                object value = CreateDefault(ft, depth, stack);
                if (value != null)
                {
                    f.SetValue(obj, value);
                }
            }
        }

        static object CreateDefault(Type ft, int depth, HashSet<Type> stack)
        {
            if (ft == typeof(string))
            {
                return "";
            }
            if (ft.IsArray)
            {
                return ft.GetArrayRank() == 1 ? Array.CreateInstance(ft.GetElementType(), 0) : null;
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(ft);
            }
            if (typeof(Object).IsAssignableFrom(ft) || !IsSerializableType(ft) || ft.ContainsGenericParameters)
            {
                return null;
            }
            if (depth >= MaxDepth || stack.Contains(ft) || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            object o;
            try
            {
                o = Activator.CreateInstance(ft, true);
            }
            catch (TargetInvocationException)
            {
                return null;
            }
            if (!IsStub(ft))
            {
                stack.Add(ft);
                Fill(o, depth + 1, stack);
                stack.Remove(ft);
            }
            return o;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            if (ReferenceEquals(sourceGo, null) && original is Component)
            {
                sourceGo = ((Component)original).m_GameObject;
            }
            if (!ReferenceEquals(sourceGo, null))
            {
                return InstantiateHierarchy(original, sourceGo, parent, worldPositionStays, setPose, position, rotation);
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            ScriptableObject so = original as ScriptableObject;
            if (so != null)
            {
                ScriptableObject clone = (ScriptableObject)CreateCloneInstance(so);
                CopyFields(so, clone, map);
                clone.enableSent = false;
                clone.name = so.name + "(Clone)";
                Engine.RegisterScriptableObject(clone);
                Engine.AwakeScriptableObject(clone);
                return clone;
            }
            Object copy = original.CloneObject();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static Object InstantiateHierarchy(Object original, GameObject sourceGo, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            List<GameObject> created = new List<GameObject>();
            GameObject root = CloneGameObject(sourceGo, map, pairs, created);
            root.name = sourceGo.name + "(Clone)";

            Transform source = sourceGo.m_Transform;
            Transform ct = root.m_Transform;
            Vector3 worldPos = source.position;
            Quaternion worldRot = source.rotation;
            Vector3 worldScale = source.lossyScale;
            if (parent != null)
            {
                ct.m_Parent = parent;
                parent.m_Children.Add(ct);
                root.sceneHandle = parent.root.m_GameObject.sceneHandle;
            }
            else
            {
                root.sceneHandle = SceneManager.CreationHandle;
            }
            if (setPose)
            {
                ct.position = position;
                ct.rotation = rotation;
            }
            else if (parent == null)
            {
                ct.m_LocalPosition = worldPos;
                ct.m_LocalRotation = worldRot;
            }
            else if (worldPositionStays)
            {
                ct.position = worldPos;
                ct.rotation = worldRot;
                Vector3 ps = parent.lossyScale;
                ct.m_LocalScale = new Vector3(ps.x == 0f ? 0f : worldScale.x / ps.x, ps.y == 0f ? 0f : worldScale.y / ps.y, ps.z == 0f ? 0f : worldScale.z / ps.z);
            }

            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            foreach (GameObject go in created)
            {
                Engine.RegisterGameObject(go);
                foreach (Component c in go.components)
                {
                    Engine.RegisterComponent(c);
                }
            }
            if (root.activeInHierarchy)
            {
                Engine.ActivateTree(root);
            }
            if (original is GameObject)
            {
                return root;
            }
            Object mapped;
            return map.TryGetValue(original, out mapped) ? mapped : null;
        }

        static GameObject CloneGameObject(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs, List<GameObject> created)
        {
            GameObject go = new GameObject(source.name, true);
            go.layer = source.layer;
            go.tag = source.tag;
            go.hideFlags = source.hideFlags;
            go.m_ActiveSelf = source.m_ActiveSelf;
            map[source] = go;
            created.Add(go);
            foreach (Component c in source.components)
            {
                Component clone = (Component)CreateCloneInstance(c);
                go.AttachComponent(clone);
                map[c] = clone;
                pairs.Add(new KeyValuePair<Component, Component>(c, clone));
                Transform t = clone as Transform;
                if (t != null)
                {
                    Transform st = (Transform)c;
                    t.m_LocalPosition = st.m_LocalPosition;
                    t.m_LocalRotation = st.m_LocalRotation;
                    t.m_LocalScale = st.m_LocalScale;
                    t.m_Parent = null;
                    t.m_Children = new List<Transform>();
                    go.m_Transform = t;
                }
                Behaviour b = clone as Behaviour;
                if (b != null)
                {
                    b.SetEnabledSilently(((Behaviour)c).enabled);
                }
                MonoBehaviour mb = clone as MonoBehaviour;
                if (mb != null)
                {
                    mb.awoken = false;
                    mb.enableSent = false;
                    mb.started = false;
                    mb.pendingStart = false;
                }
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject childClone = CloneGameObject(child.m_GameObject, map, pairs, created);
                childClone.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(childClone.m_Transform);
            }
            return go;
        }

        // The clone is constructed anew (field initializers and constructors run, as when the engine deserializes);
        // CopyFields then brings over the data. Types without a usable constructor are copied member by member.
        static Object CreateCloneInstance(Object original)
        {
            Type t = original.GetType();
            Object clone;
            try
            {
                clone = (Object)Activator.CreateInstance(t, true);
            }
            catch (Exception)
            {
                clone = (Object)MemberwiseCloneMethod.Invoke(original, null);
                clone.AssignNewInstanceId();
                clone.destroyed = false;
            }
            return clone;
        }

        static void CopyFields(Object source, Object clone, Dictionary<Object, Object> map)
        {
            ISerializationCallbackReceiver receiver = source as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                try
                {
                    receiver.OnBeforeSerialize();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            foreach (FieldInfo f in FieldsOf(source.GetType()))
            {
                if (f.DeclaringType == typeof(Transform))
                {
                    continue;
                }
                if (IsStub(f.DeclaringType))
                {
                    f.SetValue(clone, ShallowRemap(f.GetValue(source), map));
                }
                else if (IsSerializedField(f) && IsSerializableType(f.FieldType))
                {
                    f.SetValue(clone, DeepCopy(f.GetValue(source), map, 0));
                }
            }
            receiver = clone as ISerializationCallbackReceiver;
            if (receiver != null)
            {
                try
                {
                    receiver.OnAfterDeserialize();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static object Remap(Object o, Dictionary<Object, Object> map)
        {
            Object mapped;
            return map.TryGetValue(o, out mapped) ? mapped : o;
        }

        // Engine state: same values, but collections are not shared with the original and references into the
        // cloned hierarchy point at the clones.
        static object ShallowRemap(object value, Dictionary<Object, Object> map)
        {
            if (value == null)
            {
                return null;
            }
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                return Remap(o, map);
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                if (!array.GetType().GetElementType().IsValueType && array.Rank == 1)
                {
                    for (int i = 0; i < copy.Length; i++)
                    {
                        Object e = copy.GetValue(i) as Object;
                        if (!ReferenceEquals(e, null))
                        {
                            copy.SetValue(Remap(e, map), i);
                        }
                    }
                }
                return copy;
            }
            Type t = value.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    Object e = item as Object;
                    list.Add(ReferenceEquals(e, null) ? item : Remap(e, map));
                }
                return list;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary dict = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    Object e = entry.Value as Object;
                    dict[entry.Key] = ReferenceEquals(e, null) ? entry.Value : Remap(e, map);
                }
                return dict;
            }
            return value;
        }

        // Serialized script data: a full copy, as writing and reading it back would give.
        static object DeepCopy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                // A null field value stays null in the clone here; Unity's serializer does not
                // keep null for fields of serializable class type and gives the clone a new
                // instance.
                return null;
            }
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                return Remap(o, map);
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(DeepCopy(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(DeepCopy(item, map, depth + 1));
                }
                return list;
            }
            if (!IsSerializableType(t))
            {
                return value;
            }
            if (t.IsValueType)
            {
                if (IsStub(t))
                {
                    return value;
                }
                object boxed = value;
                foreach (FieldInfo f in FieldsOf(t))
                {
                    if (IsSerializedField(f) && IsSerializableType(f.FieldType))
                    {
                        f.SetValue(boxed, DeepCopy(f.GetValue(boxed), map, depth + 1));
                    }
                }
                return boxed;
            }
            object clone;
            try
            {
                clone = Activator.CreateInstance(t, true);
            }
            catch (Exception)
            {
                clone = RuntimeHelpers.GetUninitializedObject(t);
            }
            // Dictionary entries are copied here, though Unity's serializer does not write
            // dictionary contents, so they would not carry over in its Instantiate.
            IDictionary sourceDict = value as IDictionary;
            if (sourceDict != null)
            {
                IDictionary dict = (IDictionary)clone;
                dict.Clear();
                foreach (DictionaryEntry entry in sourceDict)
                {
                    dict[DeepCopy(entry.Key, map, depth + 1)] = DeepCopy(entry.Value, map, depth + 1);
                }
            }
            foreach (FieldInfo f in FieldsOf(t))
            {
                if (f.IsStatic || f.IsLiteral || f.IsNotSerialized || f.DeclaringType.Assembly == typeof(object).Assembly)
                {
                    continue;
                }
                if (IsStub(f.DeclaringType))
                {
                    f.SetValue(clone, ShallowRemap(f.GetValue(value), map));
                }
                else if (IsSerializedField(f) && IsSerializableType(f.FieldType))
                {
                    f.SetValue(clone, DeepCopy(f.GetValue(value), map, depth + 1));
                }
            }
            return clone;
        }
    }
}
