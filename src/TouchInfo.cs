/// <summary>Finger indices for InputManager's touch queries.</summary>
public static class TouchInfo
{
	public const int Finger0 = 0;
	public const int Finger2 = 2;
}
