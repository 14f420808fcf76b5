// Stand-in for CRI Sofdec2's CriManaPlayer: plain, no movie. Play goes to Playing, and a non-looping movie reaches PlayEnd on the next frame.
using UnityEngine;

public class CriManaPlayer : MonoBehaviour
{
	public enum Status { Stop, Dechead, WaitPrep, Prep, Ready, Playing, PlayEnd, Error }

	public bool loop { get; set; }
	public float volume { get; set; } = 1f;

	private Status current = Status.Stop;
	private bool paused;

	public Status status { get { return current; } }

	public void SetFile(CriFsBinder binder, string moviePath) { }

	public void Play()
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

	public bool IsPaused() { return paused; }

	private void Update()
	{
		if (current == Status.Playing && !paused && !loop) current = Status.PlayEnd;
	}
}
