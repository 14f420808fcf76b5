using UnityEngine;

/// <summary>
/// Device values sent at registration and take-over. Kept as public static properties: the debug
/// console lists them by reflection.
/// </summary>
public static class SysInfo
{
	public static string deviceModel { get { return SystemInfo.deviceModel; } }

	public static string operatingSystem { get { return SystemInfo.operatingSystem; } }

	public static string deviceUniqueIdentifier { get { return SystemInfo.deviceUniqueIdentifier; } }
}
