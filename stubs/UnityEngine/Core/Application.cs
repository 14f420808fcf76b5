// Stand-in for Unity's Application (the game calls it as `App`) and its scene switching (own code, written from the game's callers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        public static bool HasProLicense() { return false; }   // no Unity Pro licence: fixed, never configurable

        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        /// <summary>
        /// The platform is fixed at Android and the system language (next line) at Japanese,
        /// whereas Unity reports the device the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string version { get { return "1.0.0"; } }
        public static string unityVersion { get { return "4.6.9f1"; } }
        public static string bundleIdentifier { get { return "jp.game.client"; } }

        /// <summary>
        /// Persistent data and temporary cache share one folder here, taken from GAME_DATA_DIR or a
        /// .player folder under the working directory, whereas Unity gives two separate folders.
        /// </summary>
        public static string persistentDataPath { get { return Scenes.DataDir(); } }
        public static string temporaryCachePath { get { return Scenes.DataDir(); } }
        public static string dataPath { get { return Paths.RepoDir("data") ?? Path.Combine(Scenes.DataDir(), "app"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        public static int loadedLevel { get { return Scenes.currentIndex; } }
        public static string loadedLevelName { get { return Scenes.current; } }
        /// <summary>
        /// Scene indexes are handed out in the order names are first loaded, so this counts only
        /// scenes seen so far, unlike Unity, which counts the scenes in the build settings.
        /// </summary>
        public static int levelCount { get { return Scenes.indexes.Count; } }
        public static bool isLoadingLevel { get { return Scenes.pending.Count > 0; } }

        public static void LoadLevel(string name) { Scenes.Request(name, false); }
        public static void LoadLevel(int index) { Scenes.Request(Scenes.NameOf(index), false); }
        public static void LoadLevelAdditive(string name) { Scenes.Request(name, true); }
        public static void LoadLevelAdditive(int index) { Scenes.Request(Scenes.NameOf(index), true); }
        public static AsyncOperation LoadLevelAsync(string name) { return Scenes.Request(name, false); }
        public static AsyncOperation LoadLevelAsync(int index) { return Scenes.Request(Scenes.NameOf(index), false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Scenes.Request(name, true); }
        public static AsyncOperation LoadLevelAdditiveAsync(int index) { return Scenes.Request(Scenes.NameOf(index), true); }

        /// <summary>
        /// Only prints the URL, unlike Unity, which opens it.
        /// </summary>
        public static void OpenURL(string url) { Out.Line("[openurl] " + url); }
        public static void Quit() { Out.Line("[quit]"); Player.quitRequested = true; }
        /// <summary>
        /// Writes no file, unlike Unity, which saves a PNG.
        /// </summary>
        public static void CaptureScreenshot(string filename) { }
        public static void ExternalCall(string functionName, params object[] args) { }
    }

    internal static class Scenes
    {
        internal static string current = "";
        internal static int currentIndex;
        internal static readonly List<string> loaded = new List<string>();
        internal static readonly Dictionary<string, int> indexes = new Dictionary<string, int>();
        internal static readonly List<KeyValuePair<string, AsyncOperation>> pending = new List<KeyValuePair<string, AsyncOperation>>();
        static readonly List<bool> pendingAdditive = new List<bool>();
        static string dataDir;

        internal static string DataDir()
        {
            if (dataDir != null) return dataDir;
            var d = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
            if (string.IsNullOrEmpty(d)) d = Path.Combine(Directory.GetCurrentDirectory(), ".player");
            d = Path.GetFullPath(d);
            Directory.CreateDirectory(d);
            return dataDir = d;
        }

        internal static int IndexOf(string name)
        {
            if (!indexes.TryGetValue(name, out var i)) { i = indexes.Count; indexes[name] = i; }
            return i;
        }
        internal static string NameOf(int index)
        {
            foreach (var kv in indexes) if (kv.Value == index) return kv.Key;
            Debug.LogError("LoadLevel: no scene with index " + index);
            return null;
        }

        internal static AsyncOperation Request(string name, bool additive)
        {
            var op = new AsyncOperation();
            if (string.IsNullOrEmpty(name)) { op.done = true; return op; }
            pending.Add(new KeyValuePair<string, AsyncOperation>(name, op));
            pendingAdditive.Add(additive);
            return op;
        }

        // Called at the end of a frame: performs the requested loads in order.
        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0]; bool additive = pendingAdditive[0];
                pending.RemoveAt(0); pendingAdditive.RemoveAt(0);
                Load(p.Key, additive);
                p.Value.done = true;
            }
        }

        internal static void Load(string name, bool additive)
        {
            if (!additive)
            {
                foreach (var g in Engine.objects.ToArray())
                    if (!g.destroyed && g.tr.parentT == null && !g.dontDestroy && !g.isTemplate) Engine.DestroyNow(g);
                Engine.Compact();
                loaded.Clear();
                current = name;
                currentIndex = IndexOf(name);
                Time._levelLoadTime = Time.time;
            }
            else IndexOf(name);
            loaded.Add(name);
            Out.Line("[scene] " + name);
            try { Views.Build(name, false); }
            catch (Exception ex) { Engine.Report(ex); }
            if (!additive) Engine.BroadcastAll("OnLevelWasLoaded", new object[] { currentIndex });
        }
    }
}
