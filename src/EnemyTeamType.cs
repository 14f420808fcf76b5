/// <summary>Kind of an enemy team of a quest step; set by the client, not read from the server.</summary>
public enum EnemyTeamType
{
	Zako,
	Boss,
	Rare,
}
