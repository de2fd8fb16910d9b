/*
 * Stand-in for Mirror (Mirror): host and client over TCP on this machine, player spawning,
 * Commands, TargetRpcs and SyncVars. There is no weaver: a [Command] or [TargetRpc] method hands
 * its name and arguments to Send, and the receiving side calls the method's body by reflection. A
 * SyncVar's Network property hands its value to SetSyncVar. Messages are handled on the loop's
 * thread, in NetworkManager.Update.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace Mirror
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        /// <summary>
        /// requiresAuthority is never read: Handle runs a received Command on whatever spawned
        /// object its netId names. Mirror, when it is true, drops a Command from a connection that
        /// does not own the object.
        /// </summary>
        public bool requiresAuthority = true;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class TargetRpcAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { }

    public class NetworkConnection
    {
        /// <summary>Null for the host's own client, which runs in the server's process.</summary>
        internal Stream stream;
        internal NetworkBehaviour identity;

        internal void Send(byte[] message)
        {
            if (stream == null) return;
            try
            {
                stream.Write(BitConverter.GetBytes(message.Length), 0, 4);
                stream.Write(message, 0, message.Length);
            }
            catch (IOException) { }
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] public uint netId;
        [NonSerialized] public bool isLocalPlayer, isServer;
        [NonSerialized] public NetworkConnection connectionToClient;

        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStopServer() { }

        /// <summary>Sets the field; on the server it also sends the value to every client.</summary>
        protected void SetSyncVar<T>(ref T field, T value, string fieldName)
        {
            field = value;
            // Each set is sent at once, even when the value is unchanged. Mirror's generated
            // setter skips an equal value and sends changes later with the object's dirty state.
            if (isServer) NetworkManager.singleton.SendToClients(NetworkManager.Message(3, this, fieldName, value, typeof(T)));
        }

        /// <summary>False where the method's body must run here: a Command on the server, a
        /// TargetRpc on a client or for the host's own client. Else it sends the call and is true.</summary>
        protected bool Send(string method, params object[] args)
        {
            MethodInfo info = NetworkManager.Method(this, method);
            NetworkManager manager = NetworkManager.singleton;
            bool command = info.IsDefined(typeof(CommandAttribute));
            if (command == isServer) return false;
            NetworkConnection target = command ? manager.toServer
                : info.GetParameters()[0].ParameterType == typeof(NetworkConnection) ? (NetworkConnection) args[0] : connectionToClient;
            if (target.stream == null) return false;
            target.Send(NetworkManager.Message(4, this, method, args, null));
            return true;
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public GameObject playerPrefab;
        public string networkAddress = "localhost";
        public int port = 7777;

        internal NetworkConnection toServer;
        private readonly List<NetworkConnection> connections = new List<NetworkConnection>();
        internal static readonly Dictionary<uint, NetworkBehaviour> spawned = new Dictionary<uint, NetworkBehaviour>();
        private readonly ConcurrentQueue<Tuple<NetworkConnection, byte[]>> inbox = new ConcurrentQueue<Tuple<NetworkConnection, byte[]>>();
        private uint nextNetId = 1;

        /// <summary>Server and the local client in one process; the host's player is spawned at once.</summary>
        public void StartHost()
        {
            singleton = this;
            var listener = new TcpListener(Address(), port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var conn = new NetworkConnection { stream = listener.AcceptTcpClient().GetStream() };
                    inbox.Enqueue(Tuple.Create(conn, new byte[0]));
                    Receive(conn);
                }
            }) { IsBackground = true }.Start();
            AddPlayer(new NetworkConnection());
        }

        /// <summary>Connects and waits until this client's player has been spawned.</summary>
        public void StartClient()
        {
            singleton = this;
            var client = new TcpClient(AddressFamily.InterNetwork);
            client.Connect(Address(), port);
            toServer = new NetworkConnection { stream = client.GetStream() };
            Receive(toServer);
            // Connecting and this wait block the caller for up to about ten seconds, 1000 tries 10
            // ms apart. Mirror's StartClient returns at once and connects asynchronously.
            for (int i = 0; i < 1000 && !spawned.Values.Any(p => p.isLocalPlayer); i++)
            {
                Update();
                Thread.Sleep(10);
            }
        }

        private IPAddress Address() => Dns.GetHostAddresses(networkAddress).First(a => a.AddressFamily == AddressFamily.InterNetwork);

        private void Receive(NetworkConnection conn) => new Thread(() =>
        {
            var reader = new BinaryReader(conn.stream);
            try { while (true) inbox.Enqueue(Tuple.Create(conn, reader.ReadBytes(reader.ReadInt32()))); }
            catch (Exception) { inbox.Enqueue(Tuple.Create(conn, (byte[]) null)); }
        }) { IsBackground = true }.Start();

        private void Update()
        {
            while (inbox.TryDequeue(out var item))
            {
                NetworkConnection conn = item.Item1;
                // Losing the server is only logged, and the spawned objects stay. Mirror's
                // NetworkManager stops the client and destroys its spawned objects.
                if (item.Item2 == null && conn == toServer) Debug.Log("Disconnected from the server");
                else if (item.Item2 == null) RemovePlayer(conn);
                else if (item.Item2.Length == 0) AddPlayer(conn);
                else Application.Call(() => Handle(conn, new BinaryReader(new MemoryStream(item.Item2))));
            }
        }

        internal void SendToClients(byte[] message) => connections.ForEach(c => c.Send(message));

        private void AddPlayer(NetworkConnection conn)
        {
            NetworkBehaviour player = Spawn(nextNetId++, conn.stream == null);
            player.isServer = true;
            player.connectionToClient = conn;
            conn.identity = player;
            foreach (NetworkBehaviour other in spawned.Values.Where(p => p != player)) conn.Send(Message(1, other, false));
            connections.Add(conn);
            connections.ForEach(c => c.Send(Message(1, player, c == conn)));
        }

        /// <summary>A closed connection: the server's OnStopServer, then the player goes everywhere.</summary>
        private void RemovePlayer(NetworkConnection conn)
        {
            connections.Remove(conn);
            Application.Call(() => { conn.identity.OnStopServer(); return true; });
            SendToClients(Message(2, conn.identity));
            Despawn(conn.identity);
        }

        private NetworkBehaviour Spawn(uint netId, bool local)
        {
            NetworkBehaviour player = Instantiate(playerPrefab).GetComponent<NetworkBehaviour>();
            player.netId = netId;
            player.isLocalPlayer = local;
            spawned[netId] = player;
            if (local) player.OnStartLocalPlayer();
            return player;
        }

        private void Despawn(NetworkBehaviour player)
        {
            spawned.Remove(player.netId);
            Destroy(player.gameObject);
        }

        private bool Handle(NetworkConnection from, BinaryReader reader)
        {
            byte kind = reader.ReadByte();
            uint netId = reader.ReadUInt32();
            if (kind == 1)
            {
                bool owner = reader.ReadBoolean();
                NetworkBehaviour player = Spawn(netId, false);
                foreach (FieldInfo f in SyncVars(player)) f.SetValue(player, Read(reader, f.FieldType));
                if (owner) { player.isLocalPlayer = true; player.OnStartLocalPlayer(); }
                return true;
            }
            if (!spawned.TryGetValue(netId, out NetworkBehaviour target)) return false;
            if (kind == 2) Despawn(target);
            else if (kind == 3)
            {
                FieldInfo f = target.GetType().GetField(reader.ReadString());
                f.SetValue(target, Read(reader, f.FieldType));
            }
            else
            {
                MethodInfo method = Method(target, reader.ReadString());
                object[] args = method.GetParameters().Select(p => p.ParameterType == typeof(NetworkConnection) ? from : Read(reader, p.ParameterType)).ToArray();
                method.Invoke(target, args);
            }
            return true;
        }

        /// <summary>A Command or TargetRpc of the object, by name.</summary>
        internal static MethodInfo Method(NetworkBehaviour target, string name) =>
            target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>
        /// Only public fields are found, so a non-public [SyncVar] field is neither sent nor read.
        /// Mirror also syncs non-public SyncVar fields.
        /// </summary>
        private static IEnumerable<FieldInfo> SyncVars(NetworkBehaviour player) =>
            player.GetType().GetFields().Where(f => f.IsDefined(typeof(SyncVarAttribute)));

        /// <summary>1 spawn (with every SyncVar), 2 destroy, 3 one SyncVar, 4 a Command or TargetRpc.</summary>
        internal static byte[] Message(byte kind, NetworkBehaviour target, object detail = null, object value = null, Type type = null)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(kind);
            writer.Write(target.netId);
            if (kind == 1)
            {
                writer.Write((bool) detail);
                foreach (FieldInfo f in SyncVars(target)) Write(writer, f.GetValue(target), f.FieldType);
            }
            else if (kind == 3)
            {
                writer.Write((string) detail);
                Write(writer, value, type);
            }
            else if (kind == 4)
            {
                writer.Write((string) detail);
                ParameterInfo[] parameters = Method(target, (string) detail).GetParameters();
                for (int i = 0; i < parameters.Length; i++)
                    if (parameters[i].ParameterType != typeof(NetworkConnection)) Write(writer, ((object[]) value)[i], parameters[i].ParameterType);
            }
            return stream.ToArray();
        }

        /// <summary>int, bool, string, a spawned object or GameObject (as its netId), a List or a
        /// plain class of those.</summary>
        private static void Write(BinaryWriter writer, object value, Type type)
        {
            if (type == typeof(int)) writer.Write((int) value);
            else if (type == typeof(bool)) writer.Write((bool) value);
            else if (type == typeof(GameObject)) writer.Write(((GameObject) value)?.GetComponent<NetworkBehaviour>().netId ?? 0);
            else if (typeof(NetworkBehaviour).IsAssignableFrom(type)) writer.Write(((NetworkBehaviour) value)?.netId ?? 0);
            else
            {
                writer.Write(value != null);
                if (value is string text) writer.Write(text);
                else if (value is IList list)
                {
                    writer.Write(list.Count);
                    foreach (object item in list) Write(writer, item, type.GetGenericArguments()[0]);
                }
                else if (value != null) foreach (FieldInfo f in type.GetFields()) Write(writer, f.GetValue(value), f.FieldType);
            }
        }

        private static object Read(BinaryReader reader, Type type)
        {
            if (type == typeof(int)) return reader.ReadInt32();
            if (type == typeof(bool)) return reader.ReadBoolean();
            if (type == typeof(GameObject) || typeof(NetworkBehaviour).IsAssignableFrom(type))
            {
                spawned.TryGetValue(reader.ReadUInt32(), out NetworkBehaviour player);
                return type == typeof(GameObject) ? (object) player?.gameObject : player;
            }
            if (!reader.ReadBoolean()) return null;
            if (type == typeof(string)) return reader.ReadString();
            object value = Activator.CreateInstance(type);
            if (value is IList list)
            {
                for (int n = reader.ReadInt32(); n > 0; n--) list.Add(Read(reader, type.GetGenericArguments()[0]));
            }
            else foreach (FieldInfo f in type.GetFields()) f.SetValue(value, Read(reader, f.FieldType));
            return value;
        }
    }
}
