// Part of the engine stand-in: a plain replacement for Unity's engine (Unity is not on this machine).
// Audio stores what it is given and plays nothing.
namespace UnityEngine
{
    public class AudioClip : Object { public AudioClip() { } }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip, m_LastOneShot;
        float m_Volume = 1f, m_Pitch = 1f;
        bool m_Loop, m_PlayOnAwake = true, m_Playing;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = value; } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying => m_Playing;
        // Not Unity API: the clip last given to PlayOneShot.
        public AudioClip lastOneShot => m_LastOneShot;

        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { m_LastOneShot = clip; }
    }
}
