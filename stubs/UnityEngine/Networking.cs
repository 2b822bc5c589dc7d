// Stand-in for the Unity engine: UNET's high-level networking, with this process as the host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    /// <summary>A plain field here: the host's copy is the only copy.</summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class SyncVarAttribute : Attribute { }
    /// <summary>A plain method here: on the host a command runs where it is called.</summary>
    [AttributeUsage(AttributeTargets.Method)] public sealed class CommandAttribute : Attribute { }
    /// <summary>A plain method here: an RPC runs on the host's own copy.</summary>
    [AttributeUsage(AttributeTargets.Method)] public sealed class ClientRpcAttribute : Attribute { }

    /// <summary>The id the server gives a spawned object; 0 means not spawned.</summary>
    [Serializable]
    public struct NetworkInstanceId
    {
        readonly uint value;
        public NetworkInstanceId(uint value) { this.value = value; }

        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.value == b.value; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.value != b.value; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId id && id.value == value; }
        public override int GetHashCode() { return (int)value; }
        public override string ToString() { return value.ToString(); }
    }

    /// <summary>A connection as the server sees it. The host's own local client is connection 0.</summary>
    public class NetworkConnection
    {
        public int connectionId;
        internal NetworkConnection(int connectionId) { this.connectionId = connectionId; }
    }

    /// <summary>The client side of a manager. On the host it is connected at once; a joining client is never answered here.</summary>
    public class NetworkClient
    {
        public bool isConnected { get; internal set; }
        internal NetworkConnection connection;
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        [NonSerialized] internal NetworkInstanceId id;
        [NonSerialized] internal bool spawned, localPlayer;
        [NonSerialized] internal NetworkConnection owner;

        public NetworkInstanceId netId { get { return id; } }
        public bool isServer { get { return spawned; } }
        public bool isLocalPlayer { get { return localPlayer; } }
    }

    /// <summary>A script on a networked object; its state comes from the object's NetworkIdentity.</summary>
    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity Identity() { return GetComponent<NetworkIdentity>(); }
        public bool isServer { get { var id = Identity(); return id != null && id.isServer; } }
        public bool isLocalPlayer { get { var id = Identity(); return id != null && id.isLocalPlayer; } }

        /// <summary>Called when the object becomes this process's player, after its Awake and before its Start.</summary>
        public virtual void OnStartLocalPlayer() { }
    }

    public static class NetworkServer
    {
        static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
        static readonly List<NetworkIdentity> spawnedObjects = new List<NetworkIdentity>();
        static uint lastNetId;
        static string changingToScene;
        internal static NetworkManager manager;
        internal static NetworkConnection hostConnection;
        /// <summary>Set when a scene the server asked for is built; the manager acts on it in its Update, once the scene's Starts ran.</summary>
        internal static string readyScene;

        static NetworkServer()
        {
            Engine.SceneLoaded += name =>
            {
                if (active && name == changingToScene) { changingToScene = null; readyScene = name; }
            };
        }

        public static bool active { get; private set; }

        /// <summary>Gives the object a fresh netId and makes it a server object (and, on the host, a client one).</summary>
        public static void Spawn(GameObject obj)
        {
            if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            var identity = obj ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity == null) { Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj); return; }
            if (identity.spawned) return;
            identity.id = new NetworkInstanceId(++lastNetId);
            identity.spawned = true;
            spawnedObjects.Add(identity);
        }

        public static void Destroy(GameObject obj)
        {
            if (!obj) { Debug.LogError("NetworkServer Destroy: the object is null"); return; }
            spawnedObjects.Remove(obj.GetComponent<NetworkIdentity>());
            Object.Destroy(obj);
        }

        /// <summary>
        /// The host's stand-in for a remote player dropping out: the server hears the connection with
        /// this id close (OnLobbyServerDisconnect on a lobby manager) and destroys that player's objects.
        /// </summary>
        public static void SimulateDisconnect(int connectionId)
        {
            var conn = connections.FirstOrDefault(c => c.connectionId == connectionId) ?? new NetworkConnection(connectionId);
            connections.Remove(conn);
            manager.ServerDisconnect(conn);
        }

        internal static NetworkConnection Listen(NetworkManager owner)
        {
            active = true;
            manager = owner;
            hostConnection = new NetworkConnection(0);
            connections.Add(hostConnection);
            return hostConnection;
        }

        /// <summary>Stops serving: every spawned object goes, as the host's client drops them all.</summary>
        internal static void Shutdown()
        {
            foreach (var identity in spawnedObjects) if (identity) Object.Destroy(identity.gameObject);
            spawnedObjects.Clear();
            connections.Clear();
            active = false;
            manager = null;
            hostConnection = null;
            changingToScene = readyScene = null;
        }

        internal static void AddPlayerForConnection(NetworkConnection conn, GameObject player)
        {
            var identity = player.GetComponent<NetworkIdentity>();
            identity.owner = conn;
            Spawn(player);
            if (conn != hostConnection) return;
            identity.localPlayer = true;
            foreach (var b in player.GetComponents<NetworkBehaviour>()) b.OnStartLocalPlayer();
        }

        /// <summary>The connection's new player takes over; the old one stays where it is but is no longer the local player.</summary>
        internal static void ReplacePlayerForConnection(NetworkConnection conn, GameObject player)
        {
            foreach (var old in spawnedObjects.Where(i => i && i.owner == conn)) old.localPlayer = false;
            AddPlayerForConnection(conn, player);
        }

        internal static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var identity in spawnedObjects.Where(i => i && i.owner == conn).ToList()) Destroy(identity.gameObject);
        }

        /// <summary>The server and (on the host) its client move to another scene, built next frame.</summary>
        internal static void ChangeScene(string sceneName)
        {
            changingToScene = sceneName;
            SceneManager.LoadScene(sceneName);
        }

        /// <summary>A fresh world (Engine.Reset): no server, no manager, netIds from 1 again; the objects are gone already.</summary>
        internal static void ResetNetworking()
        {
            spawnedObjects.Clear();
            Shutdown();
            lastNetId = 0;
            NetworkManager.singleton = null;
        }
    }

    /// <summary>
    /// One manager lives across scene loads (a second one destroys itself). StartHost serves from this
    /// process with its own client as connection 0; StartClient only records the address, as no
    /// remote server is rebuilt to answer it.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        [field: NonSerialized] public NetworkClient client { get; private set; }
        /// <summary>The scene hosting or joining started from; StopHost / StopClient go back to it.</summary>
        [NonSerialized] internal string startScene = "";

        void Awake()
        {
            if (singleton != null && singleton != this) { Destroy(gameObject); return; }
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        void Update()
        {
            if (NetworkServer.manager != this || NetworkServer.readyScene == null) return;
            string scene = NetworkServer.readyScene;
            NetworkServer.readyScene = null;
            ServerSceneReady(scene);
        }

        public NetworkClient StartHost()
        {
            if (NetworkServer.active || client != null) { Debug.LogWarning("NetworkManager: already started"); return client; }
            startScene = Engine.ActiveScene;
            var conn = NetworkServer.Listen(this);
            ServerStarted();
            client = new NetworkClient { isConnected = true, connection = conn };
            ServerConnect(conn);
            ServerAddPlayer(conn);
            return client;
        }

        public NetworkClient StartClient()
        {
            if (client != null) { Debug.LogWarning("NetworkManager: client already started"); return client; }
            startScene = Engine.ActiveScene;
            Debug.Log("NetworkManager StartClient address:" + networkAddress);
            client = new NetworkClient();
            return client;
        }

        public void StopHost()
        {
            LeaveAsClient();
            if (NetworkServer.manager == this) NetworkServer.Shutdown();
            ReturnToOfflineScene();
        }

        /// <summary>On the host the local client's objects are the server's, so leaving as a client stops the host.</summary>
        public void StopClient()
        {
            if (NetworkServer.manager == this) { StopHost(); return; }
            LeaveAsClient();
            ReturnToOfflineScene();
        }

        void LeaveAsClient()
        {
            var left = client;
            client = null;
            if (left != null && left.isConnected) { left.isConnected = false; ClientDisconnect(left.connection); }
        }

        void ReturnToOfflineScene()
        {
            string scene = OfflineScene;
            if (!string.IsNullOrEmpty(scene)) SceneManager.LoadScene(scene);
        }

        // What the engine's manager does at each step of hosting; the lobby manager does its own.
        internal virtual string OfflineScene { get { return startScene; } }
        internal virtual void ServerStarted() { }
        internal virtual void ServerConnect(NetworkConnection conn) { }
        internal virtual void ServerAddPlayer(NetworkConnection conn) { }
        internal virtual void ServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }
        internal virtual void ServerSceneReady(string scene) { }
        internal virtual void ClientDisconnect(NetworkConnection conn) { }
    }

    /// <summary>
    /// Each connection gets a lobby player in the first free slot, kept across scene loads. When
    /// every lobby player has sent ready, the server loads the play scene and, once it is built,
    /// gives each connection its game player.
    /// </summary>
    public class NetworkLobbyManager : NetworkManager
    {
        public NetworkLobbyPlayer lobbyPlayerPrefab;
        public GameObject gamePlayerPrefab;
        public string lobbyScene = "";
        public string playScene = "";
        const int MaxPlayers = 4;
        [NonSerialized] public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];

        public virtual void OnLobbyServerConnect(NetworkConnection conn) { }
        public virtual void OnLobbyServerDisconnect(NetworkConnection conn) { }
        public virtual void OnLobbyClientDisconnect(NetworkConnection conn) { }

        internal override string OfflineScene { get { return string.IsNullOrEmpty(lobbyScene) ? startScene : lobbyScene; } }
        internal override void ServerStarted() { lobbySlots = new NetworkLobbyPlayer[MaxPlayers]; }
        internal override void ServerConnect(NetworkConnection conn) { OnLobbyServerConnect(conn); }

        internal override void ServerAddPlayer(NetworkConnection conn)
        {
            int slot = Array.FindIndex(lobbySlots, p => p == null);
            var go = (GameObject)Instantiate(lobbyPlayerPrefab.gameObject, Vector3.zero, Quaternion.identity);
            lobbySlots[slot] = go.GetComponent<NetworkLobbyPlayer>();
            DontDestroyOnLoad(go);
            NetworkServer.AddPlayerForConnection(conn, go);
        }

        internal override void ServerDisconnect(NetworkConnection conn)
        {
            for (int i = 0; i < lobbySlots.Length; i++)
                if (lobbySlots[i] != null && lobbySlots[i].GetComponent<NetworkIdentity>().owner == conn) lobbySlots[i] = null;
            OnLobbyServerDisconnect(conn);
            base.ServerDisconnect(conn);
        }

        internal override void ClientDisconnect(NetworkConnection conn) { OnLobbyClientDisconnect(conn); }

        /// <summary>A lobby player said ready: when all have, and the lobby is still showing, the play scene loads.</summary>
        internal void PlayerReady(NetworkLobbyPlayer player)
        {
            player.readyToBegin = true;
            var players = lobbySlots.Where(p => p != null).ToList();
            if (players.All(p => p.readyToBegin) && Engine.ActiveScene == OfflineScene) NetworkServer.ChangeScene(playScene);
        }

        internal override void ServerSceneReady(string scene)
        {
            if (scene != playScene) return;
            foreach (var lobbyPlayer in lobbySlots.Where(p => p != null).ToList())
            {
                var conn = lobbyPlayer.GetComponent<NetworkIdentity>().owner;
                NetworkServer.ReplacePlayerForConnection(conn, (GameObject)Instantiate(gamePlayerPrefab, Vector3.zero, Quaternion.identity));
            }
        }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        [NonSerialized] public bool readyToBegin;

        /// <summary>Tells the lobby manager hosting this player that it is ready to begin.</summary>
        public void SendReadyToBeginMessage()
        {
            var lobby = NetworkServer.manager as NetworkLobbyManager;
            if (lobby == null || !lobby.lobbySlots.Contains(this)) { Debug.LogWarning("SendReadyToBeginMessage: not in a hosted lobby"); return; }
            lobby.PlayerReady(this);
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    /// <summary>Placeholder: the scripts name this namespace in a using directive but use none of its types.</summary>
    internal static class NetworkSystemPlaceholder { }
}

namespace UnityEngine.Networking.Match
{
    /// <summary>Placeholder: the scripts name this namespace in a using directive but use none of its types.</summary>
    internal static class MatchPlaceholder { }
}
