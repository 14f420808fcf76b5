// Stand-in for Unity's Resources and TextAsset (own code, written from the game's callers): prefabs from views/, text from data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var t = systemTypeInstance ?? typeof(Object);
            if (string.IsNullOrEmpty(path)) return null;
            if (t == typeof(TextAsset) || t == typeof(Object))
            {
                var ta = LoadText(path);
                if (ta != null || t == typeof(TextAsset)) return ta;
            }
            if (t == typeof(Object) || t == typeof(GameObject)) return LoadPrefab(path);
            if (typeof(Component).IsAssignableFrom(t))
            {
                var p = LoadPrefab(path);
                // A component type that is missing from the prefab is added to it here, unlike
                // Unity, which returns null in that case.
                return p.GetComponent(t) ?? Engine.AddComponent(p, t, false);
            }
            // Any other type gives a blank instance that is cached per type and path, never null,
            // unlike Unity, which returns null for a resource it cannot find.
            var key = t.FullName + ":" + path;
            if (!assets.TryGetValue(key, out var a) || a == null)
            {
                a = BlankAsset(t);
                if (a != null) a.name = path.Substring(path.LastIndexOf('/') + 1);
                assets[key] = a;
            }
            return a;
        }
        /// <summary>
        /// All three overloads always return an empty array, unlike Unity, which loads every asset
        /// found under the path.
        /// </summary>
        public static Object[] LoadAll(string path) { return new Object[0]; }
        public static Object[] LoadAll(string path, Type systemTypeInstance) { return (Object[])Array.CreateInstance(systemTypeInstance, 0); }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        /// <summary>
        /// The load runs at once and the request is already done on return, unlike Unity, whose
        /// request completes over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { result = Load(path, type), done = true }; }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
        /// <summary>
        /// This does nothing, unlike Unity, which frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        internal static GameObject LoadPrefab(string path)
        {
            if (prefabs.TryGetValue(path, out var g) && g != null) return g;
            g = Views.Build(path, true);
            prefabs[path] = g;
            return g;
        }

        internal static TextAsset LoadText(string path)
        {
            var dir = Paths.RepoDir("data");
            if (dir == null) return null;
            var f = Path.Combine(dir, path);
            string found = File.Exists(f) ? f : null;
            if (found == null)
                foreach (var ext in new[] { ".txt", ".json", ".bytes", ".csv", ".xml" })
                    if (File.Exists(f + ext)) { found = f + ext; break; }
            if (found == null) return null;
            return new TextAsset { data = File.ReadAllBytes(found), name = Path.GetFileNameWithoutExtension(found) };
        }

        // A blank instance of an asset type (missing art): parameterless constructor if any, else an empty object.
        internal static Object BlankAsset(Type t)
        {
            if (t.IsAbstract || !typeof(Object).IsAssignableFrom(t)) return null;
            try
            {
                if (t.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    return (Object)Activator.CreateInstance(t, true);
                if (t.GetConstructor(new[] { typeof(int), typeof(int) }) != null)
                    return (Object)Activator.CreateInstance(t, 2, 2);
            }
            catch (Exception) { }
            var o = (Object)RuntimeHelpers.GetUninitializedObject(t);
            o.name = "";
            return o;
        }
    }

    internal static class Paths
    {
        static readonly Dictionary<string, string> found = new Dictionary<string, string>();
        // The repo folder holding `name` (data, views): walk up from the working folder, then from the program's folder.
        internal static string RepoDir(string name)
        {
            lock (found)
            {
                if (found.TryGetValue(name, out var d)) return d;
                d = null;
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (var dir = new DirectoryInfo(start); dir != null && d == null; dir = dir.Parent)
                    {
                        if (Directory.Exists(Path.Combine(dir.FullName, name))) d = Path.Combine(dir.FullName, name);
                        else if (File.Exists(Path.Combine(dir.FullName, "Game.csproj"))) break;
                    }
                    if (d != null) break;
                }
                found[name] = d;
                return d;
            }
        }
    }
}
