// Stand-in for Unity's Animation, Animator and their clips/states/events (own code, written from the game's callers).
// There is no animation data: every clip is a placeholder of a nominal length (1 s); time runs, isPlaying turns false
// at the end, normalizedTime reaches 1, clip events fire their functionName by SendMessage on the object when reached.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }

    public sealed class AnimationEvent
    {
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public SendMessageOptions messageOptions { get; set; }
        public AnimationState animationState { get; internal set; }
    }

    public sealed class AnimationClip : Object
    {
        internal const float Nominal = 1f;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        private float len = Nominal;
        public AnimationClip() { }
        public float length { get { return len; } internal set { len = value; } }
        public float frameRate { get; set; } = 30f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; } = true;
        public void AddEvent(AnimationEvent evt) { if (evt != null) events.Add(evt); }

        // Fires the events whose time lies in (from, to] (from < 0 includes time 0).
        internal void Fire(GameObject g, float from, float to, AnimationState st)
        {
            foreach (var e in events.ToArray())
                if ((e.time > from || (from < 0f && e.time <= 0f)) && e.time <= to)
                {
                    e.animationState = st;
                    Anim.SendEvent(g, e);
                }
        }
    }

    [Serializable]
    public sealed class AnimationCurve
    {
        /// <summary>
        /// Unity's keys getter and setter copy the array, but here the array itself is shared, so
        /// writing into an element obtained from keys changes the curve.
        /// </summary>
        public Keyframe[] keys { get; set; }
        public AnimationCurve() { keys = new Keyframe[0]; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public int length { get { return keys.Length; } }
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        /// <summary>
        /// Unity's AddKey returns the new key's index and refuses a key at a time already present.
        /// This one returns nothing and keeps duplicate times.
        /// </summary>
        public void AddKey(float time, float value) { var l = keys.ToList(); l.Add(new Keyframe(time, value)); keys = l.OrderBy(k => k.time).ToArray(); }
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            // preWrapMode and postWrapMode are ignored here, so outside the keys the value is held
            // at the first or last key, where Unity can loop or ping-pong.
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    var a = keys[i - 1]; var b = keys[i];
                    float span = b.time - a.time;
                    if (span <= 0f) return b.value;
                    float u = (time - a.time) / span, u2 = u * u, u3 = u2 * u;
                    float m0 = a.outTangent * span, m1 = b.inTangent * span;
                    return (2f * u3 - 3f * u2 + 1f) * a.value + (u3 - 2f * u2 + u) * m0 + (u3 - u2) * m1 + (-2f * u3 + 3f * u2) * b.value;
                }
            return keys[keys.Length - 1].value;
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public sealed class AnimationState
    {
        internal Animation owner;
        internal bool playing;
        private float t;
        internal AnimationState(Animation owner, AnimationClip clip, string name) { this.owner = owner; this.clip = clip; this.name = name; }
        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get { return t; } set { t = value; } }
        public float length { get { return clip.length; } }
        public float normalizedTime { get { return clip.length <= 0f ? 1f : t / clip.length; } set { t = value * clip.length; } }
        public float normalizedSpeed { get { return speed / clip.length; } set { speed = value * clip.length; } }
        public WrapMode wrapMode { get; set; }
        public bool enabled { get { return playing; } set { playing = value; } }
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        internal bool Loops { get { var w = wrapMode == WrapMode.Default ? owner.wrapMode : wrapMode; return w == WrapMode.Loop || w == WrapMode.PingPong; } }

        internal void Advance(float dt)
        {
            if (!playing) return;
            float before = t;
            t += dt * speed;
            float len = clip.length;
            if (speed >= 0f ? t >= len : t <= 0f)
            {
                clip.Fire(owner.gameObject, before, len, this);
                if (Loops && len > 0f) { t = t % len; clip.Fire(owner.gameObject, -1f, t, this); }
                else { playing = false; owner.Ended(this); }
            }
            else clip.Fire(owner.gameObject, before, t, this);
        }
    }

    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }

    public sealed class Animation : Behaviour, IEnumerable
    {
        internal readonly List<AnimationState> states = new List<AnimationState>();
        private readonly Queue<string> queued = new Queue<string>();
        [SerializeField] private AnimationClip defaultClip;   // serialized, as Unity keeps an Animation's clip in a copy

        public Animation() { Anim.Track(this); }
        public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; if (value != null) State(value.name, value); } }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public bool animatePhysics { get; set; }
        public bool isPlaying { get { return states.Any(s => s.playing); } }
        /// <summary>
        /// Unity's indexer gives null for a name with no clip, but here any name creates a new
        /// placeholder state, so the result is never null.
        /// </summary>
        public AnimationState this[string name] { get { return State(name, null); } }
        public int GetClipCount() { return states.Count; }

        AnimationState State(string name, AnimationClip c)
        {
            name = name ?? "";
            var s = states.FirstOrDefault(x => x.name == name);
            if (s == null)
            {
                c = c ?? new AnimationClip { name = name };
                s = new AnimationState(this, c, name);
                states.Add(s);
            }
            return s;
        }
        AnimationState DefaultState()
        {
            if (defaultClip != null) return State(defaultClip.name, defaultClip);
            if (states.Count > 0) return states[0];
            defaultClip = new AnimationClip { name = "Default" };
            return State("Default", defaultClip);
        }

        public bool Play() { return Start(DefaultState()); }
        /// <summary>
        /// mode is ignored, so PlayMode.StopAll still stops only states on the same layer, unlike
        /// Unity, which stops every state.
        /// </summary>
        public bool Play(PlayMode mode) { return Play(); }
        /// <summary>
        /// Unity returns false when no clip has this name, but here a missing name gets a
        /// placeholder clip and Play always returns true.
        /// </summary>
        public bool Play(string animation) { return Start(State(animation, null)); }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }
        /// <summary>
        /// Nothing fades here: fadeLength is ignored, the state starts at once, and other states on
        /// its layer stop immediately rather than fading out as in Unity.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }
        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            var s = State(animation, null);
            if (queue == QueueMode.PlayNow || !isPlaying) Start(s); else queued.Enqueue(animation);
            return s;
        }
        public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
        public bool IsPlaying(string name) { var s = states.FirstOrDefault(x => x.name == name); return s != null && s.playing; }
        public void Stop() { foreach (var s in states) { s.playing = false; s.time = 0f; } queued.Clear(); }
        public void Stop(string name) { var s = states.FirstOrDefault(x => x.name == name); if (s != null) { s.playing = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in states) s.time = 0f; }
        public void Rewind(string name) { var s = states.FirstOrDefault(x => x.name == name); if (s != null) s.time = 0f; }
        /// <summary>
        /// This body is empty: Unity's Sample applies the current animation state to the object,
        /// but this stub changes nothing.
        /// </summary>
        public void Sample() { }
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            states.RemoveAll(x => x.name == newName);
            states.Add(new AnimationState(this, clip, newName));
        }
        public void RemoveClip(string clipName) { states.RemoveAll(x => x.name == clipName); }
        public void RemoveClip(AnimationClip clip) { states.RemoveAll(x => x.clip == clip); }
        public AnimationClip GetClip(string name) { var s = states.FirstOrDefault(x => x.name == name); return s == null ? null : s.clip; }
        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

        bool Start(AnimationState s)
        {
            foreach (var o in states) if (o != s && o.layer == s.layer) o.playing = false;
            s.time = s.speed < 0f ? s.length : 0f;
            s.playing = true;
            return true;
        }
        internal void Ended(AnimationState s)
        {
            if (queued.Count > 0 && !isPlaying) Start(State(queued.Dequeue(), null));
        }
        internal void Tick(float dt)
        {
            if (!isActiveAndEnabled) return;
            foreach (var s in states.ToArray()) s.Advance(dt);
        }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float norm, len;
        internal bool looping;
        public int nameHash { get { return hash; } }
        public int fullPathHash { get { return hash; } }
        public int shortNameHash { get { return hash; } }
        public float normalizedTime { get { return norm; } }
        public float length { get { return len; } }
        public bool loop { get { return looping; } }
        public int tagHash { get { return 0; } }
        public bool IsName(string name) { return Animator.StringToHash(name) == hash || Animator.StringToHash("Base Layer." + name) == hash; }
        /// <summary>
        /// IsTag is always false and tagHash always 0, because states carry no tags here, unlike
        /// Unity.
        /// </summary>
        public bool IsTag(string tag) { return false; }
    }

    public struct AnimationInfo
    {
        internal AnimationClip c;
        public AnimationClip clip { get { return c; } }
        public float weight { get { return 1f; } }
    }

    public sealed class Animator : Behaviour
    {
        static readonly int EndHash = StringToHash("Base Layer.end");
        private int state = StringToHash("Base Layer.Default");
        private float t;
        private bool ended;
        private readonly Dictionary<int, AnimationClip> clips = new Dictionary<int, AnimationClip>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public Animator() { Anim.Track(this); }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool isInitialized { get { return true; } }
        public int layerCount { get { return 1; } }

        AnimationClip Clip()
        {
            if (!clips.TryGetValue(state, out var c)) { c = new AnimationClip { name = "State" + state }; clips[state] = c; }
            return c;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var len = Clip().length;
            // After the clip ends, the reported hash switches to the hash of "Base Layer.end",
            // whereas Unity keeps reporting the state that is playing.
            return new AnimatorStateInfo { hash = ended ? EndHash : state, norm = len <= 0f ? 1f : t / len, len = len };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }
        public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex) { return new[] { new AnimationInfo { c = Clip() } }; }
        public AnimationInfo[] GetNextAnimationClipState(int layerIndex) { return new AnimationInfo[0]; }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(stateName.Contains(".") ? StringToHash(stateName) : StringToHash("Base Layer." + stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            state = stateNameHash;
            float n = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            t = n * Clip().length;
            ended = false;
            if (t >= Clip().length) Finish(-1f);
        }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer, float normalizedTime) { Play(stateNameHash, layer, normalizedTime); }
        /// <summary>
        /// SetTrigger and ResetTrigger do nothing and store no trigger, unlike Unity, where a set
        /// trigger stays until a transition consumes it or ResetTrigger clears it.
        /// </summary>
        public void SetTrigger(string name) { }
        public void ResetTrigger(string name) { }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out var v) ? v : 0; }
        public void Rebind() { }
        public void Update(float deltaTime) { Tick(deltaTime); }

        void Finish(float from)
        {
            Clip().Fire(gameObject, from, Clip().length, null);
            ended = true;
        }
        internal void Tick(float dt)
        {
            if (!isActiveAndEnabled) return;
            float before = t;
            t += dt * speed;
            if (ended) return;
            var len = Clip().length;
            if (t >= len) Finish(before);
            else Clip().Fire(gameObject, before, t, null);
        }

        // Deterministic string hash (CRC-32), as Unity's state names are hashed.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (var b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }
    }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    internal static class Anim
    {
        static readonly List<WeakReference<Behaviour>> tracked = new List<WeakReference<Behaviour>>();
        internal static void Track(Behaviour b) { lock (tracked) tracked.Add(new WeakReference<Behaviour>(b)); }
        internal static void Tick(float dt)
        {
            WeakReference<Behaviour>[] all;
            lock (tracked) { tracked.RemoveAll(w => !w.TryGetTarget(out var b) || b.destroyed); all = tracked.ToArray(); }
            foreach (var w in all)
            {
                if (!w.TryGetTarget(out var b) || b.destroyed || b.go == null) continue;
                try
                {
                    if (b is Animation a) a.Tick(dt);
                    else if (b is Animator an) an.Tick(dt);
                }
                catch (Exception ex) { Engine.Report(ex); }
            }
        }
        internal static void SendEvent(GameObject g, AnimationEvent e)
        {
            if (g == null || string.IsNullOrEmpty(e.functionName)) return;
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                var m = Messages.Find(c.GetType(), e.functionName, 1);
                if (m == null) continue;
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    var pt = ps[0].ParameterType;
                    args = new object[] { pt == typeof(AnimationEvent) ? e : pt == typeof(string) ? e.stringParameter : pt == typeof(float) ? e.floatParameter
                        : pt == typeof(int) ? e.intParameter : typeof(Object).IsAssignableFrom(pt) ? e.objectReferenceParameter : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                var r = Engine.Call(mb, m, args);
                if (r is IEnumerator en) Coroutines.Start(mb, en, e.functionName);
            }
        }
    }
}
