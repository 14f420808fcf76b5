/// <summary>Ability screen SE ids. The values are not known; numbered in order.</summary>
public enum SEType
{
	PUSH_PLUS = 1,
	SET_ABI,
	PAGE_NEXT,
}
