/// <summary>
/// One group of console commands. DebugManager hands every typed line, split into words, to
/// OnMessage; a group returns true when it handled the line.
/// </summary>
public abstract class DebugCommandBase
{
	public abstract string GetName();

	public abstract void UpDate(float fDeltaTime);

	public abstract void OnGui();

	public abstract bool OnMessage(string[] args);
}
