// Stand-in for UnityEngine.Random (own code, written from the game's callers).
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        private static int s_seed = Environment.TickCount;
        /// <summary>
        /// Draws from System.Random seeded with s_seed, so a given seed yields a different sequence
        /// of numbers than Unity's own generator.
        /// </summary>
        private static System.Random s_rng = new System.Random(s_seed);

        public static int seed
        {
            get { return s_seed; }
            set { s_seed = value; s_rng = new System.Random(value); }
        }

        public static void InitState(int seed) { Random.seed = seed; }

        // A float in [0, 1], both ends included, as Unity's.
        public static float value { get { return s_rng.Next(0, 0x1000001) / (float)0x1000000; } }

        public static float Range(float min, float max) { return min + (max - min) * value; }

        // min included, max excluded; min when they are equal; (max, min] when max < min.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max > min) return (int)(min + s_rng.NextInt64((long)max - min));
            return (int)(max + 1 + s_rng.NextInt64((long)min - max));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = s_rng.NextDouble() * Math.PI * 2.0, r = Math.Sqrt(s_rng.NextDouble());
                return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = s_rng.NextDouble() * 2.0 - 1.0, a = s_rng.NextDouble() * Math.PI * 2.0, r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r), (float)z);
            }
        }

        public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(s_rng.NextDouble(), 1.0 / 3.0); } }

        public static Quaternion rotation
        {
            get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
        }
    }
}
