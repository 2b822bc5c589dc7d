// Stand-in for the Unity engine: NetworkTransport, the low-level UDP layer, reduced to the LAN broadcast discovery that NetworkDiscovery uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public enum QosType { Reliable }

    public enum NetworkEventType { Nothing, BroadcastEvent }

    /// <summary>Channels are numbered in the order they are added; nothing else about them is kept.</summary>
    public class ConnectionConfig
    {
        byte channels;
        public byte AddChannel(QosType value) { return channels++; }
    }

    public class HostTopology
    {
        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections) { }
    }

    /// <summary>
    /// A host is a UDP socket on 0.0.0.0:port (0: any free port; a fixed port is bound with
    /// ReuseAddress, so several processes can listen on it). A broadcast goes out at once and then
    /// every timeout ms to 127.255.255.255, which reaches every listener on the port and never leaves
    /// the machine; one broadcast at a time, a new one replaces the last. A datagram is key, version
    /// and subversion (Int32 each), then the message; a host keeps only those with its credentials.
    /// The error bytes are always 0.
    /// </summary>
    public static class NetworkTransport
    {
        const int HeaderSize = 12;

        class Host
        {
            public Socket socket;
            public byte[] credentials;
            public readonly byte[] buffer = new byte[65536];
            public readonly Queue<(byte[] message, IPEndPoint sender)> received = new Queue<(byte[], IPEndPoint)>();
            public (byte[] message, IPEndPoint sender) last;
        }

        class Broadcast
        {
            public Host host;
            public byte[] datagram;
            public IPEndPoint to;
            public Timer timer;
        }

        static readonly Dictionary<int, Host> hosts = new Dictionary<int, Host>();
        static int nextHostId;
        // The timer thread sends; this lock keeps it from using a broadcast that has stopped.
        static readonly object broadcastLock = new object();
        static Broadcast broadcast;

        /// <summary>A fresh world (Engine.Reset) starts with no transport: every host closes, the broadcast stops.</summary>
        static NetworkTransport()
        {
            Engine.EngineReset += () =>
            {
                foreach (int id in hosts.Keys.ToList()) RemoveHost(id);
                IsStarted = false;
            };
        }

        public static bool IsStarted { get; private set; }

        public static void Init() { IsStarted = true; }

        /// <summary>Returns the new host's id, or -1 when the port cannot be bound.</summary>
        public static int AddHost(HostTopology topology, int port)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { EnableBroadcast = true };
            if (port != 0) socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            try { socket.Bind(new IPEndPoint(IPAddress.Any, port)); }
            catch (SocketException) { socket.Close(); return -1; }
            hosts[nextHostId] = new Host { socket = socket };
            return nextHostId++;
        }

        public static bool RemoveHost(int hostId)
        {
            if (!hosts.Remove(hostId, out Host host)) return false;
            lock (broadcastLock) if (broadcast?.host == host) StopBroadcastDiscovery();
            host.socket.Close();
            return true;
        }

        public static void SetBroadcastCredentials(int hostId, int key, int version, int subversion, out byte error)
        {
            hosts[hostId].credentials = Header(key, version, subversion);
            error = 0;
        }

        public static bool StartBroadcastDiscovery(int hostId, int broadcastPort, int key, int version, int subversion,
            byte[] buffer, int size, int timeout, out byte error)
        {
            lock (broadcastLock)
            {
                StopBroadcastDiscovery();
                broadcast = new Broadcast
                {
                    host = hosts[hostId],
                    datagram = Header(key, version, subversion).Concat(buffer.Take(size)).ToArray(),
                    to = new IPEndPoint(IPAddress.Parse("127.255.255.255"), broadcastPort)
                };
                broadcast.timer = new Timer(Send, broadcast, timeout, timeout);
                Send(broadcast);
            }
            error = 0;
            return true;
        }

        public static void StopBroadcastDiscovery()
        {
            lock (broadcastLock)
            {
                broadcast?.timer.Dispose();
                broadcast = null;
            }
        }

        /// <summary>Queues the datagrams waiting with the host's credentials; BroadcastEvent while one is queued (it becomes the last), then Nothing.</summary>
        public static NetworkEventType ReceiveFromHost(int hostId, out int connectionId, out int channelId,
            byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            connectionId = channelId = receivedSize = 0;
            error = 0;
            Host host = hosts[hostId];
            EndPoint from = new IPEndPoint(IPAddress.Any, 0);
            // Poll rather than Available: Available is 0 for a waiting empty datagram, which would hold up the rest.
            while (host.socket.Poll(0, SelectMode.SelectRead))
            {
                int length = host.socket.ReceiveFrom(host.buffer, ref from);
                if (host.credentials != null && length >= HeaderSize && host.buffer.AsSpan(0, HeaderSize).SequenceEqual(host.credentials))
                    host.received.Enqueue((host.buffer[HeaderSize..length], (IPEndPoint)from));
            }
            if (host.received.Count == 0) return NetworkEventType.Nothing;
            host.last = host.received.Dequeue();
            return NetworkEventType.BroadcastEvent;
        }

        /// <summary>Copies the last broadcast's message, cut to bufferSize, to the start of buffer.</summary>
        public static void GetBroadcastConnectionMessage(int hostId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            byte[] message = hosts[hostId].last.message;
            receivedSize = Math.Min(bufferSize, message.Length);
            Array.Copy(message, buffer, receivedSize);
            error = 0;
        }

        /// <summary>The last broadcast's sender, its address in IPv6-mapped form ("::ffff:127.0.0.1").</summary>
        public static void GetBroadcastConnectionInfo(int hostId, out string address, out int port, out byte error)
        {
            IPEndPoint sender = hosts[hostId].last.sender;
            address = "::ffff:" + sender.Address;
            port = sender.Port;
            error = 0;
        }

        static void Send(object state)
        {
            lock (broadcastLock)
                try { if (broadcast == state) broadcast.host.socket.SendTo(broadcast.datagram, broadcast.to); }
                catch (SocketException) { } // a lost datagram, as UDP may lose any
        }

        static byte[] Header(int key, int version, int subversion)
        {
            return BitConverter.GetBytes(key).Concat(BitConverter.GetBytes(version)).Concat(BitConverter.GetBytes(subversion)).ToArray();
        }
    }
}
