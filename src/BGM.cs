/// <summary>BGM ids for SoundManager.PlayBGM. The value is not known; numbered in order.</summary>
public static class BGM
{
	public const uint MAIN = 1;
}
