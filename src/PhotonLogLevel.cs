/// <summary>
/// Three logging levels valued 0 to 2, with ErrorsOnly as the zero default.
/// </summary>
public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full
}
