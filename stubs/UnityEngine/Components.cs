// Stand-in for Unity's rendering, audio and animation components: plain components that hold their values.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Mute;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = m_Clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last asked for with Play, for the host to show.</summary>
        public string playingState { get; private set; }

        public void Play(string stateName) { playingState = stateName; }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scene loading is the host's part (example/); the game only imports this namespace.</summary>
    public static class SceneManager { }
}
