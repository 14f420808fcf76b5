// Stand-in for Unity's coroutine scheduler and yield instructions (own code, written from the game's callers).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;        // Coroutine / WWW / AsyncOperation / CustomWait
        internal float waitUntil = -1f; // scaled time
        internal bool endOfFrame, done, running;
        internal int lastFrame = -1;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// A coroutine that yields WaitForFixedUpdate matches no case in Step, so in this stub it
    /// resumes on the next Tick like a null yield, while Unity resumes it after the next physics
    /// step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float prog;
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : prog; } }
        public int priority { get; set; }
        /// <summary>
        /// Nothing in this stub reads priority or allowSceneActivation; in Unity, setting
        /// allowSceneActivation to false holds a scene load at 0.9 progress until it is set back to
        /// true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
    public class ResourceRequest : AsyncOperation
    {
        internal Object result;
        public Object asset { get { return result; } }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour mb, IEnumerator e, string methodName)
        {
            if (e == null) return null;
            if (mb == null || mb.gameObject == null || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + (mb == null ? "null" : mb.name) + "' is inactive!");
                return new Coroutine { done = true };
            }
            var c = new Coroutine { owner = mb, root = e, methodName = methodName };
            c.stack.Push(e);
            mb.routines.Add(c);
            all.Add(c);
            c.lastFrame = Time.frameCount;
            Step(c);
            return c;
        }

        public static void Stop(MonoBehaviour mb, Predicate<Coroutine> which)
        {
            foreach (var c in mb.routines.ToArray()) if (which(c)) Finish(c);
        }

        internal static void Finish(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            c.waitFor = null;
            if (c.owner != null) c.owner.routines.Remove(c);
        }

        // Runs the coroutine until its next yield.
        internal static void Step(Coroutine c)
        {
            if (c.running) return;
            c.running = true;
            try
            {
                c.waitFor = null; c.waitUntil = -1f; c.endOfFrame = false;
                while (!c.done && c.stack.Count > 0)
                {
                    var top = c.stack.Peek();
                    bool moved;
                    try { moved = top.MoveNext(); }
                    catch (Exception ex) { Engine.Report(ex); Finish(c); return; }
                    if (c.done) return;
                    if (!moved) { c.stack.Pop(); continue; }
                    var y = top.Current;
                    if (y is IEnumerator ie) { c.stack.Push(ie); continue; }
                    if (y is Coroutine co) { if (co.done) continue; c.waitFor = co; return; }
                    if (y is WaitForSeconds ws) { c.waitUntil = Time.time + ws.seconds; return; }
                    if (y is WaitForEndOfFrame) { c.endOfFrame = true; return; }
                    if (y is WWW || y is AsyncOperation) { if (Ready(y)) continue; c.waitFor = y; return; }
                    return; // null, numbers, anything else: next frame
                }
                if (c.stack.Count == 0) Finish(c);
            }
            finally { c.running = false; }
        }

        static bool Ready(object w)
        {
            if (w is Coroutine co) return co.done;
            if (w is WWW www) return www.isDone;
            if (w is AsyncOperation ao) return ao.isDone;
            return true;
        }

        // Called once per frame after Update.
        internal static void Tick()
        {
            int frame = Time.frameCount;
            var list = all.ToArray();
            foreach (var c in list)
            {
                if (c.done || c.endOfFrame || c.lastFrame == frame) continue;
                if (c.waitFor != null && !Ready(c.waitFor)) continue;
                if (c.waitUntil >= 0f && Time.time < c.waitUntil) continue;
                c.lastFrame = frame;
                Step(c);
            }
            all.RemoveAll(c => c.done);
        }

        internal static void TickEndOfFrame()
        {
            foreach (var c in all.ToArray())
                if (!c.done && c.endOfFrame) { c.endOfFrame = false; Step(c); }
            all.RemoveAll(c => c.done);
        }
    }

    internal static class Invoker
    {
        class Entry { public MonoBehaviour mb; public string name; public float at, rate; public bool dead; }
        static readonly List<Entry> list = new List<Entry>();

        public static void Add(MonoBehaviour mb, string name, float time, float rate)
        {
            list.Add(new Entry { mb = mb, name = name, at = Time.time + Math.Max(0f, time), rate = rate });
        }
        public static void Cancel(MonoBehaviour mb, string name)
        {
            foreach (var e in list) if (e.mb == (object)mb && (name == null || e.name == name)) e.dead = true;
        }
        public static bool IsInvoking(MonoBehaviour mb, string name)
        {
            foreach (var e in list) if (!e.dead && e.mb == (object)mb && (name == null || e.name == name)) return true;
            return false;
        }
        internal static void Tick()
        {
            foreach (var e in list.ToArray())
            {
                if (e.dead) continue;
                if (e.mb == null) { e.dead = true; continue; }
                if (Time.time < e.at) continue;
                if (e.rate > 0f) e.at += e.rate; else e.dead = true;
                if (!e.mb.gameObject.activeInHierarchy && e.rate > 0f) continue;
                var m = Messages.Find(e.mb.GetType(), e.name, 0);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + e.mb.GetType().Name + "." + e.name + " couldn't be called."); e.dead = true; continue; }
                Engine.Call(e.mb, m, null);
            }
            list.RemoveAll(e => e.dead);
        }
    }
}
