// Stand-in for PUN classic's PhotonNetwork: the API of the one local client. Operations go to the in-process
// server (PhotonServer.cs); its answers and the PUN callbacks come on a later frame of the player loop.
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class PhotonNetwork
{
    public static int sendRate = 20;
    /// <summary>Send ticks per second on which the local views are serialized.</summary>
    public static int sendRateOnSerialize = 10;
    public static bool autoCleanUpPlayerObjects = true;
    /// <summary>While off, nothing that the server sent is dispatched (it waits), and no view is serialized.</summary>
    public static bool isMessageQueueRunning = true;

    public static PhotonPlayer player => PhotonServer.local;
    public static string playerName
    {
        get => player.NickName;
        set => player.NickName = value;
    }

    public static bool connected => PhotonServer.connected;
    public static bool insideLobby => PhotonServer.insideLobby;
    public static Room room => PhotonServer.room;
    public static bool isMasterClient => room != null && room.masterId == player.ID;

    /// <summary>The players of the room in the order they joined (the local one included).</summary>
    public static PhotonPlayer[] playerList => room == null ? new PhotonPlayer[0] : room.players.OrderBy(p => p.ID).ToArray();
    public static PhotonPlayer[] otherPlayers => playerList.Where(p => p != player).ToArray();

    public static bool ConnectUsingSettings(string gameVersion) => PhotonServer.Connect();
    public static void Disconnect() => PhotonServer.Disconnect();
    public static bool JoinLobby() => PhotonServer.JoinLobby();

    /// <summary>The rooms of the last list the lobby received.</summary>
    public static RoomInfo[] GetRoomList() => PhotonServer.roomList;

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) => PhotonServer.CreateRoom(roomName, roomOptions);
    public static bool JoinRoom(string roomName) => PhotonServer.JoinRoom(roomName);
    /// <summary>Rooms keep no inactive players here, so the player leaves for good either way.</summary>
    public static bool LeaveRoom(bool becomeInactive = true) => PhotonServer.LeaveRoom();

    /// <summary>Round trip of the in-process server: an answer comes one frame after its operation.</summary>
    public static int GetPing() => Mathf.RoundToInt(Engine.FrameStep * 1000f);

    public static int AllocateViewID() => PhotonServer.AllocateViewID(player);

    /// <summary>Instantiates a prefab of Resources for the local player, each of its views getting an ID of its own.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (room == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". It is not in Resources.");
            return null;
        }
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        if (views.Length == 0)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Prefab must have a PhotonView component.");
            return null;
        }
        return PhotonServer.Instantiate(prefab, position, rotation, views.Select(v => AllocateViewID()).ToArray());
    }

    public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);
    public static void LoadLevelAsync(string levelName) => SceneManager.LoadScene(levelName);
}
