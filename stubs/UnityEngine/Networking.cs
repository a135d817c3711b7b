// Stand-in for Unity's networking (UnityEngine.Networking: NetworkManager, NetworkServer, NetworkClient,
// ClientScene, NetworkIdentity, NetworkBehaviour, NetworkWriter/Reader), written from what the scripts
// in src/ call. Not Unity: peers talk over TCP on the loopback address only; the host (server and local
// client in one process) and each client poll their sockets once a frame (Engine.BeforeFrame) without
// blocking. A message is [ushort payload length][short type][payload], as the callers write it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Hosting;

namespace UnityEngine.Networking
{
    /// <summary>
    /// These attributes only mark members, and nothing here reads them, so calls to such methods
    /// and writes to such fields go through as plain C#. In UNET the weaver rewrites them into
    /// network sends and SetSyncVar calls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { }

    /// The message types: Rpc (2) and Command (5) are the ones the callers write; the rest are this stand-in's.
    public static class MsgType
    {
        public const short Rpc = 2, Spawn = 3, Command = 5, UpdateVars = 8, Scene = 9, Welcome = 10, Refused = 11;
    }

    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        public NetworkInstanceId(uint value) { Value = value; }
        public uint Value { get; }
        public bool IsEmpty() => Value == 0;
        public bool Equals(NetworkInstanceId other) => Value == other.Value;
        public override bool Equals(object obj) => obj is NetworkInstanceId n && Equals(n);
        public override int GetHashCode() => (int)Value;
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.Value == b.Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.Value != b.Value;
        public override string ToString() => Value.ToString();
    }

    public class NetworkWriter
    {
        byte[] buffer = new byte[64];
        int length;

        public int Position => length;
        public byte[] ToArray() => buffer.Take(length).ToArray();

        public void Write(byte value)
        {
            if (length == buffer.Length) Array.Resize(ref buffer, buffer.Length * 2);
            buffer[length++] = value;
        }
        public void Write(short value) => Write((ushort)value);
        public void Write(ushort value) { Write((byte)value); Write((byte)(value >> 8)); }
        public void Write(int value) => Write((uint)value);
        public void Write(uint value) { for (int i = 0; i < 4; i++) Write((byte)(value >> (8 * i))); }
        public void Write(float value) => Write(BitConverter.SingleToInt32Bits(value));
        public void Write(bool value) => Write((byte)(value ? 1 : 0));
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);
        public void Write(string value) => WriteBytesAndSize(Encoding.UTF8.GetBytes(value ?? ""));

        public void WriteBytesAndSize(byte[] bytes)
        {
            WritePackedUInt32((uint)bytes.Length);
            foreach (byte b in bytes) Write(b);
        }

        /// Seven bits a byte, low first; the top bit says another byte follows.
        public void WritePackedUInt32(uint value)
        {
            for (; value >= 0x80; value >>= 7) Write((byte)(value | 0x80));
            Write((byte)value);
        }

        public void StartMessage(short msgType) { Write((short)0); Write(msgType); }
        /// Puts the payload's length in the message's first two bytes.
        public void FinishMessage()
        {
            int n = length - 4;
            buffer[0] = (byte)n;
            buffer[1] = (byte)(n >> 8);
        }
    }

    public class NetworkReader
    {
        readonly byte[] buffer;
        int position;

        public NetworkReader(byte[] buffer) { this.buffer = buffer; }
        public int Position => position;

        public byte ReadByte()
        {
            if (position >= buffer.Length) throw new System.IO.EndOfStreamException("NetworkReader read past the end of " + buffer.Length + " bytes");
            return buffer[position++];
        }
        public ushort ReadUInt16() => (ushort)(ReadByte() | ReadByte() << 8);
        public short ReadInt16() => (short)ReadUInt16();
        public uint ReadUInt32() { uint v = 0; for (int i = 0; i < 4; i++) v |= (uint)ReadByte() << (8 * i); return v; }
        public int ReadInt32() => (int)ReadUInt32();
        public float ReadSingle() => BitConverter.Int32BitsToSingle(ReadInt32());
        public bool ReadBoolean() => ReadByte() != 0;
        public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());
        public string ReadString() => Encoding.UTF8.GetString(ReadBytesAndSize());
        public byte[] ReadBytesAndSize()
        {
            var bytes = new byte[ReadPackedUInt32()];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = ReadByte();
            return bytes;
        }
        public uint ReadPackedUInt32()
        {
            uint v = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = ReadByte();
                v |= (uint)(b & 0x7f) << shift;
                if (b < 0x80) return v;
            }
        }
    }

    public static class NetworkCRC
    {
        internal static readonly Dictionary<string, int> behaviours = new Dictionary<string, int>();
        public static void RegisterBehaviour(string name, int channel) => behaviours[name] = channel;
    }

    /// One end of a link: a TCP socket to the peer, or none for the host's own local client.
    public class NetworkConnection
    {
        public int connectionId;
        public bool isReady;
        internal Socket socket;
        readonly List<byte> inbox = new List<byte>();

        internal NetworkConnection(Socket socket, int connectionId)
        {
            this.socket = socket;
            this.connectionId = connectionId;
            if (socket != null) socket.NoDelay = true;
        }

        public string address => socket == null ? "localClient" : socket.RemoteEndPoint?.ToString();

        public bool Send(byte[] message)
        {
            // The host's local connection has no socket, so the message is dropped while success
            // is still reported. UNET's local connection hands the message to the host's own
            // client or server. A ClientRpc reaches the host only through the direct
            // NetworkClient.Handle call in SendRPCInternal.
            if (socket == null) return true;
            try { socket.Send(message); return true; }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { return false; }
        }

        public void Disconnect()
        {
            try { socket?.Close(); } catch (Exception) { }
        }

        /// Takes what has arrived without waiting; adds the whole messages; false once the peer has gone.
        internal bool Receive(List<byte[]> messages)
        {
            bool alive = true;
            try
            {
                while (socket.Poll(0, SelectMode.SelectRead))
                {
                    int n = socket.Available;
                    if (n == 0) { alive = false; break; }
                    var bytes = new byte[n];
                    inbox.AddRange(bytes.Take(socket.Receive(bytes)));
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { alive = false; }
            while (inbox.Count >= 4)
            {
                int size = 4 + (inbox[0] | inbox[1] << 8);
                if (inbox.Count < size) break;
                messages.Add(inbox.GetRange(0, size).ToArray());
                inbox.RemoveRange(0, size);
            }
            return alive;
        }

        public override string ToString() => "connectionId: " + connectionId + " address: " + address;
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        /// The prefab's name once registered for spawning; empty for an object built in the scene.
        [SerializeField] internal string assetId = "";
        internal bool isPlayer;

        public NetworkInstanceId netId { get; internal set; }
        public bool isServer { get; internal set; }
        public bool isLocalPlayer { get; internal set; }
        public bool hasAuthority { get; internal set; }
        /// The owning client's connection, on the server.
        public NetworkConnection connectionToClient { get; internal set; }
        internal NetworkBehaviour[] Behaviours => GetComponents<NetworkBehaviour>();

        internal void Clear() { netId = default; isServer = isLocalPlayer = hasAuthority = false; connectionToClient = null; }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
        static readonly Dictionary<int, (Type type, CmdDelegate call)> commands = new Dictionary<int, (Type, CmdDelegate)>();
        static readonly Dictionary<int, (Type type, CmdDelegate call)> rpcs = new Dictionary<int, (Type, CmdDelegate)>();
        uint dirtyBits;

        NetworkIdentity Identity => GetComponent<NetworkIdentity>();
        public bool isServer => Identity != null && Identity.isServer;
        public bool isLocalPlayer => Identity != null && Identity.isLocalPlayer;
        public bool hasAuthority => Identity != null && Identity.hasAuthority;
        public NetworkConnection connectionToClient => Identity?.connectionToClient;
        public uint syncVarDirtyBits => dirtyBits;

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => commands[cmdHash] = (invokeClass, func);
        protected static void RegisterRpcDelegate(Type invokeClass, int rpcHash, CmdDelegate func) => rpcs[rpcHash] = (invokeClass, func);

        /// <summary>
        /// channelId is ignored here: every message goes in order over the one TCP stream. UNET
        /// sends on the chosen channel with that channel's quality of service.
        /// </summary>
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            if (!isLocalPlayer && !hasAuthority) { Debug.LogWarning("Trying to send command for object without authority: " + cmdName); return; }
            if (NetworkClient.current?.connection == null) { Debug.LogError("Send command attempted with no client running: " + cmdName); return; }
            writer.FinishMessage();
            NetworkClient.current.connection.Send(writer.ToArray());
        }

        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer) { Debug.LogWarning("ClientRpc call on un-spawned object: " + rpcName); return; }
            writer.FinishMessage();
            byte[] message = writer.ToArray();
            NetworkServer.SendToAll(message);
            if (NetworkClient.active) NetworkClient.Handle(message);
        }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
            SetDirtyBit(dirtyBit);
            fieldValue = value;
        }
        public void SetDirtyBit(uint dirtyBit) => dirtyBits |= dirtyBit;
        public void ClearAllDirtyBits() => dirtyBits = 0;

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) => false;
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        /// Runs the registered Command or ClientRpc of the given hash on the object's behaviour of its class.
        internal static void Invoke(bool command, int hash, NetworkIdentity identity, NetworkReader reader)
        {
            if (!(command ? commands : rpcs).TryGetValue(hash, out var entry))
            {
                Debug.LogError("Found no receiver for incoming " + (command ? "command" : "rpc") + " [" + hash + "] on " + identity.name);
                return;
            }
            NetworkBehaviour target = identity.Behaviours.FirstOrDefault(b => entry.type.IsInstanceOfType(b));
            if (target != null) entry.call(target, reader);
        }
    }

    internal static class NetworkLoop
    {
        /// Spawned objects by netId: the server's on the host, the client's copies on a client.
        internal static readonly Dictionary<uint, NetworkIdentity> objects = new Dictionary<uint, NetworkIdentity>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        internal static void Hook()
        {
            Engine.BeforeFrame -= Poll;
            Engine.BeforeFrame += Poll;
        }

        static void Poll()
        {
            NetworkServer.Poll();
            NetworkClient.current?.Poll();
        }

        internal static bool Loopback(string address, out IPAddress ip)
        {
            ip = address == "localhost" ? IPAddress.Loopback : IPAddress.TryParse(address ?? "", out IPAddress a) ? a : null;
            if (ip != null && IPAddress.IsLoopback(ip)) return true;
            Debug.LogError("Network address " + address + " is not the loopback address; this stand-in only plays on this machine.");
            return false;
        }

        internal static void Forget()
        {
            foreach (NetworkIdentity id in objects.Values) if (id != null) id.Clear();
            objects.Clear();
        }
    }

    public static class NetworkServer
    {
        static TcpListener listener;
        static int nextConnectionId = 1;
        static uint nextNetId = 1;
        internal static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
        internal static NetworkConnection localConnection;

        public static bool active { get; private set; }
        /// While set, the server takes no further connections and refuses them.
        public static bool dontListen;

        internal static bool Listen(string address, int port)
        {
            if (!NetworkLoop.Loopback(address, out IPAddress ip)) return false;
            try
            {
                listener = new TcpListener(ip, port);
                listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("Server could not listen on " + address + ":" + port + ": " + e.Message);
                listener = null;
                return false;
            }
            active = true;
            // Listen clears dontListen, so a value set before hosting has no effect. UNET reads
            // dontListen before listening and then opens no port at all. Here the port stays open,
            // and each newcomer gets a Refused message and is closed.
            dontListen = false;
            nextNetId = 1;
            localConnection = new NetworkConnection(null, 0) { isReady = true };
            NetworkLoop.Hook();
            return true;
        }

        internal static void Shutdown()
        {
            if (!active) return;
            listener?.Stop();
            listener = null;
            foreach (NetworkConnection c in connections) c.Disconnect();
            connections.Clear();
            localConnection = null;
            active = false;
            NetworkLoop.Forget();
        }

        public static void SendToAll(byte[] message)
        {
            foreach (NetworkConnection c in connections) if (c.isReady) c.Send(message);
        }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn) => conn != null && SpawnObject(obj, conn);
        public static bool SpawnWithClientAuthority(GameObject obj, GameObject player) => SpawnWithClientAuthority(obj, player?.GetComponent<NetworkIdentity>()?.connectionToClient);

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity id = player.GetComponent<NetworkIdentity>();
            if (id == null) { Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity."); return false; }
            id.isPlayer = true;
            return SpawnObject(player, conn);
        }

        /// Spawns the objects of the loaded scene that carry a NetworkIdentity.
        internal static void SpawnObjects()
        {
            foreach (NetworkIdentity id in Engine.Scripts<NetworkIdentity>().ToList())
                if (id.netId.IsEmpty() && id.assetId == "") SpawnObject(id.gameObject, null);
        }

        static bool SpawnObject(GameObject obj, NetworkConnection owner)
        {
            if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return false; }
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
            if (id == null) { Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj); return false; }
            id.netId = new NetworkInstanceId(nextNetId++);
            id.isServer = true;
            id.connectionToClient = owner;
            id.hasAuthority = owner == null || owner == localConnection;
            id.isLocalPlayer = id.isPlayer && owner == localConnection;
            NetworkLoop.objects[id.netId.Value] = id;
            foreach (NetworkConnection c in connections) if (c.isReady) c.Send(SpawnMessage(id, c));
            return true;
        }

        static byte[] SpawnMessage(NetworkIdentity id, NetworkConnection to)
        {
            var w = new NetworkWriter();
            w.StartMessage(MsgType.Spawn);
            w.Write(id.netId);
            w.Write(id.assetId);
            w.Write(id.gameObject.name);
            w.Write(id.transform.position);
            w.Write(id.transform.rotation);
            w.Write(id.isPlayer && id.connectionToClient == to);
            w.Write(id.connectionToClient == to);
            foreach (NetworkBehaviour b in id.Behaviours)
            {
                var state = new NetworkWriter();
                b.OnSerialize(state, true);
                w.WriteBytesAndSize(state.ToArray());
            }
            w.FinishMessage();
            return w.ToArray();
        }

        internal static void Poll()
        {
            if (!active) return;
            while (listener != null && listener.Pending()) Accept(listener.AcceptSocket());
            foreach (NetworkConnection c in connections.ToList())
            {
                var messages = new List<byte[]>();
                bool alive = c.Receive(messages);
                foreach (byte[] m in messages) if (active) Handle(c, m);
                if (!alive && connections.Remove(c))
                {
                    c.Disconnect();
                    Debug.Log("Client left: " + c.connectionId);
                    NetworkManager.singleton?.OnServerDisconnect(c);
                }
            }
            SendDirtyVars();
        }

        static void Accept(Socket socket)
        {
            var conn = new NetworkConnection(socket, nextConnectionId++);
            if (dontListen)
            {
                var refused = new NetworkWriter();
                refused.StartMessage(MsgType.Refused);
                refused.FinishMessage();
                conn.Send(refused.ToArray());
                conn.Disconnect();
                Debug.Log("Refused a connection: this host takes no more players.");
                return;
            }
            connections.Add(conn);
            var welcome = new NetworkWriter();
            welcome.StartMessage(MsgType.Welcome);
            welcome.Write(conn.connectionId);
            welcome.FinishMessage();
            conn.Send(welcome.ToArray());
            foreach (NetworkIdentity id in NetworkLoop.objects.Values.ToList()) conn.Send(SpawnMessage(id, conn));
            conn.isReady = true;
            Debug.Log("Client joined: " + conn.connectionId);
            NetworkManager.singleton?.OnServerConnect(conn);
        }

        static void Handle(NetworkConnection conn, byte[] message)
        {
            var r = new NetworkReader(message);
            r.ReadUInt16();
            if (r.ReadInt16() != MsgType.Command) return;
            int hash = (int)r.ReadPackedUInt32();
            NetworkInstanceId netId = r.ReadNetworkId();
            if (!NetworkLoop.objects.TryGetValue(netId.Value, out NetworkIdentity id) || id == null)
                Debug.LogWarning("Instance not found when handling Command message [netId=" + netId + "]");
            else if (id.connectionToClient != conn)
                Debug.LogWarning("Command for object without authority [netId=" + netId + "]");
            else
                NetworkBehaviour.Invoke(true, hash, id, r);
        }

        /// SyncVars changed on the server go to every client: one message per changed behaviour.
        static void SendDirtyVars()
        {
            foreach (NetworkIdentity id in NetworkLoop.objects.Values.ToList())
            {
                if (id == null) continue;
                NetworkBehaviour[] behaviours = id.Behaviours;
                for (int i = 0; i < behaviours.Length; i++)
                {
                    if (behaviours[i].syncVarDirtyBits == 0) continue;
                    var state = new NetworkWriter();
                    if (behaviours[i].OnSerialize(state, false))
                    {
                        var w = new NetworkWriter();
                        w.StartMessage(MsgType.UpdateVars);
                        w.Write(id.netId);
                        w.WritePackedUInt32((uint)i);
                        w.WriteBytesAndSize(state.ToArray());
                        w.FinishMessage();
                        SendToAll(w.ToArray());
                    }
                    behaviours[i].ClearAllDirtyBits();
                }
            }
        }
    }

    public static class ClientScene
    {
        public static bool ready { get; internal set; }
        public static void RegisterPrefab(GameObject prefab)
        {
            NetworkIdentity id = prefab?.GetComponent<NetworkIdentity>();
            if (id == null) { Debug.LogError("Could not register '" + prefab + "' since it contains no NetworkIdentity component"); return; }
            // The prefab's name becomes its asset id when none is set. Two registered prefabs with
            // the same name therefore share one entry, and the later one wins. UNET uses an asset
            // id fixed in the editor instead.
            if (id.assetId == "") id.assetId = prefab.name;
            NetworkLoop.prefabs[id.assetId] = prefab;
        }
    }

    public class NetworkClient
    {
        internal static NetworkClient current;
        public static bool active { get; internal set; }
        public NetworkConnection connection { get; private set; }
        TcpClient tcp;
        Task connecting;
        string target;
        internal bool local, refused;

        internal static NetworkClient ConnectLocal()
        {
            current = new NetworkClient { local = true, connection = NetworkServer.localConnection };
            active = true;
            ClientScene.ready = true;
            return current;
        }

        internal static NetworkClient Connect(string address, int port)
        {
            if (!NetworkLoop.Loopback(address, out IPAddress ip)) return null;
            current = new NetworkClient { tcp = new TcpClient(AddressFamily.InterNetwork), target = address + ":" + port };
            current.connecting = current.tcp.ConnectAsync(ip, port);
            active = true;
            NetworkLoop.Hook();
            return current;
        }

        internal void Shutdown()
        {
            if (current == this) { current = null; active = false; ClientScene.ready = false; }
            if (!local) { connection?.Disconnect(); tcp?.Dispose(); NetworkLoop.Forget(); }
            connection = null;
        }

        internal void Poll()
        {
            if (local) return;
            if (connecting != null)
            {
                if (!connecting.IsCompleted) return;
                bool failed = connecting.IsFaulted || connecting.IsCanceled;
                connecting = null;
                if (failed)
                {
                    Debug.Log("Could not connect to the host at " + target);
                    Left();
                    return;
                }
                connection = new NetworkConnection(tcp.Client, 0);
            }
            var messages = new List<byte[]>();
            bool alive = connection.Receive(messages);
            foreach (byte[] m in messages) if (current == this) Handle(m);
            if (!alive && current == this)
            {
                if (!refused) Debug.Log("Disconnected from the host at " + target);
                Left();
            }
        }

        void Left()
        {
            NetworkConnection conn = connection ?? new NetworkConnection(null, 0);
            Shutdown();
            NetworkManager.singleton?.OnClientDisconnect(conn);
        }

        /// A message from the server; on the host only ClientRpcs come here, looped back.
        internal static void Handle(byte[] message)
        {
            var r = new NetworkReader(message);
            r.ReadUInt16();
            short type = r.ReadInt16();
            switch (type)
            {
                case MsgType.Welcome:
                    current.connection.connectionId = r.ReadInt32();
                    current.connection.isReady = true;
                    ClientScene.ready = true;
                    Debug.Log("Connected to the host at " + current.target);
                    NetworkManager.singleton?.OnClientConnect(current.connection);
                    break;
                case MsgType.Refused:
                    Debug.Log("Refused by the host at " + current.target + ": it takes no more players.");
                    current.refused = true;
                    break;
                case MsgType.Spawn: Spawn(r); break;
                case MsgType.Scene:
                    Engine.LoadScene(r.ReadInt32());
                    break;
                case MsgType.Rpc:
                case MsgType.UpdateVars:
                    int hash = type == MsgType.Rpc ? (int)r.ReadPackedUInt32() : 0;
                    NetworkInstanceId netId = r.ReadNetworkId();
                    if (!NetworkLoop.objects.TryGetValue(netId.Value, out NetworkIdentity id) || id == null)
                        Debug.LogWarning("Did not find target for message " + type + " [netId=" + netId + "]");
                    else if (type == MsgType.Rpc)
                        NetworkBehaviour.Invoke(false, hash, id, r);
                    else
                        id.Behaviours[r.ReadPackedUInt32()].OnDeserialize(new NetworkReader(r.ReadBytesAndSize()), false);
                    break;
            }
        }

        static void Spawn(NetworkReader r)
        {
            NetworkInstanceId netId = r.ReadNetworkId();
            string assetId = r.ReadString(), name = r.ReadString();
            Vector3 position = r.ReadVector3();
            Quaternion rotation = r.ReadQuaternion();
            bool localPlayer = r.ReadBoolean(), authority = r.ReadBoolean();
            NetworkIdentity id = null;
            Engine.Build(() =>
            {
                // A scene object is matched by GameObject name: the first unspawned scene identity
                // with that name is taken. UNET matches scene objects by a per-object scene id
                // instead.
                if (assetId == "")
                    id = Engine.Scripts<NetworkIdentity>().FirstOrDefault(i => i.netId.IsEmpty() && i.assetId == "" && i.name == name);
                else if (NetworkLoop.prefabs.TryGetValue(assetId, out GameObject prefab))
                    id = Object.Instantiate(prefab, position, rotation).GetComponent<NetworkIdentity>();
                if (id == null) return;
                id.netId = netId;
                id.isPlayer = id.isLocalPlayer = localPlayer;
                id.hasAuthority = authority;
                NetworkLoop.objects[netId.Value] = id;
                foreach (NetworkBehaviour b in id.Behaviours) b.OnDeserialize(new NetworkReader(r.ReadBytesAndSize()), true);
            });
            if (id == null) Debug.LogError("Failed to spawn " + (assetId == "" ? "scene object " + name : "prefab " + assetId) + " [netId=" + netId + "]");
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public GameObject playerPrefab;
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        public NetworkClient client;

        void Awake() => singleton = this;

        void Register()
        {
            singleton = this;
            if (playerPrefab != null) ClientScene.RegisterPrefab(playerPrefab);
            foreach (GameObject p in spawnPrefabs) if (p != null) ClientScene.RegisterPrefab(p);
        }

        public NetworkClient StartHost()
        {
            Shutdown();
            Register();
            if (!NetworkServer.Listen(networkAddress, networkPort)) return null;
            client = NetworkClient.ConnectLocal();
            Debug.Log("Hosting on " + networkAddress + ":" + networkPort);
            NetworkServer.SpawnObjects();
            OnServerConnect(NetworkServer.localConnection);
            return client;
        }

        public NetworkClient StartClient()
        {
            Shutdown();
            Register();
            client = NetworkClient.Connect(networkAddress, networkPort);
            if (client != null) Debug.Log("Joining " + networkAddress + ":" + networkPort);
            return client;
        }

        public void StopHost()
        {
            if (!NetworkServer.active) return;
            Shutdown();
            Debug.Log("Host stopped");
        }

        public void StopClient()
        {
            if (client == null) return;
            Shutdown();
            Debug.Log("Client stopped");
        }

        void Shutdown()
        {
            client?.Shutdown();
            NetworkClient.current?.Shutdown();
            client = null;
            NetworkServer.Shutdown();
        }

        /// The server loads the scene and every client follows.
        public virtual void ServerChangeScene(int sceneIndex)
        {
            if (!NetworkServer.active) return;
            var w = new NetworkWriter();
            w.StartMessage(MsgType.Scene);
            w.Write(sceneIndex);
            w.FinishMessage();
            NetworkServer.SendToAll(w.ToArray());
            Application.LoadLevel(sceneIndex);
        }

        /// <summary>
        /// Here the server adds the player itself as soon as a connection joins, the host's own
        /// included. An override that does not call this base gets no player. In UNET the player is
        /// added when the client sends its AddPlayer request after OnClientConnect.
        /// </summary>
        public virtual void OnServerConnect(NetworkConnection conn) => OnServerAddPlayer(conn, 0);
        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null) return;
            Engine.Build(() => NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab, playerPrefab.transform.position, playerPrefab.transform.rotation), playerControllerId));
        }
        public virtual void OnServerDisconnect(NetworkConnection conn) { }
        public virtual void OnClientConnect(NetworkConnection conn) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) { }
    }
}
