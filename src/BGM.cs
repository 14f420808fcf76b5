// Stand-in for the game's BGM id holder BGM (own code, written from the game's callers).
/// <summary>BGM ids for SoundManager.PlayBGM. The value is not known; numbered in order.</summary>
public static class BGM
{
	public const uint MAIN = 1;
}
