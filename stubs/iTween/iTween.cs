// Stand-in for iTween (own code, written from the game's callers): a tween component that really interpolates from Update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic,
		punch
	}

	public enum LoopType { none, loop, pingPong }

	// The argument tables of the tweens alive now (each holds "target", "type", "method" and "id").
	public static List<Hashtable> tweens = new List<Hashtable>();

	private static readonly List<iTween> live = new List<iTween>();

	/// <summary>
	/// An odd number of arguments logs an error and gives an empty table in this stub, where
	/// iTween's Hash returns null, so a caller here goes on with a tween that has no arguments.
	/// </summary>
	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash: an odd number of arguments (each key needs a value)");
			return table;
		}
		for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	// ---- launchers ----

	public static void ValueTo(GameObject target, Hashtable args)
	{
		args = Clean(args);
		// Only 'from' and 'to' are checked in this stub; iTween's ValueTo also refuses to start
		// without an 'onupdate' callback, so a value tween with no receiver runs here but is
		// rejected by iTween.
		if (!args.Contains("from") || !args.Contains("to"))
		{
			Debug.LogError("iTween.ValueTo needs 'from' and 'to'");
			return;
		}
		Launch(target, args, "value", "to");
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "move", "to"); }
	public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, Clean(args), "move", "from"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Clean(args), "move", "by"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "scale", "to"); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, Clean(args), "scale", "from"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "rotate", "to"); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Clean(args), "rotate", "by"); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "color", "to"); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "color", "fade"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Clean(args), "shake", "position"); }
	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Clean(args), "punch", "scale"); }

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		ShakePosition(target, Hash("amount", amount, "time", time));
	}

	// Moves toward the position a little each call (called every frame by the game), no component.
	public static void MoveUpdate(GameObject target, Hashtable args)
	{
		if (target == null) return;
		args = Clean(args);
		Transform t = target.transform;
		bool local = GetBool(args, "islocal", false);
		float time = GetFloat(args, "time", 0.05f);
		Vector3 current = local ? t.localPosition : t.position;
		Vector3 goal = current;
		if (args.Contains("position")) goal = ReadPoint(args["position"], local, current);
		if (args.Contains("x")) goal.x = GetFloat(args, "x", goal.x);
		if (args.Contains("y")) goal.y = GetFloat(args, "y", goal.y);
		if (args.Contains("z")) goal.z = GetFloat(args, "z", goal.z);
		float k = time <= 0f ? 1f : Math.Min(1f, Math.Max(0f, Time.deltaTime / time));
		Vector3 next = Lerp(current, goal, k);
		if (local) t.localPosition = next; else t.position = next;
	}

	// ---- stopping ----

	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween tw in target.GetComponents<iTween>()) tw.TweenDispose();
	}

	// type: "move", "scale", "value"… or type plus method ("moveto", "scalefrom").
	public static void Stop(GameObject target, string type)
	{
		if (target == null) return;
		// A type matches here only when it equals the tween's type or its type plus method, as
		// IsOfType shows; iTween compares the given text with the start of type plus method, so a
		// shorter prefix such as "mo" stops move tweens there but stops nothing here.
		foreach (iTween tw in target.GetComponents<iTween>())
			if (tw.IsOfType(type)) tw.TweenDispose();
	}

	public static void Stop()
	{
		foreach (iTween tw in live.ToArray())
			if (tw != null) tw.TweenDispose();
	}

	public static void StopByName(string name)
	{
		foreach (iTween tw in live.ToArray())
			if (tw != null && tw.args != null && tw.args["name"] as string == name) tw.TweenDispose();
	}

	// ---- the running tween ----

	private Hashtable args;
	private string tweenType;
	private string tweenMethod;
	private float duration;
	private float delayLeft;
	private float elapsed;
	private bool reverse;
	private bool begun;
	private bool finished;
	private bool realTime;
	private float lastRealTime;
	private LoopType loop;
	private Func<float, float> ease;
	private bool local;
	private Transform tr;
	private Material material;

	// start/end values, by kind
	private Vector3 v0, v1;
	private Color c0, c1;
	private Rect r0, r1;
	private float f0, f1;
	private int valueKind; // 0 float, 1 Vector2, 2 Vector3, 3 Color, 4 Rect
	private System.Random shakeRandom;

	private static Hashtable Clean(Hashtable args)
	{
		var clean = new Hashtable();
		if (args == null) return clean;
		foreach (DictionaryEntry e in args)
		{
			string key = e.Key as string;
			clean[key != null ? key.ToLowerInvariant() : e.Key] = e.Value;
		}
		return clean;
	}

	private static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		if (target == null) return;
		args["type"] = type;
		args["method"] = method;
		args["target"] = target;
		args["id"] = Guid.NewGuid().ToString();
		iTween tw = target.AddComponent<iTween>();
		tw.Setup(args, type, method);
		tweens.Insert(0, args);
		live.Add(tw);
		// A "from" tween shows its starting point at once, so the object does not flash at its
		// final place during the delay.
		if (method == "from") { tw.CaptureTargets(); tw.TweenApply(0f); }
	}

	private void Setup(Hashtable a, string type, string method)
	{
		args = a;
		tweenType = type;
		tweenMethod = method;
		tr = transform;
		duration = GetFloat(a, "time", 1f);
		delayLeft = GetFloat(a, "delay", 0f);
		realTime = GetBool(a, "ignoretimescale", false);
		lastRealTime = Time.realtimeSinceStartup;
		loop = ReadLoopType(a["looptype"]);
		ease = Easing.Get(ReadEaseType(a["easetype"]));
		local = GetBool(a, "islocal", type == "scale");
	}

	private bool IsOfType(string type)
	{
		if (string.IsNullOrEmpty(type)) return true;
		type = type.ToLowerInvariant();
		return type == tweenType || type == tweenType + tweenMethod;
	}

	private bool disposed;

	private void TweenDispose()
	{
		if (disposed) return;
		disposed = true;
		finished = true;
		live.Remove(this);
		tweens.Remove(args);
		Destroy(this);
	}

	private void OnDestroy()
	{
		finished = true;
		live.Remove(this);
		tweens.Remove(args);
	}

	private void Update()
	{
		if (finished || args == null) return;
		float dt;
		if (realTime)
		{
			float now = Time.realtimeSinceStartup;
			dt = Math.Max(0f, now - lastRealTime);
			lastRealTime = now;
		}
		else
		{
			dt = Time.deltaTime;
		}

		if (!begun)
		{
			delayLeft -= dt;
			if (delayLeft > 0f) return;
			TweenBegin();
			if (finished) return;
			dt = 0f;
		}

		elapsed += dt;
		if (duration <= 0f || elapsed >= duration)
		{
			TweenApply(reverse ? 0f : 1f);
			TweenCallback("onupdate");
			if (loop == LoopType.none)
			{
				TweenDispose();
				TweenCallback("oncomplete");
				return;
			}
			// A looping tween never completes: it starts over (loop) or turns back (pingPong).
			elapsed = duration > 0f ? elapsed - duration : 0f;
			if (elapsed > duration) elapsed = 0f;
			if (loop == LoopType.pingPong) reverse = !reverse;
			else ResetLoopStart();
			return;
		}

		float p = elapsed / duration;
		TweenApply(reverse ? 1f - p : p);
		TweenCallback("onupdate");
	}

	private void TweenBegin()
	{
		begun = true;
		// A new tween replaces a running one of the same kind on this object (values run side by side).
		if (tweenType != "value")
		{
			foreach (iTween other in GetComponents<iTween>())
			{
				if (other != this && other.begun && !other.finished
					&& other.tweenType == tweenType && other.tweenMethod == tweenMethod)
					other.TweenDispose();
			}
		}
		if (tweenMethod != "from") CaptureTargets();
		if (args.Contains("speed"))
		{
			float speed = GetFloat(args, "speed", 0f);
			if (speed > 0f) duration = TweenDistance() / speed;
		}
		TweenCallback("onstart");
	}

	private void ResetLoopStart()
	{
		if (tweenType == "shake" || tweenType == "punch") return;
		TweenApply(0f);
	}

	// Reads the start and end values; called when the tween starts ("from": when launched).
	private void CaptureTargets()
	{
		switch (tweenType)
		{
			case "value":
				CaptureValue();
				break;
			case "move":
			{
				Vector3 current = local ? tr.localPosition : tr.position;
				Vector3 other = current;
				if (tweenMethod == "by")
				{
					other = Add(current, ReadAmount(Vector3.zero));
				}
				else
				{
					if (args.Contains("position")) other = ReadPoint(args["position"], local, current);
					other = ReadXYZ(other);
				}
				SetEnds(current, other);
				break;
			}
			case "scale":
			{
				Vector3 current = tr.localScale;
				Vector3 other = current;
				if (args.Contains("scale"))
				{
					object s = args["scale"];
					other = s is Transform st ? st.localScale : ToVector3(s, current);
				}
				other = ReadXYZ(other);
				SetEnds(current, other);
				break;
			}
			case "rotate":
			{
				Vector3 current = local ? tr.localEulerAngles : tr.eulerAngles;
				Vector3 other;
				if (tweenMethod == "by")
				{
					Vector3 turns = ReadAmount(Vector3.zero);
					other = new Vector3(current.x + turns.x * 360f, current.y + turns.y * 360f, current.z + turns.z * 360f);
					v0 = current; v1 = other;
				}
				else
				{
					other = current;
					if (args.Contains("rotation"))
					{
						object r = args["rotation"];
						other = r is Transform rt ? (local ? rt.localEulerAngles : rt.eulerAngles) : ToVector3(r, current);
					}
					other = ReadXYZ(other);
					// Shortest way round for each axis.
					v0 = current;
					v1 = new Vector3(current.x + AngleDelta(current.x, other.x), current.y + AngleDelta(current.y, other.y), current.z + AngleDelta(current.z, other.z));
				}
				break;
			}
			case "color":
			{
				// Only this object's own Renderer is read and changed in this stub; iTween's
				// ColorTo and FadeTo also tween the child objects unless "includechildren" is
				// false, so children keep their colour here.
				Renderer renderer = GetComponent<Renderer>();
				material = renderer != null ? renderer.material : null;
				Color current = material != null ? material.color : new Color(1f, 1f, 1f, 1f);
				Color other = current;
				if (tweenMethod == "fade")
				{
					other.a = GetFloat(args, "alpha", GetFloat(args, "amount", 0f));
				}
				else
				{
					if (args["color"] is Color col) other = col;
					other.r = GetFloat(args, "r", other.r);
					other.g = GetFloat(args, "g", other.g);
					other.b = GetFloat(args, "b", other.b);
					other.a = GetFloat(args, "a", other.a);
				}
				c0 = current; c1 = other;
				break;
			}
			case "shake":
				local = GetBool(args, "islocal", false);
				v0 = local ? tr.localPosition : tr.position;
				v1 = ReadAmount(Vector3.zero);
				shakeRandom = new System.Random();
				break;
			case "punch":
				v0 = tr.localScale;
				v1 = ReadAmount(Vector3.zero);
				break;
		}
	}

	// "to" runs current → target; "from" runs target → current.
	private void SetEnds(Vector3 current, Vector3 other)
	{
		if (tweenMethod == "from") { v0 = other; v1 = current; }
		else { v0 = current; v1 = other; }
	}

	private void CaptureValue()
	{
		object from = args["from"], to = args["to"];
		if (from is Color cf) { valueKind = 3; c0 = cf; c1 = to is Color ct ? ct : cf; }
		else if (from is Rect rf) { valueKind = 4; r0 = rf; r1 = to is Rect rt ? rt : rf; }
		else if (from is Vector3 vf3) { valueKind = 2; v0 = vf3; v1 = ToVector3(to, vf3); }
		else if (from is Vector2 vf2) { valueKind = 1; v0 = vf2; v1 = ToVector3(to, vf2); }
		else { valueKind = 0; f0 = ToFloat(from, 0f); f1 = ToFloat(to, f0); }
	}

	private float TweenDistance()
	{
		switch (tweenType)
		{
			case "value":
				switch (valueKind)
				{
					case 0: return Math.Abs(f1 - f0);
					case 3: return Length(c1.r - c0.r, c1.g - c0.g, c1.b - c0.b, c1.a - c0.a);
					case 4: return Length(r1.x - r0.x, r1.y - r0.y, r1.width - r0.width, r1.height - r0.height);
					default: return Length(v1.x - v0.x, v1.y - v0.y, v1.z - v0.z, 0f);
				}
			case "color":
				return Length(c1.r - c0.r, c1.g - c0.g, c1.b - c0.b, c1.a - c0.a);
			default:
				return Length(v1.x - v0.x, v1.y - v0.y, v1.z - v0.z, 0f);
		}
	}

	// p: the raw share of the way (0 start, 1 end); easing is applied here.
	private object currentValue;

	private void TweenApply(float p)
	{
		if (tr == null) return;
		float e = (tweenType == "shake" || tweenType == "punch") ? p : (p <= 0f ? 0f : p >= 1f ? 1f : ease(p));
		switch (tweenType)
		{
			case "value":
				switch (valueKind)
				{
					case 0: currentValue = f0 + (f1 - f0) * e; break;
					case 1: currentValue = new Vector2(v0.x + (v1.x - v0.x) * e, v0.y + (v1.y - v0.y) * e); break;
					case 2: currentValue = Lerp(v0, v1, e); break;
					case 3: currentValue = LerpColor(c0, c1, e); break;
					case 4: currentValue = new Rect(r0.x + (r1.x - r0.x) * e, r0.y + (r1.y - r0.y) * e, r0.width + (r1.width - r0.width) * e, r0.height + (r1.height - r0.height) * e); break;
				}
				break;
			case "move":
				if (local) tr.localPosition = Lerp(v0, v1, e); else tr.position = Lerp(v0, v1, e);
				break;
			case "scale":
				tr.localScale = Lerp(v0, v1, e);
				break;
			case "rotate":
				if (local) tr.localEulerAngles = Lerp(v0, v1, e); else tr.eulerAngles = Lerp(v0, v1, e);
				break;
			case "color":
				if (material != null) material.color = LerpColor(c0, c1, e);
				break;
			case "shake":
			{
				Vector3 pos = v0;
				if (p < 1f)
				{
					float k = 1f - p;
					pos = new Vector3(v0.x + Rand() * v1.x * k, v0.y + Rand() * v1.y * k, v0.z + Rand() * v1.z * k);
				}
				if (local) tr.localPosition = pos; else tr.position = pos;
				break;
			}
			case "punch":
			{
				float k = Easing.Punch(p);
				tr.localScale = new Vector3(v0.x + v1.x * k, v0.y + v1.y * k, v0.z + v1.z * k);
				break;
			}
		}
	}

	private float Rand() { return (float)(shakeRandom.NextDouble() * 2.0 - 1.0); }

	// Sends "onstart" / "onupdate" / "oncomplete" by method name to "<name>target" or else to this object.
	private void TweenCallback(string key)
	{
		string method = args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = args[key + "target"] as GameObject;
		if (ReferenceEquals(target, null)) target = gameObject;
		if (target == null) return;
		object value = (key == "onupdate" && tweenType == "value") ? currentValue : args[key + "params"];
		if (value != null) target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	// ---- reading arguments ----

	private Vector3 ReadXYZ(Vector3 v)
	{
		if (args.Contains("x")) v.x = GetFloat(args, "x", v.x);
		if (args.Contains("y")) v.y = GetFloat(args, "y", v.y);
		if (args.Contains("z")) v.z = GetFloat(args, "z", v.z);
		return v;
	}

	private Vector3 ReadAmount(Vector3 v)
	{
		if (args.Contains("amount")) v = ToVector3(args["amount"], v);
		return ReadXYZ(v);
	}

	private static Vector3 ReadPoint(object value, bool local, Vector3 fallback)
	{
		if (value is Transform t) return local ? t.localPosition : t.position;
		return ToVector3(value, fallback);
	}

	private static Vector3 ToVector3(object value, Vector3 fallback)
	{
		if (value is Vector3 v3) return v3;
		if (value is Vector2 v2) return new Vector3(v2.x, v2.y, fallback.z);
		return fallback;
	}

	private static float ToFloat(object value, float fallback)
	{
		if (value == null) return fallback;
		try { return Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture); }
		catch (Exception) { return fallback; }
	}

	private static float GetFloat(Hashtable a, string key, float fallback) { return ToFloat(a[key], fallback); }

	private static bool GetBool(Hashtable a, string key, bool fallback)
	{
		object v = a[key];
		if (v is bool b) return b;
		if (v is string s && bool.TryParse(s, out bool parsed)) return parsed;
		return fallback;
	}

	private static EaseType ReadEaseType(object value)
	{
		if (value is EaseType et) return et;
		if (value is string s && Enum.TryParse(s, true, out EaseType parsed)) return parsed;
		return EaseType.easeOutExpo;
	}

	private static LoopType ReadLoopType(object value)
	{
		if (value is LoopType lt) return lt;
		if (value is string s && Enum.TryParse(s, true, out LoopType parsed)) return parsed;
		return LoopType.none;
	}

	// ---- small maths ----

	private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
	{
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}

	private static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

	private static Color LerpColor(Color a, Color b, float t)
	{
		return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
	}

	private static float Length(float a, float b, float c, float d) { return (float)Math.Sqrt(a * a + b * b + c * c + d * d); }

	private static float AngleDelta(float from, float to)
	{
		float d = (to - from) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}
}
