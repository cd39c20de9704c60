// Stand-in for the Unity engine API (not the engine itself): Animation and AnimationState (clip timing only, no poses).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        public float time;
        public float length { get; private set; }
        internal bool loop;

        internal AnimationState(string name, float length, bool loop)
        {
            this.name = name;
            this.length = length;
            this.loop = loop;
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states = new List<AnimationState>();
        List<AnimationState> queue = new List<AnimationState>();
        AnimationState playing;

        public void AddClip(string name, float length, bool loop) { states.Add(new AnimationState(name, length, loop)); }

        public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

        public bool isPlaying { get { return playing != null; } }

        public IEnumerator GetEnumerator() { return states.GetEnumerator(); }

        public bool IsPlaying(string name) { return playing != null && playing.name == name; }

        public bool Play(string name)
        {
            AnimationState state = this[name];
            if (state == null) return false;
            queue.Clear();
            Switch(state);
            return true;
        }

        /// <summary>
        /// fadeLength is ignored here and the clip switches at once; Unity blends over fadeLength
        /// seconds.
        /// </summary>
        public void CrossFade(string name, float fadeLength) { Play(name); }

        public AnimationState PlayQueued(string name)
        {
            AnimationState state = this[name];
            if (state == null) return null;
            state = state.Copy();
            state.time = 0f;
            if (playing == null) playing = state;
            else queue.Add(state);
            return state;
        }

        /// <summary>
        /// This also ignores fadeLength and just queues, as PlayQueued does.
        /// </summary>
        public AnimationState CrossFadeQueued(string name, float fadeLength) { return PlayQueued(name); }

        public void Stop()
        {
            queue.Clear();
            Switch(null);
        }

        void Switch(AnimationState state)
        {
            if (playing == state) return;
            if (playing != null) playing.time = 0f;
            playing = state;
        }

        internal override void EngineUpdate()
        {
            if (!enabled || playing == null) return;
            playing.time += Time.deltaTime * playing.speed;
            if (playing.loop || (playing.time < playing.length && playing.time >= 0f)) return;
            playing.time = 0f;
            playing = null;
            if (queue.Count == 0) return;
            playing = queue[0];
            queue.RemoveAt(0);
        }
    }
}
