// The Unity stand-in's Instantiate (own code): deep clone of a hierarchy and of its components' serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Fields Unity would serialize (public or [SerializeField], not [NonSerialized]) plus auto-property backing fields,
        // declared below the engine's own base classes.
        internal static FieldInfo[] Fields(Type t)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(t, out var fs)) return fs;
                var l = new List<FieldInfo>();
                for (var bt = t; bt != null && bt != typeof(object) && !IsCoreBase(bt); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(Inst))
                        if (IsSerialized(f) || f.Name.EndsWith("k__BackingField")) l.Add(f);
                fs = l.ToArray();
                fieldCache[t] = fs;
                return fs;
            }
        }
        internal static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(GameObject);
        }
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
            if (f.IsPublic) return true;
            foreach (var a in f.CustomAttributes) if (a.AttributeType.Name == "SerializeField") return true;
            return false;
        }

        public static Object Clone(Object original, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.go;
            if (src == null) return CloneAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(src, null, map);
            root.name = src.name + "(Clone)";
            if (pos.HasValue) root.tr.position = pos.Value;
            if (rot.HasValue) root.tr.rotation = rot.Value;
            foreach (var kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component oc && !(oc is Transform)) CopyFields(oc, kv.Value, map);
            if (src._activeSelf) Engine.SetActive(root, true);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name);
            map[src] = g;
            map[src.tr] = g.tr;
            g._activeSelf = parent == null ? false : src._activeSelf;
            g.layer = src.layer;
            g.tag = src.tag;
            if (parent != null) { g.tr.parentT = parent; parent.children.Add(g.tr); }
            g.tr.localPosition = src.tr.localPosition;
            g.tr.localRotation = src.tr.localRotation;
            g.tr.localScale = src.tr.localScale;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = Engine.AddComponent(g, c.GetType(), false, false);
                if (nc == null) continue;
                if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
                map[c] = nc;
            }
            foreach (var ch in src.tr.children) if (!ch.go.destroyed) CloneTree(ch.go, g.tr, map);
            return g;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var f in Fields(from.GetType()))
            {
                if (!Copyable(f.FieldType)) continue;
                try { f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, 0)); }
                catch (Exception) { }
            }
        }

        static bool Copyable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray) return true;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return true;
            // Any [Serializable] class is deep-copied, including library types such as Dictionary
            // that Unity does not serialize and so would not carry into the clone.
            return t.IsSerializable && t.IsClass && !t.IsAbstract && t != typeof(object);
        }

        static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (depth > 8) return v;
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), null, map, depth + 1), i);
                return na;
            }
            var t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(CopyValue(e, null, map, depth + 1));
                return nl;
            }
            if (t.IsValueType)
            {
                if (t.IsPrimitive) return v;
                var boxed = RuntimeHelpers.GetUninitializedObject(t);
                CopyAll(v, boxed, map, depth);
                return boxed;
            }
            if (!t.IsSerializable || typeof(Delegate).IsAssignableFrom(t)) return v;
            var n = RuntimeHelpers.GetUninitializedObject(t);
            map[v] = n;
            CopyAll(v, n, map, depth);
            return n;
        }

        static void CopyAll(object from, object to, Dictionary<object, object> map, int depth)
        {
            for (var bt = from.GetType(); bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Inst))
                {
                    if (f.IsStatic) continue;
                    var v = f.GetValue(from);
                    if (v is Delegate) { f.SetValue(to, v); continue; }
                    f.SetValue(to, CopyValue(v, f.FieldType, map, depth + 1));
                }
        }

        /// <summary>
        /// Every instance field, private ones included, is copied by reference, so reference-typed
        /// data ends up shared with the original, unlike Unity, which copies an asset's serialized
        /// data into the new object.
        /// </summary>
        static Object CloneAsset(Object original)
        {
            var t = original.GetType();
            var n = (Object)RuntimeHelpers.GetUninitializedObject(t);
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Inst)) if (!f.IsStatic) f.SetValue(n, f.GetValue(original));
            n.destroyed = false;
            n.name = original.name + "(Clone)";
            return n;
        }
    }
}
