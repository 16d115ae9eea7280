// Stand-in for Photon: not a PUN API. The control that the host and tests use over the in-process server:
// rooms and players that stand for other people, and what their own clients do (set their properties,
// instantiate their avatar, send its state, call RPCs); whether the server can be reached; what the local
// client sent to the others; and a reset. What other people do reaches the local client on the next dispatch,
// as the server's events would.
using System;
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

    /// <summary>The RPCs that the local client sent to the others, in order: view ID, method, target and arguments.</summary>
    public static IReadOnlyList<(int view, string method, PhotonTargets target, object[] args)> SentRpcs => PhotonServer.sentRpcs;

    /// <summary>The values that each local view wrote on its last send tick, by view ID.</summary>
    public static IReadOnlyDictionary<int, object[]> SentStates => PhotonServer.sentStates;

    /// <summary>A room made by other people, with these players in joining order (the first is its master client).
    /// On joining, each one's client sets the properties that <paramref name="joined"/> gives for the number of
    /// players in the room then.</summary>
    public static Room AddRoom(string name, byte maxPlayers, Func<int, Hashtable> joined, params string[] nickNames)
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
            foreach (var p in players)
            {
                room.Join(p);
                p.SetCustomProperties(joined(room.players.Count));
            }
            PhotonServer.rooms.Add(room);
            PhotonServer.roomsChanged = true;
        });
        return room;
    }

    /// <summary>Another person joins the named room (OnPhotonPlayerConnected if the local client is in it); then their
    /// client sets the properties that <paramref name="joined"/> gives for the number of players in the room.</summary>
    public static PhotonPlayer AddPlayer(string roomName, string nickName, Func<int, Hashtable> joined)
    {
        var player = new PhotonPlayer(-1, nickName);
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
            player.SetCustomProperties(joined(room.players.Count));
        });
        return player;
    }

    /// <summary>Another person's client instantiates a prefab of Resources: a copy whose views that person owns.
    /// Returns the view IDs that their client gives it.</summary>
    public static int[] Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        int[] ids = prefab.GetComponentsInChildren<PhotonView>(true).Select(v => PhotonServer.AllocateViewID(owner)).ToArray();
        PhotonServer.Enqueue(() => PhotonServer.Instantiate(prefab, position, rotation, ids));
        return ids;
    }

    /// <summary>The owner of a view sends its state: the view's behaviours read these values with OnPhotonSerializeView.</summary>
    public static void SendState(int viewID, params object[] values)
    {
        PhotonServer.Enqueue(() =>
        {
            if (InNoRoom("SendState")) return;
            PhotonView view = PhotonServer.View(viewID);
            if (view == null || view.isMine)
            {
                Debug.LogWarning("PhotonSimulation.SendState: no view " + viewID + " of another player.");
                return;
            }
            view.Serialize(new PhotonStream(false, values));
        });
    }

    /// <summary>Another person's client calls an RPC on a view, for targets that include the local client.</summary>
    public static void RPC(int viewID, string methodName, params object[] parameters)
    {
        PhotonServer.Enqueue(() =>
        {
            if (InNoRoom("RPC")) return;
            PhotonView view = PhotonServer.View(viewID);
            if (view == null) Debug.LogWarning("PhotonSimulation.RPC: no view " + viewID + " for \"" + methodName + "\".");
            else view.Execute(methodName, parameters);
        });
    }

    /// <summary>Another client's state and RPCs reach the local client only in its room.</summary>
    static bool InNoRoom(string what)
    {
        if (PhotonServer.room != null) return false;
        Debug.LogWarning("PhotonSimulation." + what + ": the local client is in no room.");
        return true;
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
