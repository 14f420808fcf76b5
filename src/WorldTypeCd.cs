/// <summary>
/// Byte-sized world type: None 0, single kinds 1 to 2, multi kinds 3 to 4.
/// </summary>
public enum WorldTypeCd : byte
{
	None,
	SingleNormal,
	SingleEvent,
	MultiNormal,
	MultiEvent
}
