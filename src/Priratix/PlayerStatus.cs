/*
 * Byte-sized player states: WaveStart 1, Wave 2, WaveEnd 3, then Wait jumps to 10.
 */
namespace Priratix
{
	public enum PlayerStatus : byte
	{
		WaveStart = 1,
		Wave,
		WaveEnd,
		Wait = 10
	}
}
