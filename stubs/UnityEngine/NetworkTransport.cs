// Stand-in for the Unity engine: NetworkTransport, the low-level UDP layer, reduced to the LAN broadcast discovery that NetworkDiscovery uses.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    /// <summary>Quality of service of a channel. Only the kinds the scripts ask for.</summary>
    public enum QosType
    {
        Unreliable,
        Reliable
    }

    /// <summary>What ReceiveFromHost found.</summary>
    public enum NetworkEventType
    {
        DataEvent,
        ConnectEvent,
        DisconnectEvent,
        Nothing,
        BroadcastEvent
    }

    /// <summary>The channels of a host. AddChannel hands out ids 0, 1, 2, ... in order.</summary>
    public class ConnectionConfig
    {
        private readonly List<QosType> m_Channels = new List<QosType>();

        public byte AddChannel(QosType value)
        {
            if (m_Channels.Count > byte.MaxValue)
            {
                throw new InvalidOperationException("ConnectionConfig: no more than 256 channels");
            }
            m_Channels.Add(value);
            return (byte)(m_Channels.Count - 1);
        }
    }

    /// <summary>A host's channel configuration and how many connections it allows.</summary>
    public class HostTopology
    {
        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections)
        {
            if (defaultConfig == null)
            {
                throw new ArgumentNullException("defaultConfig");
            }
            if (maxDefaultConnections <= 0)
            {
                throw new ArgumentOutOfRangeException("maxDefaultConnections", "must be at least 1");
            }
            DefaultConfig = defaultConfig;
            MaxDefaultConnections = maxDefaultConnections;
        }

        internal ConnectionConfig DefaultConfig { get; private set; }

        internal int MaxDefaultConnections { get; private set; }
    }

    /// <summary>
    /// A working replacement over UDP for the broadcast discovery part of the engine's transport.
    ///
    /// A host is one IPv4 UDP socket bound to 0.0.0.0:port (port 0 = any free port). A host with a
    /// fixed port (the discovery client, bound to the broadcast port) sets ReuseAddress before Bind,
    /// so several processes on one machine can all listen on that port.
    ///
    /// The broadcasting host sends one datagram every timeout ms from its own socket on a background
    /// System.Threading.Timer. Datagram format (this stand-in's own): the 4 bytes "UNBD", then key,
    /// version and subversion as little-endian Int32, then the payload bytes.
    ///
    /// Where the datagram goes (checked on Linux with two sockets bound with ReuseAddress to
    /// 0.0.0.0 on the same port, in one process and in two processes):
    ///   - 127.0.0.1 (loopback unicast) reaches only ONE of the listeners, so it cannot be the
    ///     first choice;
    ///   - 127.255.255.255 (the loopback network's broadcast address) reaches ALL of them, sender
    ///     127.0.0.1, and never leaves the machine: this is what is used;
    ///   - 255.255.255.255 (limited broadcast) also reaches all of them but goes out on the default
    ///     network interface and the sender shows as that interface's address.
    /// So each datagram is sent to 127.255.255.255:broadcastPort. Only if the system refuses that
    /// send (a socket error) does the sender move on to 255.255.255.255, and if that is refused too,
    /// to 127.0.0.1 (which reaches one listener). Each tick sends to one address only, so a listener
    /// never gets the same broadcast twice.
    ///
    /// Receiving polls the socket (Socket.Poll, no wait) inside ReceiveFromHost; datagrams with the
    /// host's key / version / subversion (SetBroadcastCredentials) are queued and handed out one per
    /// call as BroadcastEvent, the rest are dropped. A host without credentials receives none.
    /// Every member locks one static lock, so the timer thread and the caller do not race.
    ///
    /// Error bytes use the engine's error numbering: 0 Ok, 1 WrongHost, 7 MessageToLong,
    /// 8 WrongOperation, 12 UsageError.
    /// </summary>
    public static class NetworkTransport
    {
        private const byte kOk = 0;
        private const byte kWrongHost = 1;
        private const byte kMessageToLong = 7;
        private const byte kWrongOperation = 8;
        private const byte kUsageError = 12;

        private static readonly byte[] kMagic = { (byte)'U', (byte)'N', (byte)'B', (byte)'D' };
        private const int kHeaderSize = 16;
        private const int kMaxDatagram = 65507;

        // Where broadcasts are sent, in order of preference (see the class comment).
        private static readonly IPAddress[] kBroadcastTargets =
        {
            IPAddress.Parse("127.255.255.255"),
            IPAddress.Broadcast,
            IPAddress.Loopback
        };

        private class Broadcast
        {
            public Host host;
            public int port;
            public byte[] datagram;
            public Timer timer;
        }

        private class Received
        {
            public byte[] payload;
            public IPEndPoint sender;
        }

        private class Host
        {
            public Socket socket;
            public HostTopology topology;
            public bool hasCredentials;
            public int key;
            public int version;
            public int subversion;
            public readonly Queue<Received> queue = new Queue<Received>();
            public Received last;
            public byte[] receiveBuffer;
        }

        private static readonly object s_Lock = new object();
        private static readonly Dictionary<int, Host> s_Hosts = new Dictionary<int, Host>();
        private static int s_NextHostId;
        private static bool s_Started;
        private static Broadcast s_Broadcast;
        private static int s_TargetIndex;

        /// <summary>A fresh world (Engine.Reset) starts with no transport: every host closes, the broadcast stops.</summary>
        static NetworkTransport()
        {
            Engine.EngineReset += () =>
            {
                lock (s_Lock)
                {
                    foreach (int id in new List<int>(s_Hosts.Keys)) RemoveHost(id);
                    StopBroadcastLocked();
                    s_Started = false;
                }
            };
        }

        public static bool IsStarted
        {
            get { lock (s_Lock) { return s_Started; } }
        }

        public static void Init()
        {
            lock (s_Lock)
            {
                s_Started = true;
            }
        }

        /// <summary>Opens a UDP host on the port (0 = any free port). Returns its id, or -1.</summary>
        public static int AddHost(HostTopology topology, int port)
        {
            if (topology == null)
            {
                throw new ArgumentNullException("topology");
            }
            if (port < 0 || port > IPEndPoint.MaxPort)
            {
                return -1;
            }
            Socket socket = null;
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.EnableBroadcast = true;
                if (port != 0)
                {
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                }
                socket.Bind(new IPEndPoint(IPAddress.Any, port));
            }
            catch (SocketException)
            {
                if (socket != null)
                {
                    socket.Close();
                }
                return -1;
            }
            lock (s_Lock)
            {
                int id = s_NextHostId++;
                s_Hosts[id] = new Host { socket = socket, topology = topology };
                return id;
            }
        }

        /// <summary>Closes the host (and stops its broadcast, if it is the one broadcasting).</summary>
        public static bool RemoveHost(int hostId)
        {
            lock (s_Lock)
            {
                Host host;
                if (!s_Hosts.TryGetValue(hostId, out host))
                {
                    return false;
                }
                if (s_Broadcast != null && s_Broadcast.host == host)
                {
                    StopBroadcastLocked();
                }
                s_Hosts.Remove(hostId);
                host.socket.Close();
                host.queue.Clear();
                host.last = null;
                return true;
            }
        }

        /// <summary>Which broadcasts this host accepts: only those with this key, version and subversion.</summary>
        public static void SetBroadcastCredentials(int hostId, int key, int version, int subversion, out byte error)
        {
            lock (s_Lock)
            {
                Host host;
                if (!s_Hosts.TryGetValue(hostId, out host))
                {
                    error = kWrongHost;
                    return;
                }
                host.hasCredentials = true;
                host.key = key;
                host.version = version;
                host.subversion = subversion;
                error = kOk;
            }
        }

        /// <summary>
        /// Sends the first size bytes of buffer (copied now) from the host at once and then every
        /// timeout ms, until StopBroadcastDiscovery. One broadcast at a time.
        /// </summary>
        public static bool StartBroadcastDiscovery(int hostId, int broadcastPort, int key, int version, int subversion,
            byte[] buffer, int size, int timeout, out byte error)
        {
            lock (s_Lock)
            {
                Host host;
                if (!s_Hosts.TryGetValue(hostId, out host))
                {
                    error = kWrongHost;
                    return false;
                }
                if (s_Broadcast != null)
                {
                    error = kWrongOperation;
                    return false;
                }
                if (broadcastPort <= 0 || broadcastPort > IPEndPoint.MaxPort || timeout <= 0 || size < 0
                    || (size > 0 && (buffer == null || size > buffer.Length)))
                {
                    error = kUsageError;
                    return false;
                }
                if (kHeaderSize + size > kMaxDatagram)
                {
                    error = kMessageToLong;
                    return false;
                }

                byte[] datagram = new byte[kHeaderSize + size];
                Buffer.BlockCopy(kMagic, 0, datagram, 0, 4);
                PutInt32(datagram, 4, key);
                PutInt32(datagram, 8, version);
                PutInt32(datagram, 12, subversion);
                if (size > 0)
                {
                    Buffer.BlockCopy(buffer, 0, datagram, kHeaderSize, size);
                }

                Broadcast broadcast = new Broadcast { host = host, port = broadcastPort, datagram = datagram };
                s_Broadcast = broadcast;
                // The first datagram goes out now, in the caller's thread; the timer sends the rest.
                broadcast.timer = new Timer(OnBroadcastTick, broadcast, timeout, timeout);
                OnBroadcastTick(broadcast);
                error = kOk;
                return true;
            }
        }

        public static void StopBroadcastDiscovery()
        {
            lock (s_Lock)
            {
                StopBroadcastLocked();
            }
        }

        /// <summary>
        /// BroadcastEvent when an accepted broadcast is waiting (then GetBroadcastConnectionMessage
        /// and GetBroadcastConnectionInfo describe it), else Nothing. The buffer is not written to:
        /// the payload comes from GetBroadcastConnectionMessage. connectionId, channelId and
        /// receivedSize are 0.
        /// </summary>
        public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId,
            byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            connectionId = 0;
            channelId = 0;
            receivedSize = 0;
            lock (s_Lock)
            {
                Host host;
                if (!s_Hosts.TryGetValue(hostId, out host))
                {
                    error = kWrongHost;
                    return NetworkEventType.Nothing;
                }
                error = kOk;
                Poll(host);
                if (host.queue.Count == 0)
                {
                    return NetworkEventType.Nothing;
                }
                host.last = host.queue.Dequeue();
                return NetworkEventType.BroadcastEvent;
            }
        }

        /// <summary>
        /// Copies the last broadcast's payload to the start of buffer; bytes after it are left as
        /// they were. A payload longer than bufferSize is cut to bufferSize, with error MessageToLong.
        /// </summary>
        public static void GetBroadcastConnectionMessage(int hostId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            receivedSize = 0;
            lock (s_Lock)
            {
                Host host;
                if (!s_Hosts.TryGetValue(hostId, out host))
                {
                    error = kWrongHost;
                    return;
                }
                if (host.last == null)
                {
                    error = kWrongOperation;
                    return;
                }
                if (buffer == null)
                {
                    error = kUsageError;
                    return;
                }
                byte[] payload = host.last.payload;
                int room = Math.Max(0, Math.Min(bufferSize, buffer.Length));
                int count = Math.Min(room, payload.Length);
                Buffer.BlockCopy(payload, 0, buffer, 0, count);
                receivedSize = count;
                error = count < payload.Length ? kMessageToLong : kOk;
            }
        }

        /// <summary>The last broadcast's sender, address in IPv6-mapped form ("::ffff:127.0.0.1").</summary>
        public static void GetBroadcastConnectionInfo(int hostId, out string address, out int port, out byte error)
        {
            address = "";
            port = 0;
            lock (s_Lock)
            {
                Host host;
                if (!s_Hosts.TryGetValue(hostId, out host))
                {
                    error = kWrongHost;
                    return;
                }
                if (host.last == null)
                {
                    error = kWrongOperation;
                    return;
                }
                IPAddress sender = host.last.sender.Address;
                address = sender.AddressFamily == AddressFamily.InterNetwork
                    ? "::ffff:" + sender.ToString()
                    : sender.ToString();
                port = host.last.sender.Port;
                error = kOk;
            }
        }

        // ---- internals (called with s_Lock held) ----

        private static void StopBroadcastLocked()
        {
            if (s_Broadcast == null)
            {
                return;
            }
            s_Broadcast.timer.Dispose();
            s_Broadcast = null;
        }

        private static void OnBroadcastTick(object state)
        {
            lock (s_Lock)
            {
                Broadcast broadcast = (Broadcast)state;
                if (s_Broadcast != broadcast)
                {
                    return; // stopped after this tick was queued
                }
                while (s_TargetIndex < kBroadcastTargets.Length)
                {
                    try
                    {
                        broadcast.host.socket.SendTo(broadcast.datagram,
                            new IPEndPoint(kBroadcastTargets[s_TargetIndex], broadcast.port));
                        return;
                    }
                    catch (SocketException)
                    {
                        // This address is refused here: use the next one from now on.
                        s_TargetIndex++;
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                }
                // Every address was refused: start over at the next tick.
                s_TargetIndex = 0;
            }
        }

        private static void Poll(Host host)
        {
            while (true)
            {
                int length;
                byte[] data;
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                try
                {
                    // Poll rather than Available: Available is 0 for a waiting empty datagram,
                    // which would then block every datagram behind it.
                    if (!host.socket.Poll(0, SelectMode.SelectRead))
                    {
                        return;
                    }
                    if (host.receiveBuffer == null)
                    {
                        host.receiveBuffer = new byte[kMaxDatagram + 1];
                    }
                    data = host.receiveBuffer;
                    length = host.socket.ReceiveFrom(data, ref from);
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                if (!host.hasCredentials || length < kHeaderSize
                    || data[0] != kMagic[0] || data[1] != kMagic[1] || data[2] != kMagic[2] || data[3] != kMagic[3]
                    || GetInt32(data, 4) != host.key || GetInt32(data, 8) != host.version
                    || GetInt32(data, 12) != host.subversion)
                {
                    continue;
                }
                byte[] payload = new byte[length - kHeaderSize];
                Buffer.BlockCopy(data, kHeaderSize, payload, 0, payload.Length);
                host.queue.Enqueue(new Received { payload = payload, sender = (IPEndPoint)from });
            }
        }

        private static void PutInt32(byte[] data, int offset, int value)
        {
            data[offset] = (byte)value;
            data[offset + 1] = (byte)(value >> 8);
            data[offset + 2] = (byte)(value >> 16);
            data[offset + 3] = (byte)(value >> 24);
        }

        private static int GetInt32(byte[] data, int offset)
        {
            return data[offset] | (data[offset + 1] << 8) | (data[offset + 2] << 16) | (data[offset + 3] << 24);
        }
    }
}
