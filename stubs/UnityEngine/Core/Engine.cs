// Stand-in for the engine's native object registry and script runtime: live objects, AddComponent, the
// Awake/OnEnable/Start/OnDisable/OnDestroy lifecycle, message lookup by reflection, coroutines, Invoke,
// deferred destruction and FindObjectsOfType. Driven by EngineLoop and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
            internal float rate;
            internal bool cancelled;
        }

        sealed class PendingDestroy
        {
            internal Object target;
            internal double due;
        }

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<PendingDestroy> s_PendingDestroy = new List<PendingDestroy>();
        static readonly List<GameObject> s_Deferred = new List<GameObject>();
        static readonly Dictionary<Type, Array> s_FindCache = new Dictionary<Type, Array>();
        static readonly Dictionary<(Type, string), MethodInfo[]> s_MethodCache = new Dictionary<(Type, string), MethodInfo[]>();

        static MonoBehaviour[] s_BehaviourSnapshot = new MonoBehaviour[0];
        static bool s_BehavioursDirty;
        static int s_Version;
        static int s_FindVersion = -1;
        static long s_YieldSerial;
        static int s_DeferDepth;

        // ---- registry ----

        internal static void RegisterGameObject(GameObject go)
        {
            s_GameObjects.Add(go);
            s_Version++;
        }

        internal static void RegisterComponent(Component c)
        {
            s_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                s_Behaviours.Add(mb);
                s_BehavioursDirty = true;
            }
            s_Version++;
        }

        internal static void RegisterScriptableObject(ScriptableObject so)
        {
            s_ScriptableObjects.Add(so);
            s_Version++;
        }

        internal static List<GameObject> LiveGameObjects()
        {
            List<GameObject> result = new List<GameObject>(s_GameObjects.Count);
            for (int i = 0; i < s_GameObjects.Count; i++)
            {
                if (!s_GameObjects[i].destroyed)
                {
                    result.Add(s_GameObjects[i]);
                }
            }
            return result;
        }

        internal static Array FindAll(Type type)
        {
            if (s_FindVersion != s_Version)
            {
                s_FindCache.Clear();
                s_FindVersion = s_Version;
            }
            Array cached;
            // Unlike Unity's FindObjectsOfType, which builds a new array on each call, this
            // returns the same cached array until s_Version changes, so a caller that writes into
            // it alters what later callers get.
            if (s_FindCache.TryGetValue(type, out cached))
            {
                return cached;
            }
            List<Object> found = new List<Object>();
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                foreach (GameObject go in s_GameObjects)
                {
                    if (!go.destroyed && go.activeInHierarchy)
                    {
                        found.Add(go);
                    }
                }
            }
            if (type.IsInterface || type.IsAssignableFrom(typeof(Component)) || typeof(Component).IsAssignableFrom(type))
            {
                foreach (Component c in s_Components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c) && c.m_GameObject.activeInHierarchy)
                    {
                        found.Add(c);
                    }
                }
            }
            if (type.IsInterface || type.IsAssignableFrom(typeof(ScriptableObject)) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (ScriptableObject so in s_ScriptableObjects)
                {
                    if (!so.destroyed && type.IsInstanceOfType(so))
                    {
                        found.Add(so);
                    }
                }
            }
            Type elementType = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
            Array result = Array.CreateInstance(elementType, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            s_FindCache[type] = result;
            return result;
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            List<GameObject> result = new List<GameObject>();
            CollectSubtree(go, result, false);
            return result;
        }

        static void CollectSubtree(GameObject go, List<GameObject> result, bool activeSelfOnly)
        {
            result.Add(go);
            List<Transform> children = go.m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
            {
                GameObject child = children[i].m_GameObject;
                if (activeSelfOnly && !child.m_ActiveSelf)
                {
                    continue;
                }
                CollectSubtree(child, result, activeSelfOnly);
            }
        }

        // ---- components and lifecycle ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null)
            {
                Debug.LogError("AddComponent on a destroyed GameObject");
                return null;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: invalid component type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform(go, type);
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && go.GetComponent(needed) == null)
                    {
                        AddComponent(go, needed);
                    }
                }
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            go.AttachComponent(c);
            Serializer.Fill(c);
            RegisterComponent(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && go.activeInHierarchy)
            {
                if (s_DeferDepth > 0)
                {
                    s_Deferred.Add(go);
                }
                else
                {
                    AwakeAndEnable(mb);
                }
            }
            return c;
        }

        static Component ReplaceTransform(GameObject go, Type type)
        {
            Transform old = go.m_Transform;
            if (type.IsInstanceOfType(old))
            {
                return old;
            }
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.m_LocalPosition = old.m_LocalPosition;
            t.m_LocalRotation = old.m_LocalRotation;
            t.m_LocalScale = old.m_LocalScale;
            t.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = t;
            }
            t.m_Children = old.m_Children;
            foreach (Transform child in t.m_Children)
            {
                child.m_Parent = t;
            }
            t.m_GameObject = go;
            go.components[go.components.IndexOf(old)] = t;
            go.m_Transform = t;
            old.destroyed = true;
            RegisterComponent(t);
            return t;
        }

        static void QueueStart(MonoBehaviour mb)
        {
            if (!mb.started && !mb.pendingStart)
            {
                mb.pendingStart = true;
                s_PendingStart.Add(mb);
            }
        }

        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                SendLifecycle(mb, "Awake");
            }
            if (mb.destroyed || !mb.enabled || mb.enableSent || !mb.m_GameObject.activeInHierarchy)
            {
                return;
            }
            mb.enableSent = true;
            QueueStart(mb);
            SendLifecycle(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.enableSent)
            {
                mb.enableSent = false;
                SendLifecycle(mb, "OnDisable");
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            if (s_DeferDepth > 0)
            {
                s_Deferred.Add(go);
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectSubtree(go, tree, true);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (g.destroyed || !g.activeInHierarchy)
                    {
                        break;
                    }
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.destroyed)
                    {
                        AwakeAndEnable(mb);
                    }
                }
            }
        }

        static void DeactivateTree(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            tree.Add(go);
            List<Transform> children = go.m_Transform.m_Children;
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i].m_GameObject.m_ActiveSelf)
                {
                    CollectSubtree(children[i].m_GameObject, tree, true);
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        Disable(mb);
                        StopAllCoroutines(mb);
                    }
                }
            }
        }

        internal static void OnHierarchyActivityChanged(GameObject go, bool wasActive)
        {
            s_Version++;
            bool now = go.activeInHierarchy;
            if (now && !wasActive)
            {
                ActivateTree(go);
            }
            else if (!now && wasActive)
            {
                DeactivateTree(go);
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.awoken || mb.destroyed || ReferenceEquals(mb.m_GameObject, null) || !mb.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.enabled && !mb.enableSent)
            {
                mb.enableSent = true;
                QueueStart(mb);
                SendLifecycle(mb, "OnEnable");
            }
            else if (!mb.enabled)
            {
                Disable(mb);
            }
        }

        // While a scene is being built, Awake/OnEnable wait until the builder is done (like objects deserialized
        // with a scene): the builder sets fields first, then the whole scene wakes up.
        internal static void BeginDefer()
        {
            s_DeferDepth++;
        }

        internal static void EndDefer()
        {
            s_DeferDepth--;
            if (s_DeferDepth > 0)
            {
                return;
            }
            GameObject[] deferred = s_Deferred.ToArray();
            s_Deferred.Clear();
            foreach (GameObject go in deferred)
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    ActivateTree(go);
                }
            }
        }

        internal static ScriptableObject CreateScriptableObject(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("CreateInstance: invalid ScriptableObject type " + type);
                return null;
            }
            ScriptableObject so;
            try
            {
                so = (ScriptableObject)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            so.name = "";
            Serializer.Fill(so);
            RegisterScriptableObject(so);
            AwakeScriptableObject(so);
            return so;
        }

        internal static void AwakeScriptableObject(ScriptableObject so)
        {
            SendLifecycle(so, "Awake");
            if (!so.destroyed)
            {
                so.enableSent = true;
                SendLifecycle(so, "OnEnable");
            }
        }

        internal static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                MonoBehaviour[] batch = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    mb.pendingStart = false;
                    if (mb.destroyed || mb.started || !mb.enableSent)
                    {
                        continue;
                    }
                    mb.started = true;
                    IEnumerator routine = SendLifecycle(mb, "Start") as IEnumerator;
                    if (routine != null && !mb.destroyed)
                    {
                        StartCoroutine(mb, routine, null);
                    }
                }
            }
        }

        static MonoBehaviour[] BehaviourSnapshot()
        {
            if (s_BehavioursDirty)
            {
                s_BehaviourSnapshot = s_Behaviours.ToArray();
                s_BehavioursDirty = false;
            }
            return s_BehaviourSnapshot;
        }

        internal static void RunUpdate(string message)
        {
            foreach (MonoBehaviour mb in BehaviourSnapshot())
            {
                if (mb.destroyed || !mb.started || !mb.enableSent)
                {
                    continue;
                }
                MethodInfo m = FindMessage(mb.GetType(), message);
                if (m != null)
                {
                    Call(m, mb, null);
                }
            }
        }

        // ---- messages ----

        static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        static MethodInfo[] MethodsNamed(Type type, string name)
        {
            MethodInfo[] result;
            if (s_MethodCache.TryGetValue((type, name), out result))
            {
                return result;
            }
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; !IsEngineBase(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                    {
                        list.Add(m);
                    }
                }
            }
            result = list.ToArray();
            s_MethodCache[(type, name)] = result;
            return result;
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            foreach (MethodInfo m in MethodsNamed(type, name))
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            return null;
        }

        static MethodInfo FindReceiver(Type type, string name, object value, out object[] args)
        {
            MethodInfo[] methods = MethodsNamed(type, name);
            args = null;
            if (value != null)
            {
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value))
                    {
                        args = new[] { value };
                        return m;
                    }
                }
            }
            foreach (MethodInfo m in methods)
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1 && value == null)
                {
                    Type pt = ps[0].ParameterType;
                    args = new[] { pt.IsValueType ? Activator.CreateInstance(pt) : null };
                    return m;
                }
            }
            return null;
        }

        static object Call(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static object SendLifecycle(Object target, string message)
        {
            MethodInfo m = FindMessage(target.GetType(), message);
            return m == null ? null : Call(m, target, null);
        }

        internal static object CallMethod(MonoBehaviour mb, string methodName, object value, bool logMissing)
        {
            object[] args;
            MethodInfo m = FindReceiver(mb.GetType(), methodName, value, out args);
            if (m == null)
            {
                if (logMissing)
                {
                    Debug.LogError("Method " + methodName + " not found on " + mb.GetType().Name);
                }
                return null;
            }
            return Call(m, mb, args);
        }

        internal static bool SendMessageTo(GameObject go, string methodName, object value)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                object[] args;
                MethodInfo m = FindReceiver(mb.GetType(), methodName, value, out args);
                if (m != null)
                {
                    received = true;
                    Call(m, mb, args);
                }
            }
            return received;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (mb == null || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (mb == null ? "null" : mb.name) + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = mb;
            co.root = routine;
            co.methodName = methodName;
            co.stack.Add(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Wait(Coroutine co, CoroutineWait kind)
        {
            co.wait = kind;
            co.yieldSerial = ++s_YieldSerial;
            co.yieldFrame = Time.s_FrameCount;
        }

        static void Step(Coroutine co)
        {
            co.wait = CoroutineWait.None;
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.stack[co.stack.Count - 1];
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.RemoveAt(co.stack.Count - 1);
                    continue;
                }
                object y = top.Current;
                if (y == null)
                {
                    Wait(co, CoroutineWait.NextFrame);
                    return;
                }
                WaitForSeconds wfs = y as WaitForSeconds;
                if (wfs != null)
                {
                    co.resumeAt = Time.s_Time + wfs.seconds;
                    Wait(co, CoroutineWait.Seconds);
                    return;
                }
                if (y is WaitForFixedUpdate)
                {
                    Wait(co, CoroutineWait.FixedUpdate);
                    return;
                }
                if (y is WaitForEndOfFrame)
                {
                    Wait(co, CoroutineWait.EndOfFrame);
                    return;
                }
                Coroutine other = y as Coroutine;
                if (other != null)
                {
                    if (other.done || other == co)
                    {
                        continue;
                    }
                    if (other.waiters == null)
                    {
                        other.waiters = new List<Coroutine>();
                    }
                    other.waiters.Add(co);
                    co.waitTarget = other;
                    Wait(co, CoroutineWait.Coroutine);
                    return;
                }
                AsyncOperation op = y as AsyncOperation;
                if (op != null)
                {
                    if (op.isDone)
                    {
                        continue;
                    }
                    co.waitTarget = op;
                    Wait(co, CoroutineWait.AsyncOperation);
                    return;
                }
                IEnumerator nested = y as IEnumerator;
                if (nested != null)
                {
                    co.stack.Add(nested);
                    continue;
                }
                Wait(co, CoroutineWait.NextFrame);
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            co.wait = CoroutineWait.None;
            if (co.waiters == null)
            {
                return;
            }
            Coroutine[] waiters = co.waiters.ToArray();
            co.waiters = null;
            foreach (Coroutine w in waiters)
            {
                if (!w.done && w.wait == CoroutineWait.Coroutine && w.waitTarget == co && OwnerAlive(w))
                {
                    w.waitTarget = null;
                    Step(w);
                }
            }
        }

        static bool OwnerAlive(Coroutine co)
        {
            return !co.owner.destroyed && co.owner.m_GameObject.activeInHierarchy;
        }

        internal const int UpdatePhase = 0;
        internal const int FixedPhase = 1;
        internal const int EndOfFramePhase = 2;

        internal static void RunCoroutines(int phase)
        {
            long serial = s_YieldSerial;
            int frame = Time.s_FrameCount;
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.done || co.yieldSerial > serial)
                {
                    continue;
                }
                bool ready;
                switch (co.wait)
                {
                    case CoroutineWait.NextFrame:
                        ready = phase == UpdatePhase && co.yieldFrame < frame;
                        break;
                    case CoroutineWait.Seconds:
                        ready = phase == UpdatePhase && co.yieldFrame < frame && Time.s_Time + 1e-5 >= co.resumeAt;
                        break;
                    case CoroutineWait.AsyncOperation:
                        ready = phase == UpdatePhase && ((AsyncOperation)co.waitTarget).isDone;
                        break;
                    case CoroutineWait.FixedUpdate:
                        ready = phase == FixedPhase;
                        break;
                    case CoroutineWait.EndOfFrame:
                        ready = phase == EndOfFramePhase;
                        break;
                    default:
                        ready = false;
                        break;
                }
                if (!ready)
                {
                    continue;
                }
                if (!OwnerAlive(co))
                {
                    co.done = true;
                    continue;
                }
                co.waitTarget = null;
                Step(co);
            }
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.done = true;
        }

        internal static void StopCoroutines(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.done || !ReferenceEquals(co.owner, mb))
                {
                    continue;
                }
                if (routine != null ? ReferenceEquals(co.root, routine) : (methodName != null && co.methodName == methodName))
                {
                    co.done = true;
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (ReferenceEquals(co.owner, mb))
                {
                    co.done = true;
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour mb, string methodName, float time, float repeatRate)
        {
            if (mb == null)
            {
                return;
            }
            InvokeEntry e = new InvokeEntry();
            e.owner = mb;
            e.method = methodName;
            e.due = Time.s_Time + Math.Max(0f, time);
            e.rate = repeatRate;
            s_Invokes.Add(e);
        }

        internal static void CancelInvoke(MonoBehaviour mb, string methodName)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (ReferenceEquals(e.owner, mb) && (methodName == null || e.method == methodName))
                {
                    e.cancelled = true;
                }
            }
        }

        internal static bool IsInvoking(MonoBehaviour mb, string methodName)
        {
            foreach (InvokeEntry e in s_Invokes)
            {
                if (!e.cancelled && ReferenceEquals(e.owner, mb) && (methodName == null || e.method == methodName))
                {
                    return true;
                }
            }
            return false;
        }

        internal static void RunInvokes()
        {
            InvokeEntry[] entries = s_Invokes.ToArray();
            Array.Sort(entries, (a, b) => a.due.CompareTo(b.due));
            foreach (InvokeEntry e in entries)
            {
                int guard = 0;
                while (!e.cancelled && e.due <= Time.s_Time + 1e-5 && guard++ < 100)
                {
                    if (e.owner.destroyed)
                    {
                        e.cancelled = true;
                        break;
                    }
                    if (e.rate > 0f)
                    {
                        e.due += e.rate;
                    }
                    else
                    {
                        e.cancelled = true;
                    }
                    CallMethod(e.owner, e.method, null, true);
                }
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            PendingDestroy p = new PendingDestroy();
            p.target = obj;
            p.due = Time.s_Time + Math.Max(0f, delay);
            s_PendingDestroy.Add(p);
        }

        internal static void ProcessDestroys()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                List<Object> due = new List<Object>();
                for (int i = s_PendingDestroy.Count - 1; i >= 0; i--)
                {
                    if (s_PendingDestroy[i].due <= Time.s_Time + 1e-5)
                    {
                        due.Add(s_PendingDestroy[i].target);
                        s_PendingDestroy.RemoveAt(i);
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                due.Reverse();
                foreach (Object obj in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Transform t = obj as Transform;
            if (t != null)
            {
                Debug.LogError("Can't destroy Transform component of '" + t.name + "'. Destroy the GameObject instead.");
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                DestroyComponent(c);
                return;
            }
            ScriptableObject so = obj as ScriptableObject;
            if (so != null)
            {
                if (so.enableSent)
                {
                    so.enableSent = false;
                    SendLifecycle(so, "OnDisable");
                }
                SendLifecycle(so, "OnDestroy");
                s_Version++;
            }
            obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                DeactivateTree(go);
            }
            List<GameObject> tree = new List<GameObject>();
            CollectSubtree(go, tree, false);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.awoken && !mb.destroyed)
                    {
                        SendLifecycle(mb, "OnDestroy");
                    }
                }
            }
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        StopAllCoroutines(mb);
                        CancelInvoke(mb, null);
                    }
                }
            }
            s_Version++;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Disable(mb);
                if (mb.awoken)
                {
                    SendLifecycle(mb, "OnDestroy");
                }
                StopAllCoroutines(mb);
                CancelInvoke(mb, null);
            }
            if (!ReferenceEquals(c.m_GameObject, null))
            {
                c.m_GameObject.components.Remove(c);
            }
            c.destroyed = true;
            s_Version++;
        }

        // ---- housekeeping ----

        internal static void Compact()
        {
            s_GameObjects.RemoveAll(x => x.destroyed);
            int before = s_Behaviours.Count;
            s_Components.RemoveAll(x => x.destroyed);
            s_Behaviours.RemoveAll(x => x.destroyed);
            if (s_Behaviours.Count != before)
            {
                s_BehavioursDirty = true;
            }
            s_ScriptableObjects.RemoveAll(x => x.destroyed);
            s_Coroutines.RemoveAll(x => x.done);
            s_Invokes.RemoveAll(x => x.cancelled);
        }

        internal static void Reset()
        {
            // Unity sends OnDisable and OnDestroy when it tears down scene objects, but this sends
            // none: each object is only flagged destroyed, each coroutine done, and all queues are
            // dropped.
            foreach (GameObject go in s_GameObjects)
            {
                go.destroyed = true;
            }
            foreach (Component c in s_Components)
            {
                c.destroyed = true;
            }
            foreach (ScriptableObject so in s_ScriptableObjects)
            {
                so.destroyed = true;
            }
            foreach (Coroutine co in s_Coroutines)
            {
                co.done = true;
            }
            s_GameObjects.Clear();
            s_Components.Clear();
            s_Behaviours.Clear();
            s_BehaviourSnapshot = new MonoBehaviour[0];
            s_BehavioursDirty = false;
            s_ScriptableObjects.Clear();
            s_PendingStart.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            s_Deferred.Clear();
            s_FindCache.Clear();
            s_DeferDepth = 0;
            s_Version++;
        }
    }
}
