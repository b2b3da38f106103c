// Stand-in for UnityEngine.SceneManagement: a build list the host fills (a name and an optional builder that
// creates the scene's objects), single and additive loads, async loads honouring allowSceneActivation, unloads,
// the active scene and the sceneLoaded / sceneUnloaded / activeSceneChanged events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get { SceneManager.SceneData d = SceneManager.Data(m_Handle); return d == null ? null : d.name; }
        }

        public int buildIndex
        {
            get { SceneManager.SceneData d = SceneManager.Data(m_Handle); return d == null ? -1 : d.buildIndex; }
        }

        public bool isLoaded
        {
            get { SceneManager.SceneData d = SceneManager.Data(m_Handle); return d != null && d.isLoaded; }
        }

        public bool IsValid()
        {
            return SceneManager.Data(m_Handle) != null;
        }

        /// <summary>
        /// Returns an empty array for an invalid or unloaded scene in this stub, while Unity throws
        /// an ArgumentException when the scene is not loaded; roots are matched by handle against
        /// the engine's live objects.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if (go.m_Transform.m_Parent == null && go.sceneHandle == m_Handle)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }

        public bool Equals(Scene other)
        {
            return m_Handle == other.m_Handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene && Equals((Scene)other);
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle == rhs.m_Handle;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle != rhs.m_Handle;
        }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            internal int handle;
            internal string name;
            internal int buildIndex;
            internal bool isLoaded;
        }

        sealed class Request
        {
            internal bool unload;
            internal int buildIndex;
            internal int handle;
            internal LoadSceneMode mode;
            internal AsyncOperation op;
            internal int requestFrame;
        }

        internal const int DontDestroyOnLoadHandle = -1;

        static readonly List<KeyValuePair<string, Action>> s_Build = new List<KeyValuePair<string, Action>>();
        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly List<Request> s_Pending = new List<Request>();
        static int s_NextHandle = 1;
        static int s_ActiveHandle;
        static int s_BuildingHandle;
        static bool s_Loading;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            AddDontDestroyOnLoadScene();
        }

        static void AddDontDestroyOnLoadScene()
        {
            SceneData ddol = new SceneData();
            ddol.handle = DontDestroyOnLoadHandle;
            ddol.name = "DontDestroyOnLoad";
            ddol.buildIndex = -1;
            ddol.isLoaded = true;
            s_Scenes[ddol.handle] = ddol;
        }

        // Host API: appends a scene to the build list and returns its build index. The builder runs when the scene
        // loads; objects it creates belong to the scene and get Awake/OnEnable once it returns.
        public static int AddToBuild(string name, Action builder = null)
        {
            s_Build.Add(new KeyValuePair<string, Action>(name, builder));
            return s_Build.Count - 1;
        }

        // Host API: empties the build list.
        public static void ClearBuild()
        {
            s_Build.Clear();
        }

        internal static SceneData Data(int handle)
        {
            SceneData d;
            return s_Scenes.TryGetValue(handle, out d) ? d : null;
        }

        // Scene that new GameObjects join: the one being built, else the active one (an untitled scene before any load).
        internal static int CreationHandle
        {
            get { return s_BuildingHandle != 0 ? s_BuildingHandle : EnsureActive(); }
        }

        static int EnsureActive()
        {
            if (s_ActiveHandle == 0)
            {
                SceneData d = NewScene("", -1);
                d.isLoaded = true;
                s_ActiveHandle = d.handle;
            }
            return s_ActiveHandle;
        }

        static SceneData NewScene(string name, int buildIndex)
        {
            SceneData d = new SceneData();
            d.handle = s_NextHandle++;
            d.name = name;
            d.buildIndex = buildIndex;
            s_Scenes[d.handle] = d;
            return d;
        }

        public static Scene GetActiveScene()
        {
            return new Scene(EnsureActive());
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData d in s_Scenes.Values)
            {
                if (d.isLoaded && d.name == name && d.handle != DontDestroyOnLoadHandle)
                {
                    return new Scene(d.handle);
                }
            }
            return new Scene(0);
        }

        static int BuildIndexOf(string name)
        {
            for (int i = 0; i < s_Build.Count; i++)
            {
                string entry = s_Build[i].Key;
                if (entry == name || entry.EndsWith("/" + name + ".unity") || entry.EndsWith("/" + name))
                {
                    return i;
                }
            }
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build list.");
            return -1;
        }

        static bool ValidIndex(int index)
        {
            if (index >= 0 && index < s_Build.Count)
            {
                return true;
            }
            Debug.LogError("Cannot load scene: invalid build index " + index);
            return false;
        }

        // Outside a frame (host or test code) the load happens at once; inside a frame it happens at the frame's
        // scene-load step, after coroutines (or in the next frame if that step has passed).
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // An unknown name logs two errors here: the missing-scene message, then an invalid
            // build index of -1 from ValidIndex. Unity logs only the first.
            LoadScene(BuildIndexOf(sceneName), mode);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!ValidIndex(sceneBuildIndex))
            {
                return;
            }
            // Unity's LoadScene never finishes at once; the scene arrives in the next frame. Here,
            // outside a frame and outside another load, the scene is built and sceneLoaded fires
            // before this call returns.
            if (!EngineLoop.InFrame && !s_Loading)
            {
                DoLoad(sceneBuildIndex, mode);
                return;
            }
            Request r = new Request();
            r.buildIndex = sceneBuildIndex;
            r.mode = mode;
            s_Pending.Add(r);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadSceneAsync(BuildIndexOf(sceneName), mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!ValidIndex(sceneBuildIndex))
            {
                return null;
            }
            Request r = new Request();
            r.buildIndex = sceneBuildIndex;
            r.mode = mode;
            r.op = new AsyncOperation();
            r.requestFrame = Time.s_FrameCount;
            s_Pending.Add(r);
            return r.op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            foreach (SceneData d in s_Scenes.Values)
            {
                if (d.isLoaded && d.buildIndex == sceneBuildIndex)
                {
                    return UnloadSceneAsync(new Scene(d.handle));
                }
            }
            return null;
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData d = Data(scene.handle);
            // Unity refuses to unload the last loaded scene and returns null. This stub has no
            // such check and queues it, so afterwards only the DontDestroyOnLoad scene stays
            // loaded, and the next GetActiveScene creates a new untitled scene.
            if (d == null || !d.isLoaded || d.handle == DontDestroyOnLoadHandle)
            {
                Debug.LogError("Unloading an invalid or unloaded scene");
                return null;
            }
            Request r = new Request();
            r.unload = true;
            r.handle = d.handle;
            r.op = new AsyncOperation();
            r.requestFrame = Time.s_FrameCount;
            s_Pending.Add(r);
            return r.op;
        }

        // Frame step: immediate loads first, then queued async operations in order; an async load waits at least one
        // frame, reports progress 0.9 while allowSceneActivation is false and holds the queue behind it.
        internal static void ProcessPending()
        {
            for (int guard = 0; guard < 32 && s_Pending.Count > 0; guard++)
            {
                Request r = s_Pending.Find(x => x.op == null);
                if (r == null)
                {
                    r = s_Pending[0];
                    if (r.requestFrame >= Time.s_FrameCount)
                    {
                        return;
                    }
                    if (!r.unload)
                    {
                        r.op.progress = 0.9f;
                        if (!r.op.allowSceneActivation)
                        {
                            return;
                        }
                    }
                }
                s_Pending.Remove(r);
                if (r.unload)
                {
                    DoUnload(r.handle);
                }
                else
                {
                    DoLoad(r.buildIndex, r.mode);
                }
                if (r.op != null)
                {
                    r.op.Complete();
                }
            }
        }

        static void DoUnload(int handle)
        {
            SceneData d = Data(handle);
            if (d == null || !d.isLoaded)
            {
                return;
            }
            foreach (GameObject root in new Scene(handle).GetRootGameObjects())
            {
                Engine.DestroyNow(root);
            }
            d.isLoaded = false;
            if (s_ActiveHandle == handle)
            {
                s_ActiveHandle = 0;
                foreach (SceneData other in s_Scenes.Values)
                {
                    if (other.isLoaded && other.handle != DontDestroyOnLoadHandle)
                    {
                        s_ActiveHandle = other.handle;
                        break;
                    }
                }
            }
            UnityAction<Scene> handler = sceneUnloaded;
            if (handler != null)
            {
                handler(new Scene(handle));
            }
        }

        static void DoLoad(int buildIndex, LoadSceneMode mode)
        {
            bool wasLoading = s_Loading;
            s_Loading = true;
            try
            {
                Scene previous = GetActiveScene();
                if (mode == LoadSceneMode.Single)
                {
                    List<int> loaded = new List<int>();
                    foreach (SceneData d in s_Scenes.Values)
                    {
                        if (d.isLoaded && d.handle != DontDestroyOnLoadHandle)
                        {
                            loaded.Add(d.handle);
                        }
                    }
                    foreach (int handle in loaded)
                    {
                        DoUnload(handle);
                    }
                }
                SceneData scene = NewScene(s_Build[buildIndex].Key, buildIndex);
                if (mode == LoadSceneMode.Single)
                {
                    s_ActiveHandle = scene.handle;
                    Time.s_LevelLoadTime = Time.s_Time;
                }
                int previousBuilding = s_BuildingHandle;
                s_BuildingHandle = scene.handle;
                Engine.BeginDefer();
                try
                {
                    Action builder = s_Build[buildIndex].Value;
                    if (builder != null)
                    {
                        builder();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    s_BuildingHandle = previousBuilding;
                    scene.isLoaded = true;
                    Engine.EndDefer();
                }
                if (mode == LoadSceneMode.Single)
                {
                    UnityAction<Scene, Scene> changed = activeSceneChanged;
                    if (changed != null)
                    {
                        changed(previous, new Scene(scene.handle));
                    }
                }
                UnityAction<Scene, LoadSceneMode> loadedHandler = sceneLoaded;
                if (loadedHandler != null)
                {
                    loadedHandler(new Scene(scene.handle), mode);
                }
            }
            finally
            {
                s_Loading = wasLoading;
            }
        }

        // Called by EngineLoop.Reset: unloads everything silently, keeps the build list.
        internal static void ResetScenes()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_ActiveHandle = 0;
            s_BuildingHandle = 0;
            s_Loading = false;
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
            AddDontDestroyOnLoadScene();
        }
    }
}
