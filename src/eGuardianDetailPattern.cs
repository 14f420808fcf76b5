/// <summary>
/// Two guardian detail patterns: Init at 0 and Now at 1.
/// </summary>
public enum eGuardianDetailPattern
{
	Init,
	Now
}
