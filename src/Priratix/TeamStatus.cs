/*
 * Byte-sized team states with explicit, gapped values from Joinable 1 to Disbanded 90.
 */
namespace Priratix
{
	public enum TeamStatus : byte
	{
		Joinable = 1,
		Full = 9,
		Quest = 14,
		End = 15,
		BattleStart = 20,
		BattleEnd = 21,
		Disbanded = 90
	}
}
