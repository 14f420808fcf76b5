/// <summary>SE ids passed straight to SoundManager.PlaySE. The values are not known; numbered in order.</summary>
public static class SEID
{
	public const uint BUTTON_EXIT = 1;
	public const uint PUSH1 = 2;
	public const uint PUSH2 = 3;
	public const uint BUZZER = 4;
	public const uint TAP = 5;
}
