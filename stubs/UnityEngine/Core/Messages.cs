// The Unity stand-in's message lookup by name (own code): per-type cache of Unity messages and SendMessage targets.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        internal sealed class Set
        {
            /// <summary>
            /// Only these messages get a cached slot; Unity also sends others, such as
            /// OnTriggerEnter, OnCollisionEnter or OnBecameVisible, which have no slot here.
            /// </summary>
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnDisable, OnDestroy, OnLevelWasLoaded, OnApplicationQuit, OnApplicationPause, OnApplicationFocus;
        }
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, Set> sets = new Dictionary<Type, Set>();
        static readonly Dictionary<(Type, string, int), MethodInfo> found = new Dictionary<(Type, string, int), MethodInfo>();

        public static Set Of(Type t)
        {
            lock (sets)
            {
                if (sets.TryGetValue(t, out var s)) return s;
                s = new Set();
                foreach (var f in typeof(Set).GetFields())
                {
                    bool one = f.Name == "OnLevelWasLoaded" || f.Name == "OnApplicationPause" || f.Name == "OnApplicationFocus";
                    var m = Find(t, f.Name, one ? 1 : 0);
                    if (m != null && !one && m.GetParameters().Length != 0) m = null;   // Unity messages take no parameters
                    f.SetValue(s, m);
                }
                sets[t] = s;
                return s;
            }
        }

        // Most-derived method of that name, private included; prefers argCount parameters, else 0 or 1.
        public static MethodInfo Find(Type t, string name, int argCount)
        {
            if (t == null || string.IsNullOrEmpty(name)) return null;
            var key = (t, name, argCount);
            lock (found)
            {
                if (found.TryGetValue(key, out var m)) return m;
                m = null;
                for (var bt = t; bt != null && bt != typeof(object) && m == null; bt = bt.BaseType)
                {
                    MethodInfo alt = null;
                    foreach (var mi in bt.GetMethods(All))
                    {
                        if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                        int n = mi.GetParameters().Length;
                        if (n == argCount) { m = mi; break; }
                        if (alt == null && n <= 1) alt = mi;
                    }
                    if (m == null) m = alt;
                }
                found[key] = m;
                return m;
            }
        }

        // SendMessage on one GameObject; returns true if some component had the method.
        public static bool Send(GameObject g, string name, object value, bool hasValue, SendMessageOptions options)
        {
            if (g == null) return false;
            bool any = false;
            if (g.activeInHierarchy)
            {
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || c.destroyed) continue;
                    var m = Find(c.GetType(), name, hasValue ? 1 : 0);
                    if (m == null) continue;
                    any = true;
                    var ps = m.GetParameters();
                    object[] args = null;
                    if (ps.Length == 1)
                    {
                        var v = value;
                        if (v == null && ps[0].ParameterType.IsValueType) v = Activator.CreateInstance(ps[0].ParameterType);
                        args = new[] { v };
                    }
                    var r = Engine.Call(mb, m, args);
                    if (r is System.Collections.IEnumerator e && mb.go.activeInHierarchy) Coroutines.Start(mb, e, name);
                }
            }
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver! (" + g.name + ")");
            return any;
        }
    }
}
