// Stand-in for PUN 1.x's small types: enums, RoomOptions, TypedLobby, AuthenticationValues (own code, written from the game's callers).

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public enum LobbyType : byte { Default = 0, SqlLobby = 2, AsyncRandomLobby = 3 }

public enum DisconnectCause
{
    ExceptionOnConnect, SecurityExceptionOnConnect, TimeoutDisconnect, InternalReceiveException,
    DisconnectByServer, DisconnectByServerLogic, DisconnectByServerUserLimit, Exception,
    InvalidRegion, MaxCcuReached, InvalidAuthentication, AuthenticationTicketExpired
}

public enum ConnectionState { Disconnected, Connecting, Connected, Disconnecting, InitializingApplication }

public enum PeerState
{
    Uninitialized, PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby,
    Joining, Joined, Leaving, Disconnecting, Disconnected
}


public static class ErrorCode
{
    public const int GameDoesNotExist = 32758;
    public const int NoRandomMatchFound = 32760;
    public const int GameClosed = 32764;
    public const int GameFull = 32765;
    public const int GameIdAlreadyExists = 32766;
}

public class TypedLobby
{
    public string Name;
    public LobbyType Type;
    public static readonly TypedLobby Default = new TypedLobby();
    public TypedLobby() { Name = string.Empty; Type = LobbyType.Default; }
    public TypedLobby(string name, LobbyType type) { Name = name; Type = type; }
    public override string ToString() { return "lobby '" + Name + "'[" + Type + "]"; }
}

public class RoomOptions
{
    public bool isVisible = true;
    public bool isOpen = true;
    public byte maxPlayers;
    public ExitGames.Client.Photon.Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby = new string[0];
    /// <summary>
    /// PUN sends this to the server to decide whether a leaving player's cached events are dropped;
    /// this stub never reads it.
    /// </summary>
    public bool cleanupCacheOnLeave = true;
}

public class AuthenticationValues
{
    public object AuthPostData { get; private set; }
    public string UserId { get; set; }
    public void SetAuthPostData(string stringData) { AuthPostData = string.IsNullOrEmpty(stringData) ? null : stringData; }
}
