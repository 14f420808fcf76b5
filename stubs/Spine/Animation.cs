// Stand-in for the Spine runtime's Animation, CurveTimeline and EventTimeline (own code, written from the game's callers).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        internal string name;
        internal List<Timeline> timelines;
        internal float duration;

        public Animation(string name, List<Timeline> timelines, float duration)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (timelines == null) throw new ArgumentNullException("timelines");
            this.name = name;
            this.timelines = timelines;
            this.duration = duration;
        }

        public string Name { get { return name; } }
        public List<Timeline> Timelines { get { return timelines; } set { timelines = value; } }
        public float Duration { get { return duration; } set { duration = value; } }

        public void Apply(Skeleton skeleton, float lastTime, float time, bool loop, List<Event> events)
        {
            Mix(skeleton, lastTime, time, loop, events, 1);
        }

        public void Mix(Skeleton skeleton, float lastTime, float time, bool loop, List<Event> events, float alpha)
        {
            if (skeleton == null) throw new ArgumentNullException("skeleton");
            if (loop && duration != 0)
            {
                time %= duration;
                lastTime %= duration;
            }
            foreach (Timeline timeline in timelines) timeline.Apply(skeleton, lastTime, time, events, alpha);
        }

        // values holds keys of `step` floats, each starting with its time. Returns the offset of the first key after
        // the first one whose time is greater than target (the last key when none is).
        internal static int binarySearch(float[] values, float target, int step)
        {
            int low = 1, high = values.Length / step - 1;
            while (low < high)
            {
                int middle = (low + high) >> 1;
                if (values[middle * step] <= target)
                    low = middle + 1;
                else
                    high = middle;
            }
            return low * step;
        }

        public override string ToString() { return name; }
    }

    // Each frame interval has a curve: linear, stepped, or a cubic bezier from (0,0) to (1,1) through the control
    // points (cx1,cy1) and (cx2,cy2), stored as points sampled at 10 equal steps of the curve parameter.
    public abstract class CurveTimeline : Timeline
    {
        protected const float LINEAR = 0, STEPPED = 1, BEZIER = 2;
        protected const int BEZIER_SEGMENTS = 10;
        protected const int BEZIER_SIZE = 1 + (BEZIER_SEGMENTS - 1) * 2;

        private readonly float[] curves;

        protected CurveTimeline(int frameCount)
        {
            if (frameCount <= 0) throw new ArgumentException("frameCount must be > 0: " + frameCount);
            curves = new float[(frameCount - 1) * BEZIER_SIZE];
        }

        public int FrameCount { get { return curves.Length / BEZIER_SIZE + 1; } }

        public abstract void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha);

        public void SetLinear(int frameIndex)
        {
            curves[frameIndex * BEZIER_SIZE] = LINEAR;
        }

        public void SetStepped(int frameIndex)
        {
            curves[frameIndex * BEZIER_SIZE] = STEPPED;
        }

        public void SetCurve(int frameIndex, float cx1, float cy1, float cx2, float cy2)
        {
            int i = frameIndex * BEZIER_SIZE;
            curves[i++] = BEZIER;
            for (int segment = 1; segment < BEZIER_SEGMENTS; segment++, i += 2)
            {
                float t = (float)segment / BEZIER_SEGMENTS, u = 1 - t;
                float w1 = 3 * u * u * t, w2 = 3 * u * t * t, w3 = t * t * t;
                curves[i] = w1 * cx1 + w2 * cx2 + w3;
                curves[i + 1] = w1 * cy1 + w2 * cy2 + w3;
            }
        }

        public float GetCurvePercent(int frameIndex, float percent)
        {
            int i = frameIndex * BEZIER_SIZE;
            float type = curves[i];
            if (type == LINEAR) return percent;
            if (type == STEPPED) return 0;
            // Straight lines between the samples, starting at (0,0) and ending at (1,1).
            float prevX = 0, prevY = 0;
            for (int end = i + BEZIER_SIZE, j = i + 1; j < end; j += 2)
            {
                float x = curves[j], y = curves[j + 1];
                if (x >= percent) return prevY + (y - prevY) * (percent - prevX) / (x - prevX);
                prevX = x;
                prevY = y;
            }
            return prevY + (1 - prevY) * (percent - prevX) / (1 - prevX);
        }
    }

    // Fires the events whose key time lies after lastTime and up to time (wrapping round when lastTime > time).
    public class EventTimeline : Timeline
    {
        internal float[] frames;
        internal Event[] events;

        public EventTimeline(int frameCount)
        {
            frames = new float[frameCount];
            events = new Event[frameCount];
        }

        public float[] Frames { get { return frames; } set { frames = value; } }
        public Event[] Events { get { return events; } set { events = value; } }
        public int FrameCount { get { return frames.Length; } }

        public void SetFrame(int frameIndex, float time, Event e)
        {
            frames[frameIndex] = time;
            events[frameIndex] = e;
        }

        public void Apply(Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha)
        {
            if (firedEvents == null) return;
            if (lastTime > time)
            {
                Fire(lastTime, float.MaxValue, firedEvents);
                lastTime = -1;
            }
            Fire(lastTime, time, firedEvents);
        }

        /// <summary>
        /// Checks every key, so keys need not be in time order here, unlike the Spine runtime,
        /// which binary-searches frames it expects sorted.
        /// </summary>
        private void Fire(float after, float upTo, List<Event> firedEvents)
        {
            for (int i = 0; i < frames.Length; i++)
                if (frames[i] > after && frames[i] <= upTo) firedEvents.Add(events[i]);
        }
    }
}
