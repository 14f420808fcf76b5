/*
 * Room property with a single member, team_status_cd, whose value is 0.
 */
namespace Priratix
{
	public enum RoomProperties
	{
		team_status_cd
	}
}
