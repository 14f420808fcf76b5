public class MenuSound
{
	/// <summary>Menu SE and BGM ids. The values are not known; numbered in order.</summary>
	public enum Sound
	{
		BGM_RESULT_DRAW = 1,
		CONFIRM,
		GUARDIAN_DETAIL,
		BACK,
		OTHER_MENU,
		MENU,
	}
}
