// Stand-in for Unity's Input, Touch, AccelerationEvent and Screen (own code, written from the game's callers).
// Input is driven by the player's `touch` command: one press at the screen centre (down one frame, up the next).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        internal int id;
        internal Vector2 pos, delta;
        internal TouchPhase ph;
        public int fingerId { get { return id; } }
        public Vector2 position { get { return pos; } }
        public Vector2 deltaPosition { get { return delta; } }
        public float deltaTime { get { return Time.deltaTime; } }
        public int tapCount { get { return 1; } }
        public TouchPhase phase { get { return ph; } }
    }

    public struct AccelerationEvent
    {
        public Vector3 acceleration { get { return new Vector3(0f, -1f, 0f); } }
        public float deltaTime { get { return Time.deltaTime; } }
    }

    public static class Input
    {
        // 0 = none, 1 = pressed this frame, 2 = released this frame
        internal static int touchState;
        internal static Vector2 touchPos = new Vector2(320f, 568f);
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return new Vector3(touchPos.x, touchPos.y, 0f); } }
        public static int touchCount { get { return touchState == 1 ? 1 : 0; } }
        public static Touch[] touches { get { return touchState == 1 ? new[] { CurrentTouch() } : new Touch[0]; } }
        /// <summary>
        /// GetTouch ignores its index and always returns the single touch, whose phase is Ended
        /// unless it was pressed this frame, while Unity throws for an index outside touchCount.
        /// </summary>
        public static Touch GetTouch(int index) { return CurrentTouch(); }
        static Touch CurrentTouch() { return new Touch { id = 0, pos = touchPos, ph = touchState == 1 ? TouchPhase.Began : TouchPhase.Ended }; }
        public static bool touchSupported { get { return true; } }
        public static bool multiTouchEnabled { get; set; }
        public static bool compensateSensors { get; set; }
        public static string inputString { get { return ""; } }
        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }
        public static bool anyKey { get { return touchState == 1 || keysDown.Count > 0; } }
        public static bool anyKeyDown { get { return touchState == 1 || keysDown.Count > 0; } }
        public static Vector3 acceleration { get { return new Vector3(0f, -1f, 0f); } }
        public static AccelerationEvent[] accelerationEvents { get { return new AccelerationEvent[0]; } }
        public static int accelerationEventCount { get { return 0; } }
        public static AccelerationEvent GetAccelerationEvent(int index) { return new AccelerationEvent(); }

        /// <summary>
        /// A press is down for one frame only, so GetMouseButton always matches GetMouseButtonDown,
        /// and the release frame reports no touches where Unity would list an Ended touch.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && touchState == 1; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && touchState == 1; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && touchState == 2; }
        public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        /// <summary>
        /// GetKeyUp and the string-named key, button and axis queries always give false or 0 in
        /// this stub, unlike Unity, which reads real input.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        public static bool GetButtonDown(string name) { return false; }
        public static float GetAxis(string name) { return 0f; }

        // Frame bookkeeping by the player: a pending press becomes "down" for one frame, then "up" for one frame.
        internal static bool pressRequested;
        internal static readonly List<KeyCode> keyRequests = new List<KeyCode>();
        internal static void BeginFrame()
        {
            keysDown.Clear();
            foreach (var k in keyRequests) keysDown.Add(k);
            keyRequests.Clear();
            if (touchState == 1) touchState = 2;
            else if (touchState == 2) touchState = 0;
            if (pressRequested && touchState == 0) { touchState = 1; pressRequested = false; }
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 640;
        public static int height { get; set; } = 1136;
        public static float dpi { get { return 326f; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool fullScreen { get; set; } = true;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }
}
