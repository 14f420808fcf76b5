namespace RaldeZa
{
	/// <summary>SE ids; each value is the number in its name ("se_0005" …).</summary>
	public static class SE
	{
		public const uint SE_005_OK = 5;
		public const uint SE_006_Cancel = 6;
		public const uint SE_007_Cancel = 7;
	}
}
