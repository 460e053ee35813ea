// Part of the engine stand-in: a plain replacement for Unity's engine (Unity is not on this machine).
// GameObject: a named, layered, tagged holder of components with an active flag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal readonly Transform m_Transform;
        internal bool m_Active = true;
        internal bool m_Prefab;
        internal int m_Layer;
        internal string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            m_Name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            Engine.Register(this);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        public int layer { get { return m_Layer; } set { m_Layer = value; } }
        /// <summary>
        /// Any string is stored as the tag in this stub, whereas Unity rejects a tag that is not
        /// defined in its tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value; } }
        public bool CompareTag(string t) => m_Tag == t;
        public bool activeSelf => m_Active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_Active) return false;
                return true;
            }
        }

        // The first activation of never-awoken behaviours runs their Awake.
        public void SetActive(bool value)
        {
            m_Active = value;
            // Activation here only runs pending Awake calls and sends no OnEnable or OnDisable,
            // unlike Unity.
            if (value) Engine.AwakeHierarchy(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var r = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) r.Add(t);
            return r.ToArray();
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInParent<T>() => m_Transform.GetComponentInParent<T>();
        public T GetComponentInChildren<T>() => m_Transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_Transform.GetComponentsInChildren<T>();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType == typeof(Transform))
                throw new ArgumentException("AddComponent: not a component type: " + componentType);
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }

        // The first active, live, non-prefab object of that name (creation order).
        public static GameObject Find(string name) => Engine.Find(name);
    }
}
