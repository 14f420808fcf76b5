// Stand-in for the game's BGM ids BGMID (own code, written from the game's callers).
/// <summary>BGM ids. The value is not known; numbered in order.</summary>
public enum BGMID
{
	Multi = 1,
}
