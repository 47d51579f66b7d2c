// Stand-in for Unity's legacy Animation component (AnimationClip, AnimationState, PlayMode) and
// ParticleSystem. Nothing moves: an Animation keeps its clips and plays a clip for its length in game
// Time (times its state's speed, paused while the component is disabled or its object inactive);
// a ParticleSystem keeps its settings and play state and draws nothing.
// Prefab JSON: "Animation": { "clip": {"name":"OK","length":0.5}, "clips": [{"name":"OK","length":0.5}] };
// "ParticleSystem": { "duration": 1, "startDelay": 0.2, "looping": false, "startColor": [1,1,1,1] }.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public class AnimationState
    {
        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        public AnimationClip clip { get; internal set; }
        public string name { get; private set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public bool enabled { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        private static readonly List<Animation> _running = new List<Animation>();

        /// <summary>The default clip, played by Play().</summary>
        public AnimationClip clip;
        /// <summary>Every clip of the component, each a state of its own name.</summary>
        public List<AnimationClip> clips = new List<AnimationClip>();
        [NonSerialized] private List<AnimationState> _states;
        [NonSerialized] private float _lastTick;

        static Animation() { EngineLoop.Updated += Tick; }

        private List<AnimationState> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new List<AnimationState>();
                    foreach (AnimationClip c in clips)
                        if (c != null && Find(c.name) == null) _states.Add(new AnimationState(c, c.name));
                }
                if (clip != null && Find(clip.name) == null) _states.Insert(0, new AnimationState(clip, clip.name));
                return _states;
            }
        }

        private AnimationState Find(string name) { return _states.Find(s => s.name == name); }

        public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

        public int GetClipCount() { return States.Count; }

        public AnimationClip GetClip(string name) { return this[name]?.clip; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new NullReferenceException("AddClip: clip is null");
            AnimationState s = this[newName];
            if (s != null) s.clip = clip;
            else _states.Add(new AnimationState(clip, newName));
            if (!clips.Contains(clip)) clips.Add(clip);
        }

        public bool isPlaying { get { return States.Exists(s => s.enabled); } }

        public bool Play() { return clip != null && Play(clip.name, PlayMode.StopSameLayer); }

        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        /// <summary>Starts the state (a state already playing goes on from where it is) and stops the others.</summary>
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState s in _states)
                if (s != state) { s.enabled = false; s.time = 0f; }
            state.enabled = true;
            if (!_running.Contains(this))
            {
                _running.Add(this);
                _lastTick = Time.time;
            }
            return true;
        }

        public void Rewind() { foreach (AnimationState s in States) s.time = 0f; }

        public void Stop() { foreach (AnimationState s in States) { s.enabled = false; s.time = 0f; } }

        /// <summary>Each frame: advances the playing states by game time; a state ends once its clip's length has passed.</summary>
        private static void Tick()
        {
            foreach (Animation a in _running.ToArray())
            {
                float dt = Time.time - a._lastTick;
                a._lastTick = Time.time;
                if (a._destroyed) { _running.Remove(a); continue; }
                if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
                bool any = false;
                foreach (AnimationState s in a._states)
                {
                    if (!s.enabled) continue;
                    s.time += dt * s.speed;
                    if (s.time >= s.length - 1e-4f) { s.enabled = false; s.time = 0f; }
                    else any = true;
                }
                if (!any) _running.Remove(a);
            }
        }
    }

    public class ParticleSystem : Component
    {
        private float duration = 5f;
        private float startDelay;
        private bool looping = true;
        private Color startColor = Color.white;
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _playedAt;

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { this.color = color; }
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>The main module; its setters write through to the system.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public MinMaxGradient startColor { get { return new MinMaxGradient(_ps.startColor); } set { _ps.startColor = value.color; } }
            public MinMaxCurve startDelay { get { return new MinMaxCurve(_ps.startDelay); } set { _ps.startDelay = value.constant; } }
            public float duration { get { return _ps.duration; } set { _ps.duration = value; } }
            public bool loop { get { return _ps.looping; } set { _ps.looping = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }

        [Obsolete("Use main.loop")]
        public bool loop { get { return looping; } set { looping = value; } }

        public void Play()
        {
            _playing = true;
            _playedAt = Time.time;
        }

        public void Stop() { _playing = false; }

        /// <summary>Playing until start delay plus duration have passed, or until stopped when looping.</summary>
        public bool isPlaying { get { return _playing && (looping || Time.time - _playedAt < startDelay + duration); } }
    }
}
