// Stand-in for the Unity engine API (not the engine itself): AudioSource and AudioClip (no sound, only timing).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>
        /// Unity's AudioClip has no public constructor, since clips come from assets or
        /// AudioClip.Create; this stub builds one from a name and a length.
        /// </summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake;
        public float pitch = 1f;
        public float time;
        float vol = 1f, delay;
        bool playing, wasActive;

        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public bool isPlaying { get { return playing && enabled && gameObject.activeInHierarchy; } }

        public void Play() { PlayDelayed(0f); }

        public void PlayDelayed(float delay)
        {
            if (clip == null || !enabled || !gameObject.activeInHierarchy) return;
            if (playing) time = 0f;
            playing = true;
            this.delay = delay;
        }

        // A play-on-awake source starts when its object becomes active.
        internal void Activate(bool active)
        {
            if (active && !wasActive && playOnAwake) Play();
            wasActive = active;
        }

        public void Stop()
        {
            playing = false;
            time = 0f;
            delay = 0f;
        }

        internal override void EngineUpdate()
        {
            if (!playing) return;
            if (!enabled || clip == null) { Stop(); return; }
            float dt = Time.unscaledDeltaTime;
            if (delay > 0f)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                delay = 0f;
            }
            time += dt * pitch;
            if (time < clip.length) return;
            if (loop && clip.length > 0f) time %= clip.length;
            else Stop();
        }
    }
}
