// Stand-in for the Photon (PUN) client and its cloud, in process: rooms, lobbies with SQL filters,
// the callbacks, RPCs, networked instantiation, players elsewhere, a dropped connection and the
// ping. It lets the scripts run; it does not talk to any network. PhotonCloud is the stand-in's
// own control, used by the host's typed commands and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Missing keys throw here, as in Dictionary; the ExitGames Hashtable indexer gives null for
    /// them.
    /// </summary>
    public class Hashtable : Dictionary<object, object> { }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, AllBuffered, OthersBuffered, AllBufferedViaServer }

public enum PhotonLogLevel { ErrorsOnly }

public enum LobbyType { Default, SqlLobby }

public enum MatchmakingMode { FillRoom }

public class TypedLobby
{
    public readonly string name;

    /// <summary>
    /// The lobby type is dropped, so lobbies here match by name alone; the Photon class keeps it.
    /// </summary>
    public TypedLobby(string name, LobbyType type) { this.name = name; }

    public static TypedLobby Default { get { return new TypedLobby(string.Empty, LobbyType.Default); } }
}

public class RoomOptions
{
    public bool isVisible = true, isOpen = true;
    public byte maxPlayers;
    public ExitGames.Client.Photon.Hashtable customRoomProperties;
    public string[] customRoomPropertiesForLobby;
}

public class PhotonPlayer
{
    public readonly int ID;
    public PhotonPlayer(int id) { ID = id; }
}

public class Room
{
    public string name;
    public bool open = true, visible = true;
    public byte maxPlayers;
    public string lobby;
    public ExitGames.Client.Photon.Hashtable customProperties = new ExitGames.Client.Photon.Hashtable();
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId, lastId;

    /// <summary>Open, with room for one more player.</summary>
    internal bool takesOneMore { get { return open && (maxPlayers == 0 || players.Count < maxPlayers); } }
}

public class PhotonMessageInfo { }

/// <summary>Written by the owner's OnPhotonSerializeView, read by the copies elsewhere.</summary>
public class PhotonStream
{
    readonly List<object> data;
    int next;

    public PhotonStream(bool write, object[] incoming)
    {
        isWriting = write;
        data = incoming == null ? new List<object>() : incoming.ToList();
    }

    public bool isWriting { get; private set; }

    public object[] ToArray() { return data.ToArray(); }

    public void Serialize(ref Vector3 value) { if (isWriting) data.Add(value); else value = (Vector3)data[next++]; }

    public void Serialize(ref Quaternion value) { if (isWriting) data.Add(value); else value = (Quaternion)data[next++]; }
}

public class PhotonView : Photon.MonoBehaviour
{
    /// <summary>The player who instantiated it; 0 for a view of the scene, which belongs to the master.</summary>
    public int ownerId;

    public bool isMine
    {
        get { return ownerId == PhotonNetwork.player.ID || (ownerId == 0 && PhotonNetwork.isMasterClient); }
    }

    /// <summary>Calls the [PunRPC] methods of that name on this object: All targets here and now, ViaServer on the next frame, Others not here.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        // Others-only calls are dropped and nothing is buffered for later joiners; PUN sends them
        // to the others and replays buffered ones.
        if (target == PhotonTargets.OthersBuffered)
            return;
        if (target == PhotonTargets.AllBufferedViaServer)
            Engine.later.Add(() => Execute(methodName, parameters));
        else
            Execute(methodName, parameters);
    }

    internal void Execute(string methodName, object[] parameters)
    {
        if (!this)
            return;
        bool found = false;
        foreach (UnityEngine.MonoBehaviour m in gameObject.components.OfType<UnityEngine.MonoBehaviour>().ToList())
            foreach (MethodInfo method in m.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (method.Name == methodName && method.IsDefined(typeof(PunRPC), true) && method.GetParameters().Length == parameters.Length)
                {
                    found = true;
                    Engine.Call(m, method, parameters);
                }
        if (!found)
            Debug.LogError("PhotonView with ID " + ownerId + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) property! Args: " + string.Join(", ", parameters.Select(p => p.GetType().Name)));
    }
}

public static class PhotonNetwork
{
    static bool offline, online;
    static readonly PhotonPlayer nobody = new PhotonPlayer(-1);
    internal static List<Room> rooms = new List<Room>();
    internal static List<PhotonView> instantiated = new List<PhotonView>();

    public static PhotonLogLevel logLevel;
    public static int sendRate, sendRateOnSerialize;

    public static Room room { get; private set; }
    public static PhotonPlayer player { get; private set; }

    internal static void Reset()
    {
        offline = online = false;
        rooms = new List<Room>();
        instantiated = new List<PhotonView>();
        room = null;
        player = nobody;
        PhotonCloud.Ping = 50;
        PhotonCloud.Unreachable = false;
    }

    internal static void Send(string message, object arg = null) { Engine.Broadcast(message, arg); }

    public static bool connected { get { return offline || online; } }

    public static bool offlineMode
    {
        get { return offline; }
        // Turning it on disconnects and sends no callback; PUN refuses while connected and calls
        // OnConnectedToMaster when it goes offline.
        set
        {
            if (value && online)
                Disconnect();
            offline = value;
        }
    }

    public static bool isMasterClient { get { return offline || (room != null && room.masterId == player.ID); } }

    public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); } }

    /// <summary>
    /// A fixed value that Reset sets to 50; PUN measures the round trip.
    /// </summary>
    public static int GetPing() { return PhotonCloud.Ping; }

    public static void ConnectUsingSettings(string gameVersion)
    {
        offline = false;
        LeaveRoom();
        if (PhotonCloud.Unreachable)
        {
            Engine.later.Add(() => Send("OnFailedToConnectToPhoton"));
            return;
        }
        // OnConnectedToMaster and OnJoinedLobby both come, a frame apart; PUN with autoJoinLobby
        // on calls only OnJoinedLobby.
        Engine.later.Add(() =>
        {
            online = true;
            Send("OnConnectedToPhoton");
            Engine.later.Add(() =>
            {
                Send("OnConnectedToMaster");
                Engine.later.Add(() => Send("OnJoinedLobby"));
            });
        });
    }

    /// <summary>
    /// No callback is sent; PUN calls OnLeftRoom when in a room and OnDisconnectedFromPhoton.
    /// </summary>
    public static void Disconnect()
    {
        LeaveRoom();
        offline = online = false;
    }

    /// <summary>
    /// Does nothing here; PUN leaves the lobby and calls OnLeftLobby.
    /// </summary>
    public static void LeaveLobby() { }

    public static void JoinRandomRoom() { JoinRandomRoom(null, 0, MatchmakingMode.FillRoom, TypedLobby.Default, null); }

    /// <summary>
    /// expectedCustomRoomProperties is not used; PUN also matches rooms on those properties.
    /// </summary>
    public static void JoinRandomRoom(ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers, MatchmakingMode matchingType, TypedLobby typedLobby, string sqlLobbyFilter)
    {
        if (!online)
        {
            Debug.LogError("JoinRandomRoom failed. Client is not on Master Server or not yet ready to call operations.");
            return;
        }
        Engine.later.Add(() =>
        {
            Room found = rooms.FirstOrDefault(r => r.takesOneMore && r.visible && r.lobby == typedLobby.name
                && (expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers)
                && Matches(r, sqlLobbyFilter));
            if (found == null)
                Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
            else
                Enter(found);
        });
    }

    /// <summary>Terms such as "C0 = 1", joined by AND.</summary>
    static bool Matches(Room r, string filter)
    {
        // Only equality terms joined by AND, compared as text, so "C0 = 1" matches an int 1; the
        // Photon SQL filter also takes OR, comparisons and more.
        if (string.IsNullOrEmpty(filter))
            return true;
        foreach (string term in filter.Split(new[] { " AND ", " and " }, StringSplitOptions.None))
        {
            string[] kv = term.Split('=');
            object v;
            if (kv.Length != 2 || !r.customProperties.TryGetValue(kv[0].Trim(), out v) || v + string.Empty != kv[1].Trim().Trim('\''))
                return false;
        }
        return true;
    }

    public static bool CreateRoom(string roomName) { return CreateRoom(roomName, null, null); }

    /// <summary>
    /// Only OnJoinedRoom follows a creation here; PUN calls OnCreatedRoom before it.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        Room r = NewRoom(roomName, roomOptions, typedLobby);
        if (offline)
        {
            Enter(r);
            return true;
        }
        if (!online)
        {
            Debug.LogError("CreateRoom failed. Client is not on Master Server or not yet ready to call operations.");
            return false;
        }
        Engine.later.Add(() =>
        {
            if (rooms.Any(x => x.name == r.name))
                Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
            else
            {
                rooms.Add(r);
                Enter(r);
            }
        });
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!online)
        {
            Debug.LogError("JoinOrCreateRoom failed. Client is not on Master Server or not yet ready to call operations.");
            return false;
        }
        Engine.later.Add(() =>
        {
            Room r = rooms.FirstOrDefault(x => x.name == roomName);
            if (r == null)
                rooms.Add(r = NewRoom(roomName, roomOptions, typedLobby));
            if (!r.takesOneMore)
                Send("OnPhotonJoinRoomFailed", new object[] { (short)32765, "Game full" });
            else
                Enter(r);
        });
        return true;
    }

    internal static Room NewRoom(string roomName, RoomOptions o, TypedLobby lobby)
    {
        o = o ?? new RoomOptions();
        Room r = new Room { name = roomName ?? Guid.NewGuid().ToString(), open = o.isOpen, visible = o.isVisible, maxPlayers = o.maxPlayers, lobby = lobby == null ? string.Empty : lobby.name };
        if (o.customRoomProperties != null)
            foreach (var p in o.customRoomProperties)
                r.customProperties[p.Key] = p.Value;
        return r;
    }

    internal static PhotonPlayer AddPlayer(Room r)
    {
        PhotonPlayer p = new PhotonPlayer(++r.lastId);
        r.players.Add(p);
        if (r.players.Count == 1)
            r.masterId = p.ID;
        return p;
    }

    static void Enter(Room r)
    {
        room = r;
        player = AddPlayer(r);
        Send("OnJoinedRoom");
    }

    static void LeaveRoom()
    {
        if (room == null)
            return;
        room.players.Remove(player);
        if (room.players.Count == 0)
            rooms.Remove(room);
        else if (room.masterId == player.ID)
            room.masterId = room.players.Min(p => p.ID);
        DestroyPlayerObjects(player.ID);
        room = null;
        player = nobody;
    }

    /// <summary>
    /// The group is ignored; PUN uses it as an interest group.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        if (room == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
            return null;
        }
        return PhotonCloud.Instantiate(player.ID, prefabName, position, rotation);
    }

    /// <summary>
    /// Any object is destroyed, owned or not; PUN logs an error instead for views this client does
    /// not control.
    /// </summary>
    public static void Destroy(GameObject go)
    {
        instantiated.Remove(go.GetComponent<PhotonView>());
        UnityEngine.Object.Destroy(go);
    }

    /// <summary>
    /// Not limited to the master here; PUN lets only the master client call it.
    /// </summary>
    public static void DestroyAll()
    {
        foreach (PhotonView v in instantiated.ToList())
            Destroy(v.gameObject);
    }

    /// <summary>
    /// Any player's objects go here; PUN lets a client destroy only its own, unless it is the
    /// master.
    /// </summary>
    public static void DestroyPlayerObjects(int playerId)
    {
        foreach (PhotonView v in instantiated.Where(v => v.ownerId == playerId).ToList())
            Destroy(v.gameObject);
    }
}

/// <summary>
/// The stand-in's own control, not a Photon type: what the server and the players elsewhere do.
/// </summary>
public static class PhotonCloud
{
    /// <summary>The round trip, in milliseconds, that GetPing answers.</summary>
    public static int Ping;

    /// <summary>While set, connecting fails with OnFailedToConnectToPhoton.</summary>
    public static bool Unreachable;

    /// <summary>A room that a player elsewhere created and waits in, as the C0 rooms of the lobby.</summary>
    public static Room OpenRoom(string lobby, int maxPlayers, int c0)
    {
        Room r = PhotonNetwork.NewRoom(null, new RoomOptions { maxPlayers = (byte)maxPlayers, customRoomProperties = new ExitGames.Client.Photon.Hashtable { { "C0", c0 } } }, new TypedLobby(lobby, LobbyType.SqlLobby));
        PhotonNetwork.AddPlayer(r);
        PhotonNetwork.rooms.Add(r);
        return r;
    }

    /// <summary>A player elsewhere joins the current room, unless it is closed or full; OnPhotonPlayerConnected follows on the next frame.</summary>
    public static PhotonPlayer PlayerJoins()
    {
        Room r = PhotonNetwork.room;
        if (r == null || !r.takesOneMore)
            return null;
        PhotonPlayer p = PhotonNetwork.AddPlayer(r);
        Engine.later.Add(() => PhotonNetwork.Send("OnPhotonPlayerConnected", p));
        return p;
    }

    /// <summary>A player elsewhere leaves the current room; OnPhotonPlayerDisconnected follows on the next frame.</summary>
    public static bool PlayerLeaves(int id)
    {
        Room r = PhotonNetwork.room;
        PhotonPlayer p = r == null ? null : r.players.FirstOrDefault(x => x.ID == id && x != PhotonNetwork.player);
        if (p == null)
            return false;
        r.players.Remove(p);
        if (r.masterId == id)
            r.masterId = r.players.Min(x => x.ID);
        Engine.later.Add(() => PhotonNetwork.Send("OnPhotonPlayerDisconnected", p));
        return true;
    }

    /// <summary>An RPC that player ID elsewhere sends to this view runs here as received; false when no such player is in the room.</summary>
    public static bool ReceiveRPC(int senderId, PhotonView view, string methodName, object[] parameters)
    {
        Room r = PhotonNetwork.room;
        if (r == null || senderId == PhotonNetwork.player.ID || !r.players.Any(p => p.ID == senderId))
            return false;
        view.Execute(methodName, parameters);
        return true;
    }

    /// <summary>The connection drops: the room is left and OnConnectionFail follows.</summary>
    public static void Drop()
    {
        if (!PhotonNetwork.connected || PhotonNetwork.offlineMode)
            return;
        PhotonNetwork.Disconnect();
        PhotonNetwork.Send("OnConnectionFail");
    }

    /// <summary>A networked copy owned by that player: the local player's through PhotonNetwork.Instantiate, or one sent by a player elsewhere.</summary>
    public static GameObject Instantiate(int ownerId, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        GameObject go = Engine.Clone(prefab);
        go.transform.position = position;
        go.transform.rotation = rotation;
        PhotonView view = go.GetComponent<PhotonView>();
        view.ownerId = ownerId;
        PhotonNetwork.instantiated.Add(view);
        Engine.Wake(go);
        return go;
    }

    /// <summary>What a view's owner elsewhere sends: its OnPhotonSerializeView reads it here.</summary>
    public static void Receive(PhotonView view, object[] data)
    {
        foreach (UnityEngine.MonoBehaviour m in view.gameObject.components.OfType<UnityEngine.MonoBehaviour>())
        {
            MethodInfo method = m.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                Engine.Call(m, method, new object[] { new PhotonStream(false, data), new PhotonMessageInfo() });
        }
    }
}
