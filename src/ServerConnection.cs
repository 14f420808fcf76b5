/// <summary>
/// Three server connection targets, valued 0 to 2 in declared order.
/// </summary>
public enum ServerConnection
{
	MasterServer,
	GameServer,
	NameServer
}
