/// <summary>
/// Four view synchronization modes valued 0 to 3, with Off as the zero default.
/// </summary>
public enum ViewSynchronization
{
	Off,
	ReliableDeltaCompressed,
	Unreliable,
	UnreliableOnChange
}
