// Stand-in for the Spine runtime's AnimationState, AnimationStateData and TrackEntry, 2.x shapes (own code, written from the game's callers).
using System;
using System.Collections.Generic;
using System.Text;

namespace Spine
{
    public class AnimationStateData
    {
        internal SkeletonData skeletonData;
        private readonly Dictionary<KeyValuePair<Animation, Animation>, float> mixes = new Dictionary<KeyValuePair<Animation, Animation>, float>();

        public AnimationStateData(SkeletonData skeletonData)
        {
            this.skeletonData = skeletonData;
        }

        public SkeletonData SkeletonData { get { return skeletonData; } }
        public float DefaultMix { get; set; }

        public void SetMix(string fromName, string toName, float duration)
        {
            Animation from = skeletonData.FindAnimation(fromName);
            if (from == null) throw new ArgumentException("Animation not found: " + fromName);
            Animation to = skeletonData.FindAnimation(toName);
            if (to == null) throw new ArgumentException("Animation not found: " + toName);
            SetMix(from, to, duration);
        }

        public void SetMix(Animation from, Animation to, float duration)
        {
            if (from == null) throw new ArgumentNullException("from");
            if (to == null) throw new ArgumentNullException("to");
            mixes[new KeyValuePair<Animation, Animation>(from, to)] = duration;
        }

        public float GetMix(Animation from, Animation to)
        {
            float duration;
            if (mixes.TryGetValue(new KeyValuePair<Animation, Animation>(from, to), out duration)) return duration;
            return DefaultMix;
        }
    }

    /// <summary>
    /// The Spine runtime's TrackEntry raises its own Start, End, Event and Complete events, but
    /// this one has none, so only the events declared on AnimationState ever fire.
    /// </summary>
    public class TrackEntry
    {
        internal TrackEntry next, previous;
        internal Animation animation;
        internal bool loop;
        internal float delay, time, lastTime = -1, endTime, timeScale = 1;
        internal float mixTime, mixDuration, mix = 1;
        internal bool completed;

        public Animation Animation { get { return animation; } }
        public float Delay { get { return delay; } set { delay = value; } }
        public float Time { get { return time; } set { time = value; } }
        public float LastTime { get { return lastTime; } set { lastTime = value; } }
        public float EndTime { get { return endTime; } set { endTime = value; } }
        public float TimeScale { get { return timeScale; } set { timeScale = value; } }
        public float Mix { get { return mix; } set { mix = value; } }
        public bool Loop { get { return loop; } set { loop = value; } }

        public override string ToString() { return animation == null ? "<none>" : animation.name; }
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event StartEndDelegate Start;
        public event StartEndDelegate End;
        public event EventDelegate Event;
        public event CompleteDelegate Complete;

        private readonly AnimationStateData data;
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();
        private readonly List<Event> events = new List<Event>();
        private float timeScale = 1;

        public AnimationState(AnimationStateData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            this.data = data;
        }

        public AnimationStateData Data { get { return data; } }
        public float TimeScale { get { return timeScale; } set { timeScale = value; } }

        // Advances each track; a loop pass or the end of a non-looping entry fires Complete, a queued entry whose
        // delay has passed replaces the current one, and a finished non-looping entry is cleared on the next update.
        public void Update(float delta)
        {
            delta *= timeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null) continue;
                float trackDelta = delta * current.timeScale;
                float before = current.time;
                current.time += trackDelta;
                if (current.previous != null)
                {
                    current.previous.time += trackDelta;
                    current.mixTime += trackDelta;
                }

                float endTime = current.endTime;
                bool complete = current.loop
                    ? endTime > 0 && Math.Floor(before / endTime) < Math.Floor(current.time / endTime)
                    : !current.completed && current.time >= endTime;
                if (complete)
                {
                    current.completed = true;
                    int loopCount = endTime > 0 ? (int)(current.time / endTime) : 1;
                    if (Complete != null) Complete(this, i, loopCount);
                    if (i >= tracks.Count || tracks[i] != current) continue;
                }

                TrackEntry next = current.next;
                if (next != null)
                {
                    if (current.time >= next.delay)
                    {
                        next.time = current.time - next.delay;
                        SetCurrent(i, next);
                    }
                }
                else if (!current.loop && before >= endTime)
                {
                    ClearTrack(i);
                }
            }
        }

        public void Apply(Skeleton skeleton)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null) continue;
                events.Clear();
                float time = current.time, lastTime = current.lastTime;
                if (!current.loop)
                {
                    if (time > current.endTime) time = current.endTime;
                    if (lastTime > current.endTime) lastTime = current.endTime;
                }
                TrackEntry previous = current.previous;
                if (previous != null)
                {
                    float previousTime = previous.time;
                    if (!previous.loop && previousTime > previous.endTime) previousTime = previous.endTime;
                    previous.animation.Apply(skeleton, previous.lastTime, previousTime, previous.loop, null);
                    previous.lastTime = previousTime;
                    float alpha = current.mixDuration > 0 ? current.mixTime / current.mixDuration * current.mix : 1;
                    if (alpha >= 1)
                    {
                        alpha = 1;
                        current.previous = null;
                    }
                    current.animation.Mix(skeleton, lastTime, time, current.loop, events, alpha);
                }
                else if (current.mix >= 1)
                    current.animation.Apply(skeleton, lastTime, time, current.loop, events);
                else
                    current.animation.Mix(skeleton, lastTime, time, current.loop, events, current.mix);

                current.lastTime = current.time;
                foreach (Event e in events.ToArray())
                    if (Event != null) Event(this, i, e);
            }
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++) ClearTrack(i);
            tracks.Clear();
        }

        public void ClearTrack(int trackIndex)
        {
            if (trackIndex >= tracks.Count) return;
            TrackEntry current = tracks[trackIndex];
            if (current == null) return;
            tracks[trackIndex] = null;
            if (End != null) End(this, trackIndex);
        }

        private TrackEntry ExpandToIndex(int index)
        {
            if (index < 0) throw new ArgumentOutOfRangeException("index");
            while (tracks.Count <= index) tracks.Add(null);
            return tracks[index];
        }

        private void SetCurrent(int index, TrackEntry entry)
        {
            TrackEntry current = ExpandToIndex(index);
            if (current != null)
            {
                current.previous = null;
                tracks[index] = null;
                if (End != null) End(this, index);
                entry.mixDuration = data.GetMix(current.animation, entry.animation);
                if (entry.mixDuration > 0)
                {
                    entry.mixTime = 0;
                    entry.previous = current;
                }
            }
            tracks[index] = entry;
            if (Start != null) Start(this, index);
        }

        private Animation Find(string animationName)
        {
            Animation animation = data.skeletonData.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName);
            return animation;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, Find(animationName), loop);
        }

        // Replaces the track's current entry at once and drops anything queued after it.
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException("animation");
            TrackEntry current = ExpandToIndex(trackIndex);
            if (current != null) current.next = null;
            var entry = new TrackEntry { animation = animation, loop = loop, endTime = animation.duration };
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, Find(animationName), loop, delay);
        }

        // Queues after the last entry of the track. delay is measured on the entry before it; a delay <= 0 is taken
        // from that entry's end (less the mix duration), so the new entry starts when the previous one ends.
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException("animation");
            var entry = new TrackEntry { animation = animation, loop = loop, endTime = animation.duration };
            TrackEntry last = ExpandToIndex(trackIndex);
            if (last != null)
            {
                while (last.next != null) last = last.next;
                last.next = entry;
            }
            else
                SetCurrent(trackIndex, entry);
            if (delay <= 0)
                delay = last != null ? delay + last.endTime - data.GetMix(last.animation, animation) : 0;
            entry.delay = delay;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public override string ToString()
        {
            var buffer = new StringBuilder();
            foreach (TrackEntry entry in tracks)
            {
                if (entry == null) continue;
                if (buffer.Length > 0) buffer.Append(", ");
                buffer.Append(entry);
            }
            return buffer.Length == 0 ? "<none>" : buffer.ToString();
        }
    }
}
