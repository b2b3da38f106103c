// Stand-in for UnityEngine.GameObject: a named node holding a Transform and components, with activation,
// tags, layers, scene membership, component lookup, Find and SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal int sceneHandle;
        int m_Layer;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            sceneHandle = SceneManager.CreationHandle;
            Transform t = new Transform();
            AttachComponent(t);
            m_Transform = t;
            Engine.RegisterGameObject(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            if (components == null)
            {
                return;
            }
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        // Bare object for Instantiate: no Transform, not registered yet.
        internal GameObject(string name, bool bare)
        {
            this.name = name;
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            components.Add(c);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored here, while Unity rejects a layer outside the range 0 to 31 with
            // an error.
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any tag string is accepted here, and null or empty becomes "Untagged"; Unity throws
            // for a tag that is not defined in the tag manager.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public Scene scene
        {
            get
            {
                Transform root = m_Transform == null ? null : m_Transform.root;
                GameObject rootGo = root == null ? this : root.gameObject;
                return new Scene(rootGo.sceneHandle);
            }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                // A destroyed object reports false here, whereas in Unity reading a property of a
                // destroyed GameObject throws MissingReferenceException.
                if (destroyed)
                {
                    return false;
                }
                GameObject go = this;
                while (true)
                {
                    if (!go.m_ActiveSelf)
                    {
                        return false;
                    }
                    Transform p = go.m_Transform == null ? null : go.m_Transform.m_Parent;
                    if (p == null)
                    {
                        return true;
                    }
                    go = p.m_GameObject;
                }
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object silently ignores SetActive here, whereas in Unity the call throws
            // MissingReferenceException.
            if (m_ActiveSelf == value || destroyed)
            {
                return;
            }
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            Engine.OnHierarchyActivityChanged(this, before);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (type.IsInstanceOfType(components[i]))
                {
                    return components[i];
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            for (int i = 0; i < components.Count; i++)
            {
                Type t = components[i].GetType();
                while (t != null)
                {
                    if (t.Name == type || t.FullName == type)
                    {
                        return components[i];
                    }
                    t = t.BaseType;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectOwn(result);
            return result.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> result = new List<Component>();
            CollectOwn(type, result);
            return result.ToArray();
        }

        void CollectOwn<T>(List<T> result)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (components[i] is T found)
                {
                    result.Add(found);
                }
            }
        }

        void CollectOwn(Type type, List<Component> result)
        {
            for (int i = 0; i < components.Count; i++)
            {
                if (type.IsInstanceOfType(components[i]))
                {
                    result.Add(components[i]);
                }
            }
        }

        void CollectInChildren<T>(List<T> result, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectOwn(result);
            if (firstOnly && result.Count > 0)
            {
                return;
            }
            List<Transform> children = m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].m_GameObject.CollectInChildren(result, includeInactive, firstOnly);
                if (firstOnly && result.Count > 0)
                {
                    return;
                }
            }
        }

        void CollectInChildren(Type type, List<Component> result, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectOwn(type, result);
            if (firstOnly && result.Count > 0)
            {
                return;
            }
            List<Transform> children = m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
            {
                children[i].m_GameObject.CollectInChildren(type, result, includeInactive, firstOnly);
                if (firstOnly && result.Count > 0)
                {
                    return;
                }
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive, true);
            return result.Count > 0 ? result[0] : default(T);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(type, result, includeInactive, true);
            return result.Count > 0 ? result[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive, false);
            return result.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> result = new List<Component>();
            CollectInChildren(type, result, includeInactive, false);
            return result.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                T found = go.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                Component found = go.GetComponent(type);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                GameObject go = t.m_GameObject;
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                go.CollectOwn(result);
            }
            return result.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Engine.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (GameObject go in Engine.Subtree(this))
            {
                received |= Engine.SendMessageTo(go, methodName, parameter);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                received |= Engine.SendMessageTo(t.m_GameObject, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
            }
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool rootOnly = name[0] == '/';
            string path = rootOnly ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (go.name != first || !go.activeInHierarchy)
                {
                    continue;
                }
                if (rootOnly && go.m_Transform.m_Parent != null)
                {
                    continue;
                }
                if (slash < 0)
                {
                    return go;
                }
                Transform found = go.m_Transform.Find(path.Substring(slash + 1));
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }
    }
}
