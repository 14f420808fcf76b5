/*
 * Three server codes in declared order: Develop 0, Staging 1, Release 2.
 */
namespace Priratix
{
	public enum ServerCd
	{
		Develop,
		Staging,
		Release
	}
}
