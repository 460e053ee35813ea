// Part of the engine stand-in: a plain replacement for Unity's engine (Unity is not on this machine).
// UnityEngine.Object: names, destroyed-equals-null, Instantiate (hierarchy cloning) and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Object, this stub has no GetInstanceID, hideFlags, DestroyImmediate,
    /// DontDestroyOnLoad or FindObjectOfType. Its hash code comes from the reference, not from an
    /// instance ID.
    /// </summary>
    public class Object
    {
        internal string m_Name;
        internal bool m_Destroyed;

        public string name { get { return GetName(); } set { SetName(value); } }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) { m_Name = value; }

        // False once destroyed (components: also once their GameObject is destroyed).
        internal virtual bool IsAlive => !m_Destroyed;

        public static implicit operator bool(Object o) => (object)o != null && o.IsAlive;

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null, bn = (object)b == null;
            if (an && bn) return true;
            if (an) return !b.IsAlive;
            if (bn) return !a.IsAlive;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && !IsAlive;
        }
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
        public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";

        internal Object ShallowCopy() => (Object)MemberwiseClone();

        // Clones the whole GameObject hierarchy of a GameObject or of a component's GameObject and returns the
        // clone (or the matching component of the clone). Other objects (assets) get a shallow copy.
        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original);

        // Queued: the object is destroyed at the end of the current (or next) Engine.Step.
        public static void Destroy(Object obj)
        {
            if ((object)obj != null) Engine.QueueDestroy(obj);
        }
    }

    // Unity-style cloning: engine components copy their stored state, MonoBehaviours their serialized fields.
    internal static class Cloner
    {
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;
        static readonly object Skip = new object();
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> engineFields = new Dictionary<Type, FieldInfo[]>();

        public static Object Instantiate(Object original)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject;
            if ((object)srcRoot == null && original is Component comp) srcRoot = comp.m_GameObject;
            if ((object)srcRoot == null)
            {
                // A non-GameObject, non-component original gets only a MemberwiseClone. Its
                // reference-type fields are therefore shared with the source. Unity instead makes
                // an independent copy of the asset's data.
                Object copy = original.ShallowCopy();
                copy.m_Destroyed = false;
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneObject(srcRoot, null, map, pairs);
            root.m_Name = srcRoot.m_Name + "(Clone)";
            foreach (var p in pairs) CopyComponent(p.Key, p.Value, map);
            Engine.AfterClone(root);
            if (original is GameObject) return root;
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, Transform parent, Dictionary<object, object> map,
            List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.m_Name);
            g.m_Layer = src.m_Layer;
            g.m_Tag = src.m_Tag;
            g.m_Active = src.m_Active;
            map[src] = g;
            Transform st = src.m_Transform, dt = g.m_Transform;
            map[st] = dt;
            dt.m_LocalPosition = st.m_LocalPosition;
            dt.m_LocalAngle = st.m_LocalAngle;
            dt.m_LocalScale = st.m_LocalScale;
            if ((object)parent != null) { dt.m_Parent = parent; parent.m_Children.Add(dt); }
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(nc);
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform ch in st.m_Children.ToArray())
                if (!ch.m_GameObject.m_Destroyed) CloneObject(ch.m_GameObject, dt, map, pairs);
            return g;
        }

        static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            if (src is MonoBehaviour)
            {
                foreach (FieldInfo f in SerializedFields(src.GetType(), typeof(MonoBehaviour)))
                {
                    object v = Deep(f.GetValue(src), map, 0);
                    if (v != Skip) f.SetValue(dst, v);
                }
                return;
            }
            foreach (FieldInfo f in EngineFields(src.GetType()))
                f.SetValue(dst, EngineValue(f.GetValue(src), map));
        }

        static object EngineValue(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object m) ? m : o;
                case Dictionary<string, float> d: return new Dictionary<string, float>(d);
                case List<Vector3> l: return new List<Vector3>(l);
                case Array a: return a.Clone();
                default: return v;
            }
        }

        // Stored state of an engine component: its own fields below Behaviour/Component.
        static FieldInfo[] EngineFields(Type type)
        {
            lock (engineFields)
            {
                if (engineFields.TryGetValue(type, out FieldInfo[] r)) return r;
                var list = new List<FieldInfo>();
                for (Type t = type; (object)t != null && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    list.AddRange(t.GetFields(Declared));
                return engineFields[type] = list.ToArray();
            }
        }

        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
            && !typeof(Delegate).IsAssignableFrom(f.FieldType);

        // Fields Unity serializes, walking base types up to (not including) stop.
        static FieldInfo[] SerializedFields(Type type, Type stop)
        {
            lock (serializedFields)
            {
                if (serializedFields.TryGetValue(type, out FieldInfo[] r)) return r;
                var list = new List<FieldInfo>();
                for (Type t = type; (object)t != null && t != stop && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(Declared))
                        if (IsSerialized(f)) list.Add(f);
                return serializedFields[type] = list.ToArray();
            }
        }

        static bool IsSystemType(Type t) => t.Assembly == typeof(object).Assembly
            || (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System.", StringComparison.Ordinal)));

        static object Deep(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (depth > 10) return Skip;
            if (t.IsArray)
            {
                if (t.GetArrayRank() != 1) return Skip;
                var a = (Array)v;
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object e = Deep(a.GetValue(i), map, depth + 1);
                    if (e != Skip) r.SetValue(e, i);
                }
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.GetGenericArguments()[0];
                var r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v)
                {
                    object c = Deep(e, map, depth + 1);
                    r.Add(c == Skip ? (et.IsValueType ? Activator.CreateInstance(et) : null) : c);
                }
                return r;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == EngineAssembly || IsSystemType(t)) return v;
                object box = Activator.CreateInstance(t);
                foreach (FieldInfo f in SerializedFields(t, null))
                {
                    object c = Deep(f.GetValue(v), map, depth + 1);
                    if (c != Skip) f.SetValue(box, c);
                }
                return box;
            }
            if (IsSystemType(t) || !t.IsDefined(typeof(SerializableAttribute), false)) return Skip;
            object inst;
            try { inst = Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { inst = RuntimeHelpers.GetUninitializedObject(t); }
            foreach (FieldInfo f in SerializedFields(t, null))
            {
                object c = Deep(f.GetValue(v), map, depth + 1);
                if (c != Skip) f.SetValue(inst, c);
            }
            return inst;
        }
    }
}
