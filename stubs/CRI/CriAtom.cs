// Stand-in for CRI ADX2 (CriAtom, CriAtomEx, CriAtomSource): plain, no sound. The game keeps it off (Application.HasProLicense() is false).
using UnityEngine;

public class CriAtom : MonoBehaviour
{
	public static void AddCueSheet(string name, string acbFile, string awbFile, CriFsBinder binder) { }
	public static void RemoveCueSheet(string name) { }
}

public static class CriAtomEx
{
	public static void RegisterAcf(CriFsBinder binder, string acfPath) { }
	public static void UnregisterAcf() { }
}

// Play goes to Playing, and a non-looping cue reaches PlayEnd on the next frame.
public class CriAtomSource : MonoBehaviour
{
	public enum Status { Stop, Prep, Playing, PlayEnd, Error }

	public string cueSheet { get; set; }
	public float volume { get; set; } = 1f;
	public float pitch { get; set; }
	public bool loop { get; set; }

	private Status current = Status.Stop;
	private bool paused;

	public Status status { get { return current; } }

	public void Play(string cueName)
	{
		paused = false;
		current = Status.Playing;
	}

	public void Stop()
	{
		paused = false;
		current = Status.Stop;
	}

	public void Pause(bool sw) { paused = sw; }

	private void Update()
	{
		if (current == Status.Playing && !paused && !loop) current = Status.PlayEnd;
	}
}
