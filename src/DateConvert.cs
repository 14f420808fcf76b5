// Stand-in for the game's date helper DateConvert (own code, written from the game's callers).
using System;

public static class DateConvert
{
	/// <summary>Current time as Unix seconds.</summary>
	public static ulong GetCurrentTimestamp()
	{
		return (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
}
