// Stand-in for Unity's Debug (own code, written from the game's callers): prints to stdout, one flushed line each.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Out.Line(Str(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Out.Line("[warning] " + Str(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Out.Line("[error] " + Str(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { Engine.Report(e); }
        /// <summary>
        /// Break and the Draw methods do nothing in this stub, while Unity's Break pauses the
        /// Editor and DrawLine and DrawRay draw in the Scene view.
        /// </summary>
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        static string Str(object m) { return m == null ? "Null" : m.ToString(); }
    }

    internal static class Out
    {
        static readonly object gate = new object();
        public static void Line(string s)
        {
            lock (gate) { Console.Out.WriteLine(s); Console.Out.Flush(); }
        }
    }
}
