// Part of the engine stand-in: a plain replacement for Unity's engine (Unity is not on this machine).
// Animator: a current state whose normalized time advances each frame; clip lengths and exit-time
// transitions come from the private `clips` field ("Name=seconds[>Next]; ..."), set by the stage file.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController() { }
    }

    public struct AnimatorStateInfo
    {
        readonly string m_State;
        readonly float m_Time;

        internal AnimatorStateInfo(string state, float time) { m_State = state; m_Time = time; }

        public float normalizedTime => m_Time;
        public int shortNameHash => m_State == null ? 0 : Animator.StringToHash(m_State);
        public bool IsName(string name) => m_State != null && (name == m_State || name == "Base Layer." + m_State);
    }

    public class Animator : Behaviour
    {
        struct Clip { public float length; public string next; }

        private string clips = "";
        string m_ParsedClips;
        Dictionary<string, Clip> m_Table;
        RuntimeAnimatorController m_Controller;
        float m_Speed = 1f;
        string m_State;
        float m_Time;
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        // A different state starts at time 0; the same state keeps its time.
        public void Play(string stateName)
        {
            if (stateName == m_State) return;
            m_State = stateName;
            m_Time = 0f;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime)) { Play(stateName); return; }
            // The layer is ignored and a name the controller lacks is still taken, while Unity
            // warns and keeps the current state.
            m_State = stateName;
            m_Time = normalizedTime;
        }

        /// <summary>
        /// The layer index is ignored, since the stub holds a single state.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(m_State, m_Time);

        public bool HasState(int layerIndex, int stateID)
        {
            Dictionary<string, Clip> table = Table();
            // With no clips listed, any hash counts as a state here, while Unity gives false for a
            // state the controller lacks.
            if (table.Count == 0) return true;
            foreach (KeyValuePair<string, Clip> e in table)
                if (StringToHash(e.Key) == stateID || (e.Value.next != null && StringToHash(e.Value.next) == stateID)) return true;
            return false;
        }

        // FNV-1a (32 bit) over the UTF-16 code units: stable across runs.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261u;
                foreach (char ch in name ?? "") { h ^= ch; h *= 16777619u; }
                return (int)h;
            }
        }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }

        public float GetFloat(string name)
        {
            if (m_Floats.TryGetValue(name, out float v)) return v;
            // Unity gives 0 and warns for a parameter the controller does not define; here
            // AnimationSpeed gives 1.
            return name == "AnimationSpeed" ? 1f : 0f;
        }

        internal void Advance(float dt)
        {
            if (m_State == null) return;
            float length = 1f;
            string next = null;
            if (Table().TryGetValue(m_State, out Clip c)) { length = c.length; next = c.next; }
            if (length <= 0f) length = 1e-6f;
            m_Time += dt * m_Speed * GetFloat("AnimationSpeed") / length;
            if (next != null && m_Time >= 1f) { m_State = next; m_Time = 0f; }
        }

        Dictionary<string, Clip> Table()
        {
            if (m_Table != null && m_ParsedClips == clips) return m_Table;
            var t = new Dictionary<string, Clip>();
            foreach (string raw in (clips ?? "").Split(';'))
            {
                string entry = raw.Trim();
                if (entry.Length == 0) continue;
                int eq = entry.IndexOf('=');
                if (eq <= 0) throw new FormatException("Animator clips: expected Name=seconds[>Next], got '" + entry + "'");
                string name = entry.Substring(0, eq).Trim(), rest = entry.Substring(eq + 1);
                string next = null;
                int gt = rest.IndexOf('>');
                if (gt >= 0) { next = rest.Substring(gt + 1).Trim(); rest = rest.Substring(0, gt); if (next.Length == 0) next = null; }
                t[name] = new Clip { length = float.Parse(rest.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture), next = next };
            }
            m_ParsedClips = clips;
            return m_Table = t;
        }
    }
}
