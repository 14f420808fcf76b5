// The Unity stand-in's object registry and lifecycle (own code): activation, Awake/OnEnable/Start/Update, destroys, finds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static int activationCounter;

        internal static void Register(GameObject g) { objects.Add(g); }

        // ---- reporting / reflective calls ----
        internal static void Report(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            Out.Line("[exception] " + ex.GetType().FullName + ": " + ex.Message + "\n" + ex.StackTrace);
        }
        internal static object Call(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (Exception ex) { Report(ex); return null; }
        }
        internal static void Message(MonoBehaviour mb, MethodInfo m)
        {
            if (m == null) return;
            var r = Call(mb, m, null);
            if (r is IEnumerator e && mb.gameObject != null && mb.gameObject.activeInHierarchy) Coroutines.Start(mb, e, m.Name);
        }

        // ---- types by name ----
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (typeCache)
            {
                if (typeCache.TryGetValue(name, out var t)) return t;
                foreach (var asm in new[] { typeof(Engine).Assembly, Assembly.GetEntryAssembly() }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct())
                {
                    if (asm == null) continue;
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    t = types.FirstOrDefault(x => x.FullName == name) ?? types.FirstOrDefault(x => x.Name == name && typeof(Component).IsAssignableFrom(x))
                        ?? types.FirstOrDefault(x => x.Name == name);
                    if (t != null) break;
                }
                typeCache[name] = t;
                return t;
            }
        }

        // ---- components ----
        internal static Component AddComponent(GameObject g, Type type) { return AddComponent(g, type, true); }
        internal static Component AddComponent(GameObject g, Type type, bool lifecycle, bool require = true)
        {
            if (g == null || type == null) return null;
            if (type == typeof(Transform)) return g.transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent: cannot add " + type.Name); return null; }
            for (var bt = type; require && bt != null && bt != typeof(MonoBehaviour); bt = bt.BaseType)
                foreach (var req in bt.GetCustomAttributesData().Where(a => a.AttributeType.Name == "RequireComponent"))
                    foreach (var arg in req.ConstructorArguments)
                        if (arg.Value is Type rt && !rt.IsAssignableFrom(type) && g.GetComponent(rt) == null && !rt.IsAbstract) AddComponent(g, rt, lifecycle);
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (Exception ex) { Report(ex); c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
            c.go = g;
            g.components.Add(c);
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                mb.inList = true;
                if (lifecycle && g.activeInHierarchy) { Awake(mb); if (mb._enabled && !mb.destroyed) Enable(mb); }
            }
            return c;
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Message(mb, Messages.Of(mb.GetType()).Awake);
        }
        static void Enable(MonoBehaviour mb)
        {
            if (mb.enableCalled) return;
            mb.enableCalled = true;
            mb.activationOrder = ++activationCounter;
            Message(mb, Messages.Of(mb.GetType()).OnEnable);
        }
        static void Disable(MonoBehaviour mb)
        {
            if (!mb.enableCalled) return;
            mb.enableCalled = false;
            Message(mb, Messages.Of(mb.GetType()).OnDisable);
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb.go == null || mb.destroyed || !mb.go.activeInHierarchy) return;
            if (b._enabled) { Awake(mb); Enable(mb); } else Disable(mb);
        }

        // ---- activation ----
        internal static void SetActive(GameObject g, bool value)
        {
            // A destroyed object is silently ignored here, where Unity throws
            // MissingReferenceException.
            if (g == null || g.destroyed || g._activeSelf == value) return;
            bool was = g.activeInHierarchy;
            g._activeSelf = value;
            bool now = g.activeInHierarchy;
            if (was != now) { if (now) Activate(g); else Deactivate(g); }
        }
        internal static void ParentChanged(GameObject g, bool wasActive)
        {
            bool now = g.activeInHierarchy;
            if (wasActive != now) { if (now) Activate(g); else Deactivate(g); }
        }
        internal static void Activate(GameObject g)
        {
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (!g.activeInHierarchy) return;
                Awake(mb);
                if (mb._enabled && !mb.destroyed && g.activeInHierarchy) Enable(mb);
            }
            foreach (var ch in g.tr.children.ToArray())
                if (ch.go._activeSelf && !ch.go.destroyed && g.activeInHierarchy) Activate(ch.go);
        }
        internal static void Deactivate(GameObject g)
        {
            foreach (var ch in g.tr.children.ToArray())
                if (ch.go._activeSelf && !ch.go.destroyed) Deactivate(ch.go);
            foreach (var c in g.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                Disable(mb);
                Coroutines.Stop(mb, x => true);
            }
        }

        // ---- destroy ----
        internal static void Destroy(Object o, float delay)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            lock (pendingDestroy) pendingDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + Math.Max(0f, delay)));
        }
        internal static void FlushDestroys()
        {
            KeyValuePair<Object, float>[] due;
            lock (pendingDestroy)
            {
                due = pendingDestroy.Where(p => p.Value <= Time.time).ToArray();
                pendingDestroy.RemoveAll(p => p.Value <= Time.time);
            }
            foreach (var p in due) DestroyNow(p.Key);
        }
        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            // A Transform destroys its whole GameObject here, while Unity refuses to destroy a
            // Transform and logs an error.
            if (o is GameObject g) DestroyGameObject(g);
            else if (o is Transform t) DestroyGameObject(t.go);
            else if (o is Component c) DestroyComponent(c, c.go != null && c.go.activeInHierarchy);
            else o.destroyed = true;
        }
        static void DestroyGameObject(GameObject g)
        {
            if (g.destroyed) return;
            bool active = g.activeInHierarchy;
            if (active) Deactivate(g);
            DestroyTree(g);
            if (g.tr.parentT != null) g.tr.parentT.children.Remove(g.tr);
        }
        // As in Unity, every OnDestroy of the tree runs while the whole tree can still be reached;
        // only then are its objects marked destroyed.
        static void DestroyTree(GameObject g)
        {
            if (g.destroyed) return;
            var tree = new List<GameObject>();
            CollectTree(g, tree);
            foreach (var o in tree)
                foreach (var c in o.components.ToArray()) if (!(c is Transform)) EndComponent(c, false);
            foreach (var o in tree)
            {
                foreach (var c in o.components.ToArray()) if (!(c is Transform)) c.destroyed = true;
                o.components.RemoveAll(c => c.destroyed);
                o.destroyed = true;
                o.tr.destroyed = true;
                objects.Remove(o);
            }
        }
        static void CollectTree(GameObject g, List<GameObject> tree)
        {
            if (g.destroyed) return;
            tree.Add(g);
            foreach (var ch in g.tr.children.ToArray()) CollectTree(ch.go, tree);
        }
        static void EndComponent(Component c, bool active)
        {
            if (c.destroyed || c is Transform || !(c is MonoBehaviour mb)) return;
            if (active) Disable(mb);
            Coroutines.Stop(mb, x => true);
            Invoker.Cancel(mb, null);
            if (mb.awoken) Message(mb, Messages.Of(mb.GetType()).OnDestroy);
        }
        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed || c is Transform) return;
            EndComponent(c, active);
            c.destroyed = true;
            c.go?.components.Remove(c);
        }

        internal static void DontDestroyOnLoad(Object o)
        {
            var g = o as GameObject ?? (o as Component)?.go;
            if (g == null) return;
            // Marks the root even when given a child object, while Unity warns that
            // DontDestroyOnLoad only works for root objects.
            g.tr.root.go.dontDestroy = true;
        }

        // ---- finds ----
        internal static Object FindObjectOfType(Type type)
        {
            // Unity gives no defined order among matches, but here the enabled behaviour activated
            // last wins, and a disabled one is returned only when no enabled one exists.
            if (typeof(MonoBehaviour).IsAssignableFrom(type))
            {
                MonoBehaviour best = null;
                foreach (var mb in behaviours)
                    if (!mb.destroyed && type.IsInstanceOfType(mb) && mb.go.activeInHierarchy && mb._enabled && (best == null || mb.activationOrder > best.activationOrder)) best = mb;
                if (best != null) return best;
                foreach (var mb in behaviours)
                    if (!mb.destroyed && type.IsInstanceOfType(mb) && mb.go.activeInHierarchy && (best == null || mb.activationOrder > best.activationOrder)) best = mb;
                return best;
            }
            return FindObjectsOfType(type).LastOrDefault();
        }
        internal static Object[] FindObjectsOfType(Type type)
        {
            var l = new List<Object>();
            foreach (var g in objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) { l.Add(g); continue; }
                foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
            }
            return l.ToArray();
        }
        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                var parts = name.TrimStart('/');
                int i = parts.IndexOf('/');
                string first = parts.Substring(0, i), rest = parts.Substring(i + 1);
                foreach (var g in objects.ToArray())
                    if (g.tr.parentT == null && g.name == first && g.activeInHierarchy)
                    {
                        var t = g.tr.Find(rest);
                        if (t != null && t.go.activeInHierarchy) return t.go;
                    }
                return null;
            }
            foreach (var g in objects) if (g.name == name && !g.destroyed && g.activeInHierarchy) return g;
            return null;
        }
        internal static GameObject FindWithTag(string tag)
        {
            foreach (var g in objects) if (g.CompareTag(tag) && !g.destroyed && g.activeInHierarchy) return g;
            return null;
        }
        internal static GameObject[] FindAllWithTag(string tag)
        {
            return objects.Where(g => g.CompareTag(tag) && !g.destroyed && g.activeInHierarchy).ToArray();
        }

        // ---- frame ----
        internal static void RunStarts()
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started || mb.destroyed || !mb.awoken || !mb._enabled || !mb.go.activeInHierarchy) continue;
                mb.started = true;
                Message(mb, Messages.Of(mb.GetType()).Start);
            }
        }
        internal static void RunUpdates(Func<Messages.Set, MethodInfo> pick)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb.started || mb.destroyed || !mb._enabled) continue;
                var m = pick(Messages.Of(mb.GetType()));
                if (m == null || !mb.go.activeInHierarchy) continue;
                Call(mb, m, null);
            }
        }
        internal static void Compact()
        {
            if (behaviours.Any(b => b.destroyed)) behaviours.RemoveAll(b => b.destroyed);
        }

        // Sends a message by name to every active MonoBehaviour (Photon-style callbacks).
        internal static void BroadcastAll(string method, object[] args)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.go.activeInHierarchy) continue;
                var m = Messages.Find(mb.GetType(), method, args == null ? 0 : args.Length);
                if (m == null) continue;
                int n = m.GetParameters().Length;
                object[] a = n == 0 ? null : new object[n];
                for (int i = 0; i < n && args != null && i < args.Length; i++) a[i] = args[i];
                var r = Call(mb, m, a);
                if (r is IEnumerator e) Coroutines.Start(mb, e, method);
            }
        }
    }
}
