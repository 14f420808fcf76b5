/*
 * Static pass-through to UnityEngine.Time. Each property reads, and where it has a setter writes,
 * the matching Time member, with an int cast on the captureFramerate getter.
 */
using UnityEngine;

public static class TimeManager
{
	public static int captureFramerate{
		get {
			return (int)Time.captureFramerate;
		}
		set  {
			Time.captureFramerate = value;
		}
	}

	public static float deltaTime{
		get {
			return Time.deltaTime;
		}
	}

	public static float fixedDeltaTime{
		get {
			return Time.fixedDeltaTime;
		}
		set {
			Time.fixedDeltaTime = value;
		}
	}

	public static float fixedTime{
		get {
			return Time.fixedTime;
		}
	}

	public static int frameCount{
		get {
			return Time.frameCount;
		}
	}

	public static float maximumDeltaTime{
		get {
			return Time.maximumDeltaTime;
		}
		set {
			Time.maximumDeltaTime = value;
		}
	}

	public static float	realtimeSinceStartup{
		get {
			return Time.realtimeSinceStartup;
		}
	}

	public static float smoothDeltaTime{
		get {
			return Time.smoothDeltaTime;
		}
	}

	public static	float time{
		get {
			return Time.time;
		}
	}

	/// <summary>
	/// Setting this changes Time.timeScale for every script, which scales time and deltaTime. At 0,
	/// scaled time stops while realtimeSinceStartup keeps advancing.
	/// </summary>
	public static	float timeScale{
		get {
			return Time.timeScale;
		}
		set {
			Time.timeScale = value;
		}
	}

	public static float timeSinceLevelLoad{
		get {
			return Time.timeSinceLevelLoad;
		}
	}
}
