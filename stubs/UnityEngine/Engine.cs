// Part of the engine stand-in: a plain replacement for Unity's engine (Unity is not on this machine).
// The host-facing engine: object registry, loading, prefabs, the frame loop, keys; plus Input, KeyCode and Time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only these few keys exist in this stub, and their numbers differ from Unity's KeyCode values
    /// (Space is 32 there).
    /// </summary>
    public enum KeyCode { None, LeftArrow, RightArrow, UpArrow, DownArrow, Z, X, C, A, S, Space, Return, Escape }

    public static class Time
    {
        /// <summary>
        /// This is a fixed 1/60 of a second on every frame, whereas Unity's deltaTime is the
        /// measured length of the last frame.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        /// <summary>
        /// Keys come only from the set the host passes to HoldKeys, copied at each Step, while
        /// Unity reads the real keyboard.
        /// </summary>
        internal static HashSet<KeyCode> current = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode k) => current.Contains(k);
        public static bool GetKeyDown(KeyCode k) => current.Contains(k) && !previous.Contains(k);
    }

    public static class Engine
    {
        static readonly List<GameObject> all = new List<GameObject>();      // creation order, live and prefab
        static readonly List<GameObject> prefabs = new List<GameObject>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Behaviour> pendingAwake = new List<Behaviour>();
        static HashSet<KeyCode> held = new HashSet<KeyCode>();
        static bool loading;

        // ---- host API ----

        public static void Reset()
        {
            foreach (GameObject g in all)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
            }
            all.Clear();
            prefabs.Clear();
            destroyQueue.Clear();
            pendingAwake.Clear();
            held = new HashSet<KeyCode>();
            Input.current = new HashSet<KeyCode>();
            Input.previous = new HashSet<KeyCode>();
            loading = false;
            Time.frameCount = 0;
            Random.InitState(0);
            Resources.ClearCache();
            Gizmos.color = Color.white;
            GUI.lastLabelText = null;
            GUI.lastLabelPosition = default(Rect);
            Application.targetFrameRate = -1;
        }

        public static void BeginLoad() { loading = true; }

        public static void EndLoad()
        {
            loading = false;
            Behaviour[] list = pendingAwake.ToArray();
            pendingAwake.Clear();
            foreach (Behaviour b in list)
                if (!b.m_Awoken && IsLive(b) && b.m_GameObject.activeInHierarchy) Awake(b);
        }

        public static void MarkPrefab(GameObject go)
        {
            if ((object)go == null) return;
            SetPrefab(go.m_Transform);
            if (!prefabs.Contains(go)) prefabs.Add(go);
        }

        // A named asset of the Resources folder that is not a prefab, for Resources.Load.
        public static void AddAsset(Object asset) { Resources.assets[asset.m_Name] = asset; }

        static void SetPrefab(Transform t)
        {
            t.m_GameObject.m_Prefab = true;
            foreach (Transform c in t.m_Children) SetPrefab(c);
        }

        public static void HoldKeys(IEnumerable<KeyCode> keys)
        {
            held = keys == null ? new HashSet<KeyCode>() : new HashSet<KeyCode>(keys);
        }

        public static void Step()
        {
            Time.frameCount++;
            Input.previous = Input.current;
            Input.current = new HashSet<KeyCode>(held);

            foreach (Behaviour b in Behaviours())
            {
                // A disabled behaviour that has not yet awoken is skipped here without Awake,
                // whereas Unity runs Awake for a disabled script on an active object.
                if (b.m_Started || !b.m_Enabled || !IsLive(b) || !b.m_GameObject.activeInHierarchy) continue;
                if (!b.m_Awoken)
                {
                    if (loading) continue;
                    Awake(b);
                    if (!b.m_Enabled || !IsLive(b) || !b.m_GameObject.activeInHierarchy) continue;
                }
                b.m_Started = true;
                b.CallMagic(Magic.Start);
            }
            // Step sends no FixedUpdate, which Unity calls on its fixed timestep.
            RunPhase(Magic.Update);
            foreach (GameObject g in all.ToArray())
            {
                if (g.m_Destroyed || g.m_Prefab || !g.activeInHierarchy) continue;
                foreach (Component c in g.m_Components.ToArray())
                    if (c is Animator a && a.m_Enabled && !a.m_Destroyed) a.Advance(Time.deltaTime);
            }
            RunPhase(Magic.LateUpdate);
            RunPhase(Magic.OnGUI);
            ProcessDestroyQueue();
        }

        public static void StartNow(GameObject go)
        {
            if ((object)go == null) return;
            var list = new List<Behaviour>();
            CollectBehaviours(go.m_Transform, list, false);
            foreach (Behaviour b in list)
                if (!b.m_Awoken && IsLive(b)) Awake(b);
            foreach (Behaviour b in list)
                if (!b.m_Started && IsLive(b)) { b.m_Started = true; b.CallMagic(Magic.Start); }
        }

        public static IReadOnlyList<GameObject> Objects
        {
            get
            {
                var r = new List<GameObject>();
                foreach (GameObject g in all) if (!g.m_Destroyed && !g.m_Prefab) r.Add(g);
                return r;
            }
        }

        // ---- used by the rest of the stand-in ----

        internal static IEnumerable<GameObject> Prefabs => prefabs;

        internal static void Register(GameObject g) { all.Add(g); }

        internal static bool IsLive(Component c) => c.IsAlive && (object)c.m_GameObject != null && !c.m_GameObject.m_Prefab;

        internal static GameObject Find(string name)
        {
            foreach (GameObject g in all)
                if (!g.m_Destroyed && !g.m_Prefab && g.m_Name == name && g.activeInHierarchy) return g;
            return null;
        }

        // Live objects' components of type T in creation order (for physics queries).
        internal static List<T> LiveComponents<T>() where T : Component
        {
            var r = new List<T>();
            foreach (GameObject g in all)
            {
                if (g.m_Destroyed || g.m_Prefab || !g.activeInHierarchy) continue;
                foreach (Component c in g.m_Components)
                    if (!c.m_Destroyed && c is T t) r.Add(t);
            }
            return r;
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            if (loading) { pendingAwake.Add(b); return; }
            if (!c.m_GameObject.m_Prefab && c.m_GameObject.activeInHierarchy) Awake(b);
        }

        internal static void AfterClone(GameObject root)
        {
            if (loading)
            {
                var list = new List<Behaviour>();
                CollectBehaviours(root.m_Transform, list, false);
                pendingAwake.AddRange(list);
                return;
            }
            AwakeHierarchy(root);
        }

        // Awake for never-awoken behaviours of active objects in go's hierarchy.
        internal static void AwakeHierarchy(GameObject go)
        {
            if (loading || go.m_Prefab || go.m_Destroyed || !go.activeInHierarchy) return;
            var list = new List<Behaviour>();
            CollectBehaviours(go.m_Transform, list, true);
            foreach (Behaviour b in list)
                if (!b.m_Awoken && IsLive(b) && b.m_GameObject.activeInHierarchy) Awake(b);
        }

        static void CollectBehaviours(Transform t, List<Behaviour> list, bool activeOnly)
        {
            if (activeOnly && !t.m_GameObject.m_Active) return;
            foreach (Component c in t.m_GameObject.m_Components)
                if (c is MonoBehaviour b) list.Add(b);
            foreach (Transform ch in t.m_Children) CollectBehaviours(ch, list, activeOnly);
        }

        static void Awake(Behaviour b)
        {
            b.m_Awoken = true;
            b.CallMagic(Magic.Awake);
        }

        static List<Behaviour> Behaviours()
        {
            var r = new List<Behaviour>();
            foreach (GameObject g in all)
            {
                if (g.m_Destroyed || g.m_Prefab) continue;
                foreach (Component c in g.m_Components)
                    if (c is MonoBehaviour b) r.Add(b);
            }
            return r;
        }

        static void RunPhase(int which)
        {
            foreach (Behaviour b in Behaviours())
                if (b.m_Started && b.m_Enabled && IsLive(b) && b.m_GameObject.activeInHierarchy) b.CallMagic(which);
        }

        internal static void QueueDestroy(Object o) { destroyQueue.Add(o); }

        static void ProcessDestroyQueue()
        {
            if (destroyQueue.Count == 0) return;
            Object[] q = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (Object o in q)
            {
                switch (o)
                {
                    case GameObject g: DestroyObject(g); break;
                    case Transform t: if ((object)t.m_GameObject != null) DestroyObject(t.m_GameObject); break;
                    case Component c:
                        c.m_Destroyed = true;
                        c.m_GameObject?.m_Components.Remove(c);
                        break;
                    default: o.m_Destroyed = true; break;
                }
            }
            all.RemoveAll(g => g.m_Destroyed);
            prefabs.RemoveAll(g => g.m_Destroyed);
        }

        static void DestroyObject(GameObject g)
        {
            if (g.m_Destroyed) return;
            g.m_Transform.m_Parent?.m_Children.Remove(g.m_Transform);
            MarkDestroyed(g.m_Transform);
        }

        static void MarkDestroyed(Transform t)
        {
            t.m_GameObject.m_Destroyed = true;
            foreach (Transform c in t.m_Children) MarkDestroyed(c);
        }
    }
}
