using System;

public static class DateConvert
{
	/// <summary>Current time as Unix seconds.</summary>
	public static ulong GetCurrentTimestamp()
	{
		return (ulong)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
}
