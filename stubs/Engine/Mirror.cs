// Stand-in for the Mirror networking library, plain: one process in host mode. Commands and
// ClientRpcs are ordinary calls that run where they are called; a SyncVar's hook is called when a
// changed value is seen after a frame's updates. Between processes only connections travel: the
// host listens on a TCP port, a client connects to it, and either side sees the other close.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public bool requiresAuthority = true; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }

    /// <summary>
    /// A plain list: adding, removing or changing items is not recorded, sent or announced by any
    /// callback, unlike Mirror's SyncList, which tracks each change for clients.
    /// </summary>
    public class SyncList<T> : List<T> { }

    public class NetworkConnection
    {
        public readonly int connectionId;
        public NetworkIdentity identity;
        internal TcpClient socket;
        public NetworkConnection(int connectionId) { this.connectionId = connectionId; }
        public override string ToString() => "connection(" + connectionId + ")";
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public NetworkConnectionToClient(int connectionId) : base(connectionId) { }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId { get; internal set; }
        public NetworkConnectionToClient connectionToClient { get; internal set; }
        internal bool spawned;
        public bool isServer => spawned && NetworkServer.active;
        public bool hasAuthority => spawned && connectionToClient != null && connectionToClient == NetworkServer.localConnection;

        internal IEnumerable<NetworkBehaviour> Behaviours => gameObject.GetComponentsInTree<NetworkBehaviour>();

        void OnDestroy()
        {
            if (!spawned) return;
            spawned = false;
            NetworkServer.spawned.Remove(netId);
            foreach (NetworkBehaviour b in Behaviours) b.OnStopClient();
            if (connectionToClient != null && connectionToClient.identity == this) connectionToClient.identity = null;
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        internal Dictionary<FieldInfo, object> seen;
        public NetworkIdentity netIdentity => GetComponent<NetworkIdentity>();
        public bool isServer => netIdentity != null && netIdentity.isServer;
        public bool hasAuthority => netIdentity != null && netIdentity.hasAuthority;
        public NetworkConnectionToClient connectionToClient => netIdentity.connectionToClient;

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartAuthority() { }

        static readonly Dictionary<Type, (FieldInfo, MethodInfo)[]> hooks = new Dictionary<Type, (FieldInfo, MethodInfo)[]>();
        internal (FieldInfo field, MethodInfo hook)[] Hooks()
        {
            Type type = GetType();
            if (hooks.TryGetValue(type, out var found)) return found;
            var list = new List<(FieldInfo, MethodInfo)>();
            for (Type t = type; t != typeof(NetworkBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    string hook = f.GetCustomAttribute<SyncVarAttribute>()?.hook;
                    if (hook != null) list.Add((f, t.GetMethod(hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)));
                }
            return hooks[type] = list.ToArray();
        }

        internal void CheckSyncVars()
        {
            if (seen == null) { seen = Hooks().ToDictionary(h => h.field, h => h.field.GetValue(this)); return; }
            foreach (var (field, hook) in Hooks())
            {
                object old = seen[field], now = field.GetValue(this);
                if (Equals(old, now)) continue;
                seen[field] = now;
                try { hook.Invoke(this, new[] { old, now }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
    }

    public static class NetworkTime
    {
        /// <summary>Round trip time in seconds; nothing crosses the wire here, so it stays 0.</summary>
        public static double rtt;
    }

    public static class NetworkServer
    {
        public static bool active { get; internal set; }
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        internal static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        public static NetworkConnectionToClient localConnection { get; internal set; }
        static uint nextNetId = 1;

        static NetworkServer()
        {
            Host.AfterUpdate += CheckSyncVars;
        }

        internal static void CheckSyncVars()
        {
            foreach (NetworkIdentity identity in spawned.Values.ToList())
                if (identity) foreach (NetworkBehaviour b in identity.Behaviours) b.CheckSyncVars();
        }

        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogError("Spawn: " + obj.name + " has no NetworkIdentity"); return; }
            // Spawning while the server is inactive returns quietly here, where Mirror reports an
            // error in the log; an object that is already spawned is also skipped without a
            // message.
            if (identity.spawned || !active) return;
            identity.netId = nextNetId++;
            identity.connectionToClient = ownerConnection as NetworkConnectionToClient;
            identity.spawned = true;
            spawned[identity.netId] = identity;
            List<NetworkBehaviour> behaviours = identity.Behaviours.ToList();
            foreach (NetworkBehaviour b in behaviours) b.CheckSyncVars();
            foreach (NetworkBehaviour b in behaviours) Call(b.OnStartServer);
            foreach (NetworkBehaviour b in behaviours) Call(b.OnStartClient);
            if (identity.hasAuthority) foreach (NetworkBehaviour b in behaviours) Call(b.OnStartAuthority);
        }

        static void Call(Action callback)
        {
            try { callback(); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Spawns the network objects of a scene that has just loaded.</summary>
        public static void SpawnObjects()
        {
            foreach (NetworkIdentity identity in Host.AllLive<NetworkIdentity>()) Spawn(identity.gameObject);
        }

        public static void Destroy(GameObject obj) => UnityEngine.Object.Destroy(obj);

        /// <summary>
        /// Always returns true, even when the player has no NetworkIdentity: conn.identity then
        /// becomes null and Spawn logs an error, while Mirror's version returns false in that case.
        /// </summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player)
        {
            conn.identity = player.GetComponent<NetworkIdentity>();
            Spawn(player, conn);
            return true;
        }

        public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, bool keepAuthority = false)
        {
            NetworkIdentity old = conn.identity;
            if (old != null && !keepAuthority) old.connectionToClient = null;
            return AddPlayerForConnection(conn, player);
        }

        public static void DestroyPlayerForConnection(NetworkConnection conn)
        {
            foreach (NetworkIdentity identity in spawned.Values.Where(i => i.connectionToClient == conn).ToList()) Destroy(identity.gameObject);
            conn.identity = null;
        }
    }

    public static class NetworkClient
    {
        public static bool active { get; internal set; }
        public static bool isConnected { get; internal set; }
        /// <summary>On a host, the local connection: its identity is this process's player.</summary>
        public static NetworkConnection connection { get; internal set; }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        /// <summary>The stand-in's own setting: the TCP port that a host listens on and a client connects to.</summary>
        public static int port = 7777;
        public string networkAddress = "localhost";
        public GameObject playerPrefab;
        public List<GameObject> spawnPrefabs = new List<GameObject>();

        TcpListener listener;
        TcpClient client;
        int nextConnectionId = 1;
        readonly ConcurrentQueue<Action> events = new ConcurrentQueue<Action>();

        public virtual void Awake()
        {
            if (singleton != null && singleton != this) { Destroy(gameObject); return; }
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public virtual void Update()
        {
            while (events.TryDequeue(out Action handle)) handle();
        }

        /// <summary>The network stops with its manager.</summary>
        public virtual void OnDestroy()
        {
            if (singleton != this) return;
            listener?.Stop();
            client?.Close();
            NetworkServer.active = NetworkClient.active = NetworkClient.isConnected = false;
            foreach (NetworkConnectionToClient conn in NetworkServer.connections.Values) conn.socket?.Close();
            NetworkServer.connections.Clear();
            NetworkServer.spawned.Clear();
            NetworkServer.localConnection = null;
            NetworkClient.connection = null;
        }

        public void StartHost()
        {
            NetworkServer.active = true;
            NetworkClient.active = true;
            NetworkServer.connections.Clear();
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            OnStartServer();
            var local = new NetworkConnectionToClient(0);
            NetworkServer.localConnection = local;
            NetworkClient.connection = local;
            NetworkServer.connections[0] = local;
            NetworkClient.isConnected = true;
            OnStartClient();
            OnServerConnect(local);
            OnClientConnect();
            OnServerAddPlayer(local);
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient socket = listener.AcceptTcpClient();
                    var conn = new NetworkConnectionToClient(Interlocked.Increment(ref nextConnectionId) - 1) { socket = socket };
                    events.Enqueue(() =>
                    {
                        NetworkServer.connections[conn.connectionId] = conn;
                        OnServerConnect(conn);
                        OnServerAddPlayer(conn);
                    });
                    WatchClose(socket, () =>
                    {
                        if (!NetworkServer.connections.Remove(conn.connectionId)) return;
                        OnServerDisconnect(conn);
                    });
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>Reads until the other side closes; nothing that arrives is used.</summary>
        void WatchClose(TcpClient socket, Action closed)
        {
            Task.Run(() =>
            {
                var buffer = new byte[256];
                try { while (socket.GetStream().Read(buffer, 0, buffer.Length) > 0) { } }
                catch (Exception) { }
                events.Enqueue(closed);
            });
        }

        public void StartClient()
        {
            NetworkClient.active = true;
            OnStartClient();
            string address = networkAddress;
            Task.Run(async () =>
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(address)) throw new SocketException();
                    var socket = new TcpClient();
                    await socket.ConnectAsync(address, port).WaitAsync(TimeSpan.FromSeconds(5));
                    client = socket;
                    events.Enqueue(() =>
                    {
                        NetworkClient.isConnected = true;
                        NetworkClient.connection = new NetworkConnection(0);
                        OnClientConnect();
                    });
                    WatchClose(socket, ClientClosed);
                }
                catch (Exception) { events.Enqueue(ClientClosed); }
            });
        }

        void ClientClosed()
        {
            NetworkClient.isConnected = false;
            NetworkClient.active = false;
            NetworkClient.connection = null;
            OnClientDisconnect();
        }

        /// <summary>Loads the scene on the server, spawns its network objects, and readies every connection.</summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            void Loaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
            {
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= Loaded;
                NetworkServer.SpawnObjects();
                OnServerSceneChanged(newSceneName);
                foreach (NetworkConnectionToClient conn in NetworkServer.connections.Values.ToList()) OnServerReady(conn);
            }
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += Loaded;
            UnityEngine.SceneManagement.SceneManager.LoadScene(newSceneName);
        }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) => NetworkServer.DestroyPlayerForConnection(conn);
        /// <summary>
        /// Instantiates the prefab at its saved position; Mirror's version places the player at a
        /// registered start position when one exists.
        /// </summary>
        public virtual void OnServerAddPlayer(NetworkConnection conn)
        {
            if (playerPrefab != null) NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab));
        }
        /// <summary>
        /// Empty here, unlike Mirror, whose default marks the connection ready so that the server
        /// starts sending it the spawned objects.
        /// </summary>
        public virtual void OnServerReady(NetworkConnection conn) { }
        public virtual void OnServerSceneChanged(string sceneName) { }
        public virtual void OnClientConnect() { }
        public virtual void OnClientDisconnect() { }
    }
}
