public class SoundDataName
{
	/// <summary>SE ids; each value is the number in its name.</summary>
	public static class SE
	{
		public const uint SE_006 = 6;
		public const uint SE_007 = 7;
		public const uint SE_011 = 11;
		public const uint SE_038 = 38;
	}
}
