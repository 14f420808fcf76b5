public class Cue
{
	/// <summary>SE ids; each value is the number in its name.</summary>
	public enum SE
	{
		SE_005 = 5,
		SE_006 = 6,
		SE_007 = 7,
	}

	public enum BGM
	{
		BGM_001 = 1,
	}
}
