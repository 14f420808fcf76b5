// Stand-in for the game's finger indices TouchInfo (own code, written from the game's callers).
/// <summary>Finger indices for InputManager's touch queries.</summary>
public static class TouchInfo
{
	public const int Finger0 = 0;
	public const int Finger2 = 2;
}
