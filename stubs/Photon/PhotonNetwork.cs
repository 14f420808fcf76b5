// Stand-in for PUN 1.x's PhotonNetwork: no network, rooms live in this process, callbacks go by name to every active MonoBehaviour on a later frame (own code, written from the game's callers).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
    private static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    private static readonly Queue<Action> pending = new Queue<Action>();
    private static readonly List<GameObject> instantiated = new List<GameObject>();
    private static readonly Stopwatch clock = Stopwatch.StartNew();
    private static PeerState state = PeerState.PeerCreated;
    private static PhotonHandler handler;
    private static bool offline;

    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1, string.Empty);
    public static Room room { get; private set; }
    public static TypedLobby lobby { get; set; } = TypedLobby.Default;
    public static string gameVersion { get; set; }
    public static AuthenticationValues AuthValues { get; set; }
    public static bool autoJoinLobby { get; set; } = true;
    public static bool automaticallySyncScene { get; set; }
    public static bool autoCleanUpPlayerObjects { get; set; } = true;
    /// <summary>
    /// Nothing in this stub reads sendRate, whereas PUN uses it to set how often outgoing packages
    /// are sent.
    /// </summary>
    public static int sendRate { get; set; } = 20;
    public static int sendRateOnSerialize { get; set; } = 10;
    public static PhotonLogLevel logLevel { get; set; } = PhotonLogLevel.ErrorsOnly;

    public static PeerState connectionStateDetailed { get { return state; } }
    public static ConnectionState connectionState
    {
        get
        {
            if (offline) return ConnectionState.Connected;
            switch (state)
            {
                case PeerState.PeerCreated: case PeerState.Uninitialized: case PeerState.Disconnected: return ConnectionState.Disconnected;
                case PeerState.ConnectingToMasterserver: return ConnectionState.Connecting;
                case PeerState.Disconnecting: return ConnectionState.Disconnecting;
                default: return ConnectionState.Connected;
            }
        }
    }
    public static bool connected { get { return connectionState == ConnectionState.Connected; } }
    public static bool connecting { get { return state == PeerState.ConnectingToMasterserver; } }
    public static bool insideLobby { get { return state == PeerState.JoinedLobby; } }
    public static bool inRoom { get { return room != null && state == PeerState.Joined; } }
    public static bool isMasterClient { get { return offline || (room != null && masterClient == player); } }
    public static PhotonPlayer masterClient
    {
        get { return room == null ? null : room.players.Find(p => p.ID == room.masterClientId); }
    }
    public static PhotonPlayer[] playerList { get { return room == null ? new[] { player } : room.players.ToArray(); } }
    public static PhotonPlayer[] otherPlayers { get { return room == null ? new PhotonPlayer[0] : room.players.FindAll(p => !p.isLocal).ToArray(); } }
    public static string playerName { get { return player.name; } set { player.name = value; } }
    /// <summary>
    /// These are seconds since this class first loaded, taken from a local Stopwatch. PUN's time is
    /// the server timestamp, shared by every client in a room.
    /// </summary>
    public static double time { get { return clock.Elapsed.TotalSeconds; } }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline) return;
            if (value && connected) { Debug.LogError("PhotonNetwork: disconnect before switching to offlineMode."); return; }
            offline = value;
            if (offline) { state = PeerState.ConnectedToMaster; SendMonoMessage("OnConnectedToMaster"); }
            else { LeaveRoomNow(false); state = PeerState.Disconnected; }
        }
    }

    // ---- connection ----
    public static bool ConnectUsingSettings(string gameVersion) { return Connect(gameVersion); }
    public static bool ConnectToBestCloudServer(string gameVersion) { return Connect(gameVersion); }
    public static bool ConnectToMaster(string masterServerAddress, int port, string appID, string gameVersion) { return Connect(gameVersion); }

    // No address is contacted: the "master server" is this process.
    private static bool Connect(string version)
    {
        if (connected || connecting) { Debug.LogWarning("PhotonNetwork: connect called while connected or connecting."); return false; }
        offline = false;
        gameVersion = version;
        state = PeerState.ConnectingToMasterserver;
        Enqueue(() =>
        {
            if (state != PeerState.ConnectingToMasterserver) return;
            state = PeerState.ConnectedToMaster;
            Call("OnConnectedToPhoton");
            AfterMaster();
        });
        return true;
    }

    private static void AfterMaster()
    {
        if (autoJoinLobby) { state = PeerState.JoinedLobby; Call("OnJoinedLobby"); Call("OnReceivedRoomListUpdate"); }
        else Call("OnConnectedToMaster");
    }

    public static void Disconnect()
    {
        if (offline) { offlineMode = false; Enqueue(() => Call("OnDisconnectedFromPhoton")); return; }
        if (state == PeerState.PeerCreated || state == PeerState.Disconnected || state == PeerState.Disconnecting) return;
        state = PeerState.Disconnecting;
        Enqueue(() =>
        {
            LeaveRoomNow(false);
            state = PeerState.Disconnected;
            Call("OnDisconnectedFromPhoton");
        });
    }

    // The network drops (an outside event: the player's `tap PhotonHandler.LoseConnection`). As PUN does, the room is
    // gone and OnConnectionFail comes before OnDisconnectedFromPhoton.
    internal static void LoseConnection()
    {
        if (!connected) return;
        LeaveRoomNow(false);
        state = PeerState.Disconnected;
        Call("OnConnectionFail", DisconnectCause.TimeoutDisconnect);
        Call("OnDisconnectedFromPhoton");
    }

    // ---- lobby ----
    public static bool JoinLobby() { return JoinLobby(null); }
    public static bool JoinLobby(TypedLobby typedLobby)
    {
        if (state != PeerState.ConnectedToMaster && state != PeerState.JoinedLobby) { Debug.LogError("PhotonNetwork: JoinLobby needs a connection to the master server (state " + state + ")."); return false; }
        lobby = typedLobby ?? TypedLobby.Default;
        Enqueue(() =>
        {
            if (state != PeerState.ConnectedToMaster && state != PeerState.JoinedLobby) return;
            state = PeerState.JoinedLobby;
            Call("OnJoinedLobby");
            Call("OnReceivedRoomListUpdate");
        });
        return true;
    }

    public static bool LeaveLobby()
    {
        if (state != PeerState.JoinedLobby) return false;
        Enqueue(() => { if (state != PeerState.JoinedLobby) return; state = PeerState.ConnectedToMaster; Call("OnLeftLobby"); });
        return true;
    }

    /// <summary>
    /// Lists the visible rooms of every lobby held in this process, whereas PUN lists only the
    /// rooms of the current lobby. Each RoomInfo is a snapshot, so later changes to a Room don't
    /// show in it.
    /// </summary>
    public static RoomInfo[] GetRoomList()
    {
        var list = new List<RoomInfo>();
        foreach (var r in rooms.Values) if (r.visible) list.Add(new RoomInfo(r));
        return list.ToArray();
    }

    // ---- rooms ----
    private static bool CanEnterRoom(string what)
    {
        if (offline || state == PeerState.ConnectedToMaster || state == PeerState.JoinedLobby) return true;
        Debug.LogError("PhotonNetwork: " + what + " needs a connection to the master server, outside a room (state " + state + ").");
        return false;
    }

    public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, null); }
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!CanEnterRoom("CreateRoom")) return false;
        string name = string.IsNullOrEmpty(roomName) ? Guid.NewGuid().ToString() : roomName;
        TypedLobby roomLobby = typedLobby ?? lobby;
        PeerState before = state;
        state = PeerState.Joining;
        Enqueue(() =>
        {
            if (state != PeerState.Joining) return;
            if (rooms.ContainsKey(name))
            {
                state = before;
                Call("OnPhotonCreateRoomFailed", new object[] { (short)ErrorCode.GameIdAlreadyExists, "A game with the specified id already exist." });
                return;
            }
            var created = new Room(name, roomOptions, roomLobby);
            rooms[name] = created;
            EnterRoom(created);
            Call("OnCreatedRoom");
            Call("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!CanEnterRoom("JoinRoom")) return false;
        if (string.IsNullOrEmpty(roomName)) { Debug.LogError("PhotonNetwork: JoinRoom needs a room name."); return false; }
        PeerState before = state;
        state = PeerState.Joining;
        Enqueue(() =>
        {
            if (state != PeerState.Joining) return;
            Room target;
            object[] error = null;
            if (!rooms.TryGetValue(roomName, out target)) error = new object[] { (short)ErrorCode.GameDoesNotExist, "Game does not exist" };
            else if (!target.open) error = new object[] { (short)ErrorCode.GameClosed, "Game closed" };
            else if (IsFull(target)) error = new object[] { (short)ErrorCode.GameFull, "Game full" };
            if (error != null) { state = before; Call("OnPhotonJoinRoomFailed", error); return; }
            EnterRoom(target);
            Call("OnJoinedRoom");
        });
        return true;
    }

    public static bool JoinRandomRoom() { return JoinRandomRoom(null, 0); }
    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!CanEnterRoom("JoinRandomRoom")) return false;
        PeerState before = state;
        state = PeerState.Joining;
        Enqueue(() =>
        {
            if (state != PeerState.Joining) return;
            Room match = null;
            foreach (var r in rooms.Values)
            {
                // Rooms from any lobby can match here, whereas PUN matches only within one lobby.
                if (!r.open || !r.visible || IsFull(r) || (expectedMaxPlayers > 0 && r.maxPlayers != expectedMaxPlayers)) continue;
                bool ok = true;
                if (expectedCustomRoomProperties != null)
                    foreach (var kv in expectedCustomRoomProperties) if (!Equals(r.customProperties[kv.Key], kv.Value)) ok = false;
                if (ok) { match = r; break; }
            }
            if (match == null) { state = before; Call("OnPhotonRandomJoinFailed", new object[] { (short)ErrorCode.NoRandomMatchFound, "No match found" }); return; }
            EnterRoom(match);
            Call("OnJoinedRoom");
        });
        return true;
    }

    private static bool IsFull(Room r) { return r.maxPlayers > 0 && r.players.Count >= r.maxPlayers; }

    private static void EnterRoom(Room target)
    {
        player.ID = target.nextActorId++;
        target.players.Add(player);
        if (target.players.Count == 1) target.masterClientId = player.ID;
        room = target;
        state = PeerState.Joined;
    }

    public static bool LeaveRoom()
    {
        if (room == null || state != PeerState.Joined) { Debug.LogWarning("PhotonNetwork: LeaveRoom called while not in a room."); return false; }
        if (offline) { LeaveRoomNow(true); Enqueue(() => Call("OnLeftRoom")); return true; }
        state = PeerState.Leaving;
        Enqueue(() =>
        {
            bool stillConnected = state == PeerState.Leaving; // a Disconnect meanwhile ends the connection instead
            LeaveRoomNow(stillConnected);
            Call("OnLeftRoom");
            if (stillConnected) AfterMaster();
        });
        return true;
    }

    // Takes the local player out of its room and destroys what was instantiated in it. Unlike the real server, an emptied
    // room stays held in this process (it can be joined again, and the full/closed/exists errors can happen), since no
    // other client can ever be in it.
    private static void LeaveRoomNow(bool backToMaster)
    {
        if (room != null)
        {
            room.players.Remove(player);
            room.masterClientId = room.players.Count > 0 ? room.players[0].ID : 0;
            room = null;
        }
        player.ID = -1;
        if (autoCleanUpPlayerObjects)
        {
            foreach (var go in instantiated) if (go != null) UnityEngine.Object.Destroy(go);
            instantiated.Clear();
        }
        if (backToMaster) state = PeerState.ConnectedToMaster;
    }

    public static void SetPlayerCustomProperties(Hashtable customProperties) { player.SetCustomProperties(customProperties ?? new Hashtable()); }

    // ---- networked objects ----
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) { return Instantiate(prefabName, position, rotation, group, null); }
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        return DoInstantiate(prefabName, position, rotation, group, data, player.ID);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (!isMasterClient) { Debug.LogError("PhotonNetwork: only the master client can InstantiateSceneObject."); return null; }
        return DoInstantiate(prefabName, position, rotation, group, data, 0);
    }

    private static GameObject DoInstantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data, int ownerId)
    {
        if (!inRoom && !offline) { Debug.LogError("PhotonNetwork: Instantiate of '" + prefabName + "' needs a room."); return null; }
        GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        if (prefab == null) { Debug.LogError("PhotonNetwork: no prefab '" + prefabName + "' in Resources."); return null; }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation) as GameObject;
        if (go == null) return null;
        PhotonView view = go.GetComponent<PhotonView>();
        // When the prefab has no PhotonView, this stub adds one. PUN logs an error and
        // instantiates nothing in that case.
        if (view == null) view = go.AddComponent<PhotonView>();
        view.ownerId = ownerId;
        view.group = group;
        view.instantiationData = data;
        // One counter serves every owner here. PUN gives each actor number its own block of view
        // IDs, so there the owner can be read back from a viewID, which this stub does not allow.
        view.viewID = PhotonView.AllocateViewId();
        instantiated.Add(go);
        var info = new PhotonMessageInfo(player, time, view);
        go.SendMessage("OnPhotonInstantiate", info, SendMessageOptions.DontRequireReceiver);
        return go;
    }

    public static void Destroy(PhotonView targetView) { if (targetView != null) Destroy(targetView.gameObject); }
    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null) return;
        instantiated.Remove(targetGo);
        UnityEngine.Object.Destroy(targetGo);
    }

    // ---- callbacks ----
    internal static void Enqueue(Action action)
    {
        pending.Enqueue(action);
        if (handler == null)
        {
            var go = new GameObject("PhotonMono");
            go.hideFlags = HideFlags.HideInHierarchy;
            UnityEngine.Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<PhotonHandler>();
        }
    }

    // Queues a PUN message for every active MonoBehaviour; it is delivered on a later frame.
    internal static void SendMonoMessage(string methodName, object arg = null)
    {
        Enqueue(() => Call(methodName, arg));
    }

    // Delivers a PUN message now to every active MonoBehaviour, through the engine stand-in's broadcast (private methods included).
    private static void Call(string methodName, object arg = null)
    {
        if (logLevel == PhotonLogLevel.Full) Debug.Log("PUN: " + methodName);
        Engine.BroadcastAll(methodName, arg == null ? null : new[] { arg });
    }

    internal static void RunFrame()
    {
        int count = pending.Count; // what is queued while delivering waits for the next frame
        for (int i = 0; i < count && pending.Count > 0; i++)
        {
            Action action = pending.Dequeue();
            try { action(); }
            catch (Exception e) { Engine.Report(e); }
        }
    }

    internal static void RunSerialize()
    {
        if (!inRoom && !offline) return;
        foreach (var view in PhotonView.All()) view.Serialize();
    }

    // Back to a fresh, disconnected state (for a host that runs the game more than once in one process).
    internal static void Reset()
    {
        rooms.Clear(); pending.Clear(); instantiated.Clear();
        state = PeerState.PeerCreated; offline = false; handler = null; room = null;
        player = new PhotonPlayer(true, -1, string.Empty);
        lobby = TypedLobby.Default; AuthValues = null; autoJoinLobby = true;
    }

    // ---- property helpers ----
    internal static Hashtable CopyOf(Hashtable source)
    {
        var copy = new Hashtable();
        if (source != null) foreach (var kv in source) copy[kv.Key] = kv.Value;
        return copy;
    }

    // Merges into target (a null value removes the key) and returns what was set; target and changes may be the same table.
    internal static Hashtable Merge(Hashtable target, Hashtable changes)
    {
        Hashtable changed = CopyOf(changes);
        foreach (var kv in changed)
        {
            if (kv.Value == null) target.Remove(kv.Key); else target[kv.Key] = kv.Value;
        }
        return changed;
    }
}

// Hidden dispatcher: delivers queued PUN callbacks one frame later and runs OnPhotonSerializeView at sendRateOnSerialize.
internal class PhotonHandler : UnityEngine.MonoBehaviour
{
    private double nextSerialize;

    private void LoseConnection() { PhotonNetwork.LoseConnection(); }

    private void Update()
    {
        PhotonNetwork.RunFrame();
        double now = PhotonNetwork.time;
        if (now >= nextSerialize)
        {
            nextSerialize = now + 1.0 / Math.Max(1, PhotonNetwork.sendRateOnSerialize);
            PhotonNetwork.RunSerialize();
        }
    }
}
