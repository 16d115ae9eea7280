// Stand-in for PUN classic's room and player types: RoomInfo (an entry of the lobby's room list), Room (the
// room the local client is in, held by the in-process server), RoomOptions, TypedLobby, PhotonPlayer,
// DisconnectCause and ErrorCode.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class RoomInfo
{
    protected bool isOpen = true;
    readonly int playerCount;

    internal RoomInfo(string name, byte maxPlayers, bool isOpen, int playerCount)
    {
        Name = name;
        MaxPlayers = maxPlayers;
        this.isOpen = isOpen;
        this.playerCount = playerCount;
    }

    public string Name { get; }
    /// <summary>0 means no limit.</summary>
    public byte MaxPlayers { get; }
    public bool IsOpen => isOpen;
    public virtual int PlayerCount => playerCount;
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId;
    internal int nextActor = 1;

    internal Room(string name, byte maxPlayers) : base(name, maxPlayers, true, 0) { }

    /// <summary>A closed room stays in the lobby's list but nobody can join it.</summary>
    public new bool IsOpen
    {
        get => isOpen;
        set { isOpen = value; PhotonServer.roomsChanged = true; }
    }
    public override int PlayerCount => players.Count;

    internal RoomInfo Snapshot() => new RoomInfo(Name, MaxPlayers, isOpen, players.Count);
    internal PhotonPlayer Master => players.FirstOrDefault(p => p.ID == masterId);
    internal void Join(PhotonPlayer player)
    {
        player.ID = nextActor++;
        players.Add(player);
        if (Master == null) masterId = player.ID;
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool CleanupCacheOnLeave = true;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class PhotonPlayer
{
    /// <summary>Actor number in the room, -1 outside a room.</summary>
    internal int ID;
    /// <summary>The count of the view IDs that the player's client has allocated in its room.</summary>
    internal int lastViewSubId;

    internal PhotonPlayer(int id, string nickName)
    {
        ID = id;
        NickName = nickName;
    }

    public string NickName { get; set; }
    public Hashtable CustomProperties { get; } = new Hashtable();

    /// <summary>Merges the given properties (a null value removes the key); the local client hears of it at once.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var kv in propertiesToSet)
        {
            if (kv.Value == null) CustomProperties.Remove(kv.Key);
            else CustomProperties[kv.Key] = kv.Value;
        }
        if (this == PhotonServer.local || (PhotonServer.room != null && PhotonServer.room.players.Contains(this)))
            PhotonServer.Callback("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, propertiesToSet });
    }
}

public enum DisconnectCause
{
    ExceptionOnConnect,
    TimeoutDisconnect
}

public static class ErrorCode
{
    public const short GameIdAlreadyExists = 32766;
}
