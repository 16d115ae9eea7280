// Stand-in for the Photon server and the local client's network layer (not a PUN API). It holds the rooms,
// their players and master clients, and a queue of what the server sends back: answers to the client's
// operations and the events of other (simulated) players. The player loop dispatches that queue once a frame
// (Engine.FrameHooks), as PUN does in its Update, unless PhotonNetwork.isMessageQueueRunning is off; then the
// room list is sent while in the lobby, and the local views are serialized on each send tick. What the local
// client sends to the others (RPCs, the state of its views) is kept here, since nobody else runs to receive it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

internal static class PhotonServer
{
    internal const short GameFull = 32765, GameClosed = 32764, GameDoesNotExist = 32758;

    internal static PhotonPlayer local = new PhotonPlayer(-1, "");
    internal static readonly List<Room> rooms = new List<Room>();
    internal static RoomInfo[] roomList = new RoomInfo[0];
    internal static Room room;
    internal static bool connecting, connected, insideLobby, joining, leaving, roomsChanged;
    internal static bool reachable = true;
    internal static readonly List<(int view, string method, PhotonTargets target, object[] args)> sentRpcs = new List<(int, string, PhotonTargets, object[])>();
    internal static readonly Dictionary<int, object[]> sentStates = new Dictionary<int, object[]>();

    static readonly List<Action> queue = new List<Action>();
    static readonly Action<float> hook = Dispatch;
    static float nextSerialize;

    internal static void Reset()
    {
        queue.Clear(); rooms.Clear(); sentRpcs.Clear(); sentStates.Clear();
        roomList = new RoomInfo[0];
        room = null;
        connecting = connected = insideLobby = joining = leaving = roomsChanged = false;
        reachable = true;
        local = new PhotonPlayer(-1, "");
        nextSerialize = 0;
    }

    /// <summary>Something the server sends back; the client dispatches it on a later frame.</summary>
    internal static void Enqueue(Action message)
    {
        if (!Engine.FrameHooks.Contains(hook)) Engine.FrameHooks.Add(hook);
        queue.Add(message);
    }

    static void Dispatch(float time)
    {
        if (!PhotonNetwork.isMessageQueueRunning) return;
        if (connected && !reachable) LoseConnection();
        int count = queue.Count;
        for (int i = 0; i < count && queue.Count > 0 && PhotonNetwork.isMessageQueueRunning; i++)
        {
            Action message = queue[0];
            queue.RemoveAt(0);
            message();
        }
        if (insideLobby && roomsChanged) SendRoomList();
        Serialize();
    }

    /// <summary>Calls a PUN callback by name on every MonoBehaviour of the active objects, as PUN does.</summary>
    internal static void Callback(string name, params object[] args)
    {
        foreach (var go in Engine.Scene())
            if (go.activeInHierarchy)
                foreach (var mb in go.GetComponents<MonoBehaviour>()) Engine.Call(mb, name, args);
    }

    internal static bool OnMaster(string operation)
    {
        if (connected && room == null && !joining && !leaving) return true;
        Debug.LogError(operation + " failed: the client is not connected to the master server (or is in or entering a room).");
        return false;
    }

    // ---- the local client's operations, answered on the next dispatch --------------------------------

    internal static bool Connect()
    {
        if (connected || connecting)
        {
            Debug.LogWarning("ConnectUsingSettings failed: the client is already connected or connecting.");
            return false;
        }
        connecting = true;
        Enqueue(() =>
        {
            if (!connecting) return;
            connecting = false;
            if (!reachable)
            {
                Callback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                Callback("OnDisconnectedFromPhoton");
                return;
            }
            connected = true;
            Callback("OnConnectedToPhoton");
            Callback("OnConnectedToMaster");
        });
        return true;
    }

    internal static void Disconnect()
    {
        if (!connected && !connecting) return;
        bool wasInRoom = room != null;
        DropConnection();
        Enqueue(() =>
        {
            if (wasInRoom) Callback("OnLeftRoom");
            Callback("OnDisconnectedFromPhoton");
        });
    }

    static void LoseConnection()
    {
        bool wasInRoom = room != null;
        DropConnection();
        if (wasInRoom) Callback("OnLeftRoom");
        Callback("OnConnectionFail", DisconnectCause.TimeoutDisconnect);
        Callback("OnDisconnectedFromPhoton");
    }

    static void DropConnection()
    {
        if (room != null) LeaveLocalRoom();
        connecting = connected = insideLobby = joining = leaving = false;
        roomList = new RoomInfo[0];
    }

    internal static bool JoinLobby()
    {
        if (!OnMaster("JoinLobby")) return false;
        Enqueue(() =>
        {
            if (!connected || room != null || joining || insideLobby) return;
            insideLobby = true;
            Callback("OnJoinedLobby");
            SendRoomList();
        });
        return true;
    }

    static void SendRoomList()
    {
        roomsChanged = false;
        roomList = rooms.Select(r => r.Snapshot()).ToArray();
        Callback("OnReceivedRoomListUpdate");
    }

    internal static bool CreateRoom(string name, RoomOptions options)
    {
        if (!OnMaster("CreateRoom")) return false;
        joining = true;
        Enqueue(() =>
        {
            if (!joining) return;
            joining = false;
            if (rooms.Any(r => r.Name == name))
            {
                Callback("OnPhotonCreateRoomFailed", (object)new object[] { ErrorCode.GameIdAlreadyExists, "A game with the specified id already exists." });
                return;
            }
            var created = new Room(name, options.MaxPlayers);
            rooms.Add(created);
            Enter(created);
            Callback("OnCreatedRoom");
            Callback("OnJoinedRoom");
        });
        return true;
    }

    internal static bool JoinRoom(string name)
    {
        if (!OnMaster("JoinRoom")) return false;
        joining = true;
        Enqueue(() =>
        {
            if (!joining) return;
            joining = false;
            Room r = rooms.FirstOrDefault(x => x.Name == name);
            object[] error =
                r == null ? new object[] { GameDoesNotExist, "Game does not exist" } :
                !r.IsOpen ? new object[] { GameClosed, "Game closed" } :
                r.MaxPlayers > 0 && r.players.Count >= r.MaxPlayers ? new object[] { GameFull, "Game full" } : null;
            if (error != null)
            {
                Callback("OnPhotonJoinRoomFailed", (object)error);
                return;
            }
            Enter(r);
            Callback("OnJoinedRoom");
        });
        return true;
    }

    static void Enter(Room r)
    {
        insideLobby = false;
        r.Join(local);
        room = r;
        roomsChanged = true;
        local.lastViewSubId = 0;
    }

    internal static bool LeaveRoom()
    {
        if (room == null || leaving)
        {
            Debug.LogWarning("LeaveRoom failed: the client is not in a room.");
            return false;
        }
        leaving = true;
        Enqueue(() =>
        {
            if (!leaving) return;
            LeaveLocalRoom();
            Callback("OnLeftRoom");
            Callback("OnConnectedToMaster"); // back on the master server, outside the lobby
        });
        return true;
    }

    static void LeaveLocalRoom()
    {
        Remove(room, local);
        local.ID = -1;
        room = null;
        leaving = false;
    }

    /// <summary>Takes a player out of a room; an empty room closes, and a new master client is chosen if needed.</summary>
    internal static bool Remove(Room r, PhotonPlayer player)
    {
        r.players.Remove(player);
        roomsChanged = true;
        if (r.players.Count == 0) { rooms.Remove(r); return false; }
        if (r.masterId != player.ID) return false;
        r.masterId = r.players.Min(p => p.ID);
        return true;
    }

    // ---- views ---------------------------------------------------------------------------------------

    static IEnumerable<PhotonView> Views() =>
        Engine.Scene().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<PhotonView>());

    internal static PhotonView View(int viewID) => Views().FirstOrDefault(v => v.viewID == viewID);

    /// <summary>A view ID of the player's own range (its actor number times 1000, plus a count) that no view has.</summary>
    internal static int AllocateViewID(PhotonPlayer owner)
    {
        var used = new HashSet<int>(Views().Select(v => v.viewID));
        int id;
        do id = owner.ID * PhotonView.MaxViewIds + ++owner.lastViewSubId; while (used.Contains(id));
        return id;
    }

    /// <summary>A copy of the prefab whose views get these IDs, in order. The IDs are put on the prefab for the copy,
    /// so the copy's Awake already sees them.</summary>
    internal static GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation, int[] viewIDs)
    {
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        int[] kept = views.Select(v => v.viewID).ToArray();
        for (int i = 0; i < views.Length; i++) views[i].viewID = viewIDs[i];
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        for (int i = 0; i < views.Length; i++) views[i].viewID = kept[i];
        return go;
    }

    /// <summary>On each send tick, the local client's views write their state (what the server forwards to the others).</summary>
    static void Serialize()
    {
        if (room == null || PhotonNetwork.sendRateOnSerialize <= 0) return;
        float now = Time.realtimeSinceStartup;
        if (now + 0.001f < nextSerialize) return;
        nextSerialize = now + 1f / PhotonNetwork.sendRateOnSerialize;
        foreach (var view in Views().ToArray())
        {
            if (!view.isMine) continue;
            var stream = new PhotonStream(true, null);
            view.Serialize(stream);
            object[] data = stream.ToArray();
            if (data.Length > 0) sentStates[view.viewID] = data;
        }
    }
}
