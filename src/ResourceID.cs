/// <summary>SE ids; each value is the number in its name.</summary>
public static class ResourceID
{
	public const uint SE_DEVICE_0005 = 5;
	public const uint SE_DEVICE_0006 = 6;
}
