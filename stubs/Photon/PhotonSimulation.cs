// Stand-in for Photon: not a PUN API. The control that the host and tests use over the in-process server:
// rooms and players that stand for other people, whether the server can be reached, what the local views
// sent, and a reset. Changes reach the local client on the next dispatch, as the server's events would.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonSimulation
{
    /// <summary>When false, connecting fails (OnFailedToConnectToPhoton) and a connection is lost (OnConnectionFail).</summary>
    public static bool ServerReachable
    {
        get => PhotonServer.reachable;
        set => PhotonServer.reachable = value;
    }

    /// <summary>A room made by other people, with these players in joining order (the first is its master client).</summary>
    public static Room AddRoom(string name, byte maxPlayers, params string[] nickNames)
    {
        var room = new Room(name, maxPlayers);
        var players = nickNames.Select(n => new PhotonPlayer(-1, n)).ToArray();
        PhotonServer.Enqueue(() =>
        {
            if (PhotonServer.rooms.Any(r => r.Name == name))
            {
                Debug.LogWarning("PhotonSimulation.AddRoom: a room named " + name + " exists already.");
                return;
            }
            foreach (var p in players) room.Join(p);
            PhotonServer.rooms.Add(room);
            PhotonServer.roomsChanged = true;
        });
        return room;
    }

    /// <summary>Another person joins the named room (OnPhotonPlayerConnected if the local client is in it).</summary>
    public static PhotonPlayer AddPlayer(string roomName, string nickName, Hashtable properties = null)
    {
        var player = new PhotonPlayer(-1, nickName);
        if (properties != null) foreach (var kv in properties) player.CustomProperties[kv.Key] = kv.Value;
        PhotonServer.Enqueue(() =>
        {
            Room room = PhotonServer.rooms.FirstOrDefault(r => r.Name == roomName);
            if (room == null)
            {
                Debug.LogWarning("PhotonSimulation.AddPlayer: no room named " + roomName + ".");
                return;
            }
            if (!room.IsOpen || (room.MaxPlayers > 0 && room.players.Count >= room.MaxPlayers))
            {
                Debug.LogWarning("PhotonSimulation.AddPlayer: room " + roomName + " is closed or full.");
                return;
            }
            room.Join(player);
            PhotonServer.roomsChanged = true;
            if (room == PhotonServer.room) PhotonServer.Callback("OnPhotonPlayerConnected", player);
        });
        return player;
    }

    /// <summary>Another person leaves their room (OnPhotonPlayerDisconnected, and OnMasterClientSwitched if they were the master).</summary>
    public static void RemovePlayer(PhotonPlayer player)
    {
        PhotonServer.Enqueue(() =>
        {
            Room room = PhotonServer.rooms.FirstOrDefault(r => r.players.Contains(player));
            if (room == null || player == PhotonServer.local) return;
            bool masterSwitched = PhotonServer.Remove(room, player);
            if (room != PhotonServer.room) return;
            PhotonServer.Callback("OnPhotonPlayerDisconnected", player);
            if (masterSwitched) PhotonServer.Callback("OnMasterClientSwitched", room.Master);
        });
    }

    /// <summary>Forgets every room, player, pending message and setting: a fresh, disconnected client.</summary>
    public static void Reset()
    {
        PhotonServer.Reset();
        PhotonNetwork.sendRate = 20;
        PhotonNetwork.sendRateOnSerialize = 10;
        PhotonNetwork.autoCleanUpPlayerObjects = true;
        PhotonNetwork.isMessageQueueRunning = true;
    }
}
