// Stand-in for Unity's Time (own code, written from the game's callers).
namespace UnityEngine
{
    public static class Time
    {
        internal static float _time, _unscaled, _delta, _unscaledDelta, _smooth, _levelLoadTime;
        internal static int _frame;
        private static float _scale = 1f;
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        public static float time { get { return _time; } }
        public static float deltaTime { get { return _delta; } }
        public static float unscaledTime { get { return _unscaled; } }
        public static float unscaledDeltaTime { get { return _unscaledDelta; } }
        public static float smoothDeltaTime { get { return _smooth; } }
        public static float timeScale { get { return _scale; } set { _scale = value < 0f ? 0f : value; } }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// This is the same value as time, unlike Unity, whose fixedTime advances in fixedDeltaTime
        /// steps.
        /// </summary>
        public static float fixedTime { get { return _time; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float timeSinceLevelLoad { get { return _time - _levelLoadTime; } }
        public static int frameCount { get { return _frame; } }
        public static int captureFramerate { get; set; }

        // Advances the clocks by the real elapsed time (called once per frame by the player).
        internal static void Advance(float realDelta)
        {
            _frame++;
            float d = realDelta;
            if (captureFramerate > 0) d = 1f / captureFramerate;
            if (d > maximumDeltaTime) d = maximumDeltaTime;
            _unscaledDelta = d;
            _unscaled += d;
            _delta = d * _scale;
            _time += _delta;
            _smooth = _smooth == 0f ? _delta : _smooth * 0.8f + _delta * 0.2f;
        }
    }
}
