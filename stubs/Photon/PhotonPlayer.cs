// Stand-in for PUN 1.x's PhotonPlayer, RoomInfo and Room, held in this process only (own code, written from the game's callers).
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer
{
    public int ID { get; internal set; }
    public readonly bool isLocal;
    private string nameField = string.Empty;
    public string name { get { return nameField; } set { nameField = value ?? string.Empty; } }
    public Hashtable customProperties { get; set; }

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        ID = actorID;
        this.name = name;
        customProperties = new Hashtable();
    }

    public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        if (customProperties == null) customProperties = new Hashtable();
        Hashtable changed = PhotonNetwork.Merge(customProperties, propertiesToSet);
        PhotonNetwork.SendMonoMessage("OnPhotonPlayerPropertiesChanged", new object[] { this, changed });
    }

    public static PhotonPlayer Find(int ID)
    {
        foreach (var p in PhotonNetwork.playerList) if (p.ID == ID) return p;
        return null;
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'{2}", ID, name, isMasterClient ? "(master)" : "");
    }
}

public class RoomInfo
{
    protected string nameField;
    protected byte maxPlayersField;
    protected bool openField = true;
    protected bool visibleField = true;
    protected int playerCountField;
    protected Hashtable customPropertiesField = new Hashtable();

    public string name { get { return nameField; } }
    public int playerCount { get { return CountPlayers(); } }
    public byte maxPlayers { get { return maxPlayersField; } }
    public bool open { get { return openField; } }
    public bool visible { get { return visibleField; } }
    public Hashtable customProperties { get { return customPropertiesField; } }

    protected RoomInfo(string roomName) { nameField = roomName; }

    internal RoomInfo(Room source)
    {
        nameField = source.name;
        maxPlayersField = (byte)source.maxPlayers;
        openField = source.open;
        visibleField = source.visible;
        playerCountField = source.playerCount;
        customPropertiesField = PhotonNetwork.CopyOf(source.customProperties);
    }

    protected virtual int CountPlayers() { return playerCountField; }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", name, visible ? "visible" : "hidden", open ? "open" : "closed", maxPlayers, playerCount);
    }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterClientId;
    internal int nextActorId = 1;
    internal TypedLobby lobby;

    public string[] propertiesListedInLobby { get; private set; }

    internal Room(string roomName, RoomOptions options, TypedLobby typedLobby) : base(roomName)
    {
        options = options ?? new RoomOptions();
        maxPlayersField = options.maxPlayers;
        openField = options.isOpen;
        visibleField = options.isVisible;
        propertiesListedInLobby = options.customRoomPropertiesForLobby ?? new string[0];
        if (options.customRoomProperties != null) PhotonNetwork.Merge(customPropertiesField, options.customRoomProperties);
        lobby = typedLobby ?? TypedLobby.Default;
    }

    protected override int CountPlayers() { return players.Count; }

    public new string name { get { return nameField; } }
    /// <summary>
    /// Setting maxPlayers, open or visible only changes the local field, with no callback. In PUN
    /// these setters also send the change to the server, so other clients and the lobby list see
    /// it.
    /// </summary>
    public new int maxPlayers { get { return maxPlayersField; } set { maxPlayersField = (byte)value; } }
    public new bool open { get { return openField; } set { openField = value; } }
    public new bool visible { get { return visibleField; } set { visibleField = value; } }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null) return;
        Hashtable changed = PhotonNetwork.Merge(customPropertiesField, propertiesToSet);
        PhotonNetwork.SendMonoMessage("OnPhotonCustomRoomPropertiesChanged", changed);
    }

    public void SetPropertiesListedInLobby(string[] propsListedInLobby)
    {
        propertiesListedInLobby = propsListedInLobby ?? new string[0];
    }
}
