// Part of the engine stand-in: a plain replacement for Unity's engine (Unity is not on this machine).
// Component, Behaviour and MonoBehaviour, with the magic-method lookup used by the frame loop.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        // As in Unity, reading the GameObject of a destroyed component (or switching a destroyed renderer) throws.
        public GameObject gameObject { get { ThrowIfDestroyed(); return m_GameObject; } }
        internal void ThrowIfDestroyed()
        {
            if (!IsAlive) throw new MissingReferenceException("The " + GetType().Name + " has been destroyed but it is still being accessed.");
        }
        /// <summary>
        /// No destroyed check here, unlike gameObject: Unity throws MissingReferenceException when
        /// a destroyed component's transform is read.
        /// </summary>
        public Transform transform => m_GameObject?.m_Transform;
        /// <summary>
        /// Any string is accepted, while Unity throws when setting a tag not defined in the
        /// project.
        /// </summary>
        public string tag { get { return m_GameObject.m_Tag; } set { m_GameObject.m_Tag = value; } }
        public bool CompareTag(string t) => m_GameObject.m_Tag == t;

        internal override string GetName() => (object)m_GameObject != null ? m_GameObject.m_Name : m_Name;
        internal override void SetName(string value) { if ((object)m_GameObject != null) m_GameObject.m_Name = value; else m_Name = value; }
        internal override bool IsAlive => !m_Destroyed && ((object)m_GameObject == null || !m_GameObject.m_Destroyed);

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        // Self first, then the ancestors; inactive objects are skipped.
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; (object)t != null; t = t.m_Parent)
            {
                GameObject g = t.m_GameObject;
                if (!g.activeInHierarchy) continue;
                T c = g.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // Self first, then the children depth-first; inactive objects are skipped.
        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var list = new List<T>();
            Collect(transform, list);
            return list.ToArray();
        }

        static void Collect<T>(Transform t, List<T> list)
        {
            GameObject g = t.m_GameObject;
            if (!g.activeInHierarchy || g.m_Destroyed) return;
            foreach (Component c in g.m_Components)
                if (!c.m_Destroyed && c is T x) list.Add(x);
            foreach (Transform ch in t.m_Children) Collect(ch, list);
        }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        internal bool m_Awoken, m_Started;
        Action[] m_Magic;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isActiveAndEnabled => m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy;

        internal void CallMagic(int which)
        {
            if (m_Magic == null) m_Magic = Magic.Bind(this);
            m_Magic[which]?.Invoke();
        }
    }

    public class MonoBehaviour : Behaviour { }

    // Finds Awake/Start/Update/LateUpdate/OnGUI by name: the most-derived parameterless declaration only.
    internal static class Magic
    {
        public const int Awake = 0, Start = 1, Update = 2, LateUpdate = 3, OnGUI = 4;
        /// <summary>
        /// Only these five are called; Unity also sends messages such as OnEnable, FixedUpdate and
        /// OnDestroy, which never run here.
        /// </summary>
        static readonly string[] Names = { "Awake", "Start", "Update", "LateUpdate", "OnGUI" };
        static readonly Dictionary<Type, MethodInfo[]> cache = new Dictionary<Type, MethodInfo[]>();
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static MethodInfo[] Lookup(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out MethodInfo[] r)) return r;
                r = new MethodInfo[Names.Length];
                for (int i = 0; i < Names.Length; i++)
                    for (Type t = type; (object)t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
                    {
                        MethodInfo m = t.GetMethod(Names[i], Declared, null, Type.EmptyTypes, null);
                        if (m != null && !m.IsGenericMethodDefinition) { r[i] = m; break; }
                    }
                return cache[type] = r;
            }
        }

        public static Action[] Bind(Behaviour b)
        {
            MethodInfo[] ms = Lookup(b.GetType());
            var r = new Action[ms.Length];
            for (int i = 0; i < ms.Length; i++)
                if (ms[i] != null)
                {
                    MethodInfo m = ms[i];
                    if (m.ReturnType == typeof(void)) r[i] = (Action)Delegate.CreateDelegate(typeof(Action), b, m);
                    else r[i] = () => m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
                }
            return r;
        }
    }
}
