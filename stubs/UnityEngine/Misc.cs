// Part of the engine stand-in: a plain replacement for Unity's engine (Unity is not on this machine).
// Resources (prefabs and placeholder assets), Gizmos, GUI, Application, and namespace placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();
        static readonly Type[] placeholderTypes =
            { typeof(Material), typeof(Sprite), typeof(RuntimeAnimatorController), typeof(AudioClip), typeof(Texture), typeof(RenderTexture) };

        // Named assets of the game's Resources folder that are not prefabs, declared by the host.
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal static void ClearCache() { placeholders.Clear(); assets.Clear(); }

        static GameObject FindPrefab(string path)
        {
            if (path == null) return null;
            string last = path.Substring(path.LastIndexOf('/') + 1);
            foreach (GameObject g in Engine.Prefabs) if (!g.m_Destroyed && g.m_Name == path) return g;
            foreach (GameObject g in Engine.Prefabs) if (!g.m_Destroyed && g.m_Name == last) return g;
            return null;
        }

        // The prefab GameObject of that name, else the declared asset of that name, or null.
        public static Object Load(string path) => FindPrefab(path) ?? (path != null && assets.TryGetValue(path, out Object a) ? a : null);

        // The declared asset of that name if it is a T; else a prefab's GameObject or component of type T; else a
        // blank placeholder asset for asset types; else null.
        public static T Load<T>(string path) where T : Object
        {
            if (path != null && assets.TryGetValue(path, out Object a) && a is T t) return t;
            GameObject prefab = FindPrefab(path);
            if ((object)prefab != null)
                return typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object) ? prefab as T : prefab.GetComponent(typeof(T)) as T;
            if (path == null || Array.IndexOf(placeholderTypes, typeof(T)) < 0) return null;
            string key = typeof(T).FullName + "|" + path;
            if (!placeholders.TryGetValue(key, out Object o))
            {
                o = (Object)Activator.CreateInstance(typeof(T));
                o.m_Name = path;
                placeholders[key] = o;
            }
            return (T)o;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public class GUI
    {
        // Not Unity API: what the last Label call was given.
        public static string lastLabelText { get; internal set; }
        public static Rect lastLabelPosition { get; internal set; }

        public static void Label(Rect position, string text) { lastLabelPosition = position; lastLabelText = text; }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
    }
}

namespace UnityEngine.UI { internal class Placeholder { } }
namespace UnityEngine.SceneManagement { internal class Placeholder { } }
namespace UnityEngine.Networking { internal class Placeholder { } }
