// Stand-in for iTween's easing curves (own code: the standard Penner curves, each mapping 0..1 to 0..1).
using System;

public partial class iTween
{
	private static class Easing
	{
		private const float Pi = (float)Math.PI;

		private static float Pow(float x, float y) { return (float)Math.Pow(x, y); }
		private static float Sin(float x) { return (float)Math.Sin(x); }
		private static float Cos(float x) { return (float)Math.Cos(x); }
		private static float Sqrt(float x) { return (float)Math.Sqrt(Math.Max(0f, x)); }

		/// <summary>
		/// Each curve here takes only the share of time and returns the eased share, which
		/// TweenApply then lerps between its stored ends; iTween's own easing functions take a
		/// start, an end and a value and return the blended value themselves.
		/// </summary>
		public static Func<float, float> Get(EaseType type)
		{
			switch (type)
			{
				case EaseType.linear: return t => t;
				case EaseType.easeInQuad: return t => t * t;
				case EaseType.easeOutQuad: return t => 1f - (1f - t) * (1f - t);
				case EaseType.easeInOutQuad: return t => t < 0.5f ? 2f * t * t : 1f - Pow(-2f * t + 2f, 2f) / 2f;
				case EaseType.easeInCubic: return t => t * t * t;
				case EaseType.easeOutCubic: return t => 1f - Pow(1f - t, 3f);
				case EaseType.easeInOutCubic: return t => t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3f) / 2f;
				case EaseType.easeInQuart: return t => Pow(t, 4f);
				case EaseType.easeOutQuart: return t => 1f - Pow(1f - t, 4f);
				case EaseType.easeInOutQuart: return t => t < 0.5f ? 8f * Pow(t, 4f) : 1f - Pow(-2f * t + 2f, 4f) / 2f;
				case EaseType.easeInQuint: return t => Pow(t, 5f);
				case EaseType.easeOutQuint: return t => 1f - Pow(1f - t, 5f);
				case EaseType.easeInOutQuint: return t => t < 0.5f ? 16f * Pow(t, 5f) : 1f - Pow(-2f * t + 2f, 5f) / 2f;
				case EaseType.easeInSine: return t => 1f - Cos(t * Pi / 2f);
				case EaseType.easeOutSine: return t => Sin(t * Pi / 2f);
				case EaseType.easeInOutSine: return t => -(Cos(Pi * t) - 1f) / 2f;
				case EaseType.easeInExpo: return t => t <= 0f ? 0f : Pow(2f, 10f * t - 10f);
				case EaseType.easeOutExpo: return t => t >= 1f ? 1f : 1f - Pow(2f, -10f * t);
				case EaseType.easeInOutExpo:
					return t => t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
				case EaseType.easeInCirc: return t => 1f - Sqrt(1f - t * t);
				case EaseType.easeOutCirc: return t => Sqrt(1f - (t - 1f) * (t - 1f));
				case EaseType.easeInOutCirc:
					return t => t < 0.5f ? (1f - Sqrt(1f - 4f * t * t)) / 2f : (Sqrt(1f - Pow(-2f * t + 2f, 2f)) + 1f) / 2f;
				case EaseType.spring: return Spring;
				case EaseType.easeInBounce: return t => 1f - BounceOut(1f - t);
				case EaseType.easeOutBounce: return BounceOut;
				case EaseType.easeInOutBounce: return t => t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
				case EaseType.easeInBack: return t => 2.70158f * t * t * t - 1.70158f * t * t;
				case EaseType.easeOutBack: return t => 1f + 2.70158f * Pow(t - 1f, 3f) + 1.70158f * Pow(t - 1f, 2f);
				case EaseType.easeInOutBack:
				{
					const float c2 = 1.70158f * 1.525f;
					return t => t < 0.5f
						? (Pow(2f * t, 2f) * ((c2 + 1f) * 2f * t - c2)) / 2f
						: (Pow(2f * t - 2f, 2f) * ((c2 + 1f) * (t * 2f - 2f) + c2) + 2f) / 2f;
				}
				case EaseType.easeInElastic:
					return t => t <= 0f ? 0f : t >= 1f ? 1f : -Pow(2f, 10f * t - 10f) * Sin((10f * t - 10.75f) * (2f * Pi / 3f));
				case EaseType.easeOutElastic:
					return t => t <= 0f ? 0f : t >= 1f ? 1f : Pow(2f, -10f * t) * Sin((10f * t - 0.75f) * (2f * Pi / 3f)) + 1f;
				case EaseType.easeInOutElastic:
				{
					const float c5 = 2f * (float)Math.PI / 4.5f;
					return t => t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f
						? -(Pow(2f, 20f * t - 10f) * Sin((20f * t - 11.125f) * c5)) / 2f
						: Pow(2f, -20f * t + 10f) * Sin((20f * t - 11.125f) * c5) / 2f + 1f;
				}
				case EaseType.punch: return Punch;
				default: return t => t >= 1f ? 1f : 1f - Pow(2f, -10f * t);
			}
		}

		private static float BounceOut(float t)
		{
			const float n = 7.5625f, d = 2.75f;
			if (t < 1f / d) return n * t * t;
			if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
			if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
			t -= 2.625f / d;
			return n * t * t + 0.984375f;
		}

		// Overshoots and settles: a damped sine added to the straight line.
		private static float Spring(float t)
		{
			t = Math.Min(1f, Math.Max(0f, t));
			return (Sin(t * Pi * (0.2f + 2.5f * t * t * t)) * Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
		}

		// Kicks out and swings back to 0 (for punch tweens: the offset share at time t).
		public static float Punch(float t)
		{
			if (t <= 0f || t >= 1f) return 0f;
			const float period = 0.3f;
			return Pow(2f, -10f * t) * Sin(t * 2f * Pi / period);
		}
	}
}
