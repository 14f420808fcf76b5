// Stand-in for the game's ability-screen SE ids SEType (own code, written from the game's callers).
/// <summary>Ability screen SE ids. The values are not known; numbered in order.</summary>
public enum SEType
{
	PUSH_PLUS = 1,
	SET_ABI,
	PAGE_NEXT,
}
