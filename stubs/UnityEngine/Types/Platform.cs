// Stand-in for Unity's device and settings classes SystemInfo, QualitySettings, Handheld and TouchScreenKeyboard (own code, written from the game's callers).
namespace UnityEngine
{
    public sealed class SystemInfo
    {
        /// <summary>
        /// Fixed values in this stub, where Unity reads them from the device, so
        /// deviceUniqueIdentifier is the same on every machine.
        /// </summary>
        public static string operatingSystem { get { return "Linux"; } }
        public static string deviceModel { get { return "stand-in"; } }
        public static string deviceName { get { return "stand-in"; } }
        public static string deviceUniqueIdentifier { get { return "standin-device"; } }
        public static int systemMemorySize { get { return 2048; } }
        public static int graphicsMemorySize { get { return 512; } }
        public static int processorCount { get { return System.Environment.ProcessorCount; } }
        public static string graphicsDeviceName { get { return "stand-in"; } }
        public static bool supportsVibration { get { return false; } }
    }

    public sealed class QualitySettings
    {
        private static int s_level = 2;

        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        /// <summary>
        /// A fixed list here, where Unity returns the quality level names set in the project.
        /// </summary>
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }

        public static int GetQualityLevel() { return s_level; }
        public static void SetQualityLevel(int index) { s_level = index; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = index; }
    }

    public sealed class Handheld
    {
        public static void Vibrate() { }
        public static bool PlayFullScreenMovie(string path) { return false; }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    // No on-screen keyboard: an opened keyboard stays open (active, not done) until the stand-in sets it done.
    public class TouchScreenKeyboard
    {
        private TouchScreenKeyboard(string text, TouchScreenKeyboardType type)
        {
            this.text = text ?? "";
            this.type = type;
            active = true;
        }

        public static bool isSupported { get { return false; } }
        public static bool hideInput { get; set; }
        public static bool visible { get { return false; } }

        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; internal set; }
        public bool wasCanceled { get; internal set; }
        public TouchScreenKeyboardType type { get; private set; }

        public static TouchScreenKeyboard Open(string text) { return new TouchScreenKeyboard(text, TouchScreenKeyboardType.Default); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return new TouchScreenKeyboard(text, keyboardType); }
        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
        {
            return new TouchScreenKeyboard(text, keyboardType);
        }

        // For the stand-in's input: finishes the keyboard with this text (or cancels it).
        internal void Finish(string finalText, bool canceled)
        {
            if (finalText != null) text = finalText;
            wasCanceled = canceled;
            done = true;
            active = false;
        }
    }
}
