/*
 * Finds game hosts on the local network by broadcast, using the low-level NetworkTransport API.
 * Initialize builds the outgoing message and a one-channel topology. It then starts the host as a
 * server that broadcasts the message repeatedly, or as a client that listens on the broadcast
 * port. A client's Update drains incoming events and passes each broadcast to OnReceivedBroadcast,
 * which records the sender address, player name and version and increments a counter. Every two
 * seconds BroadcastReceivedDetect clears serverDetected if the counter has not moved. One instance
 * survives scene loads and is reachable through the static broadCast field.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using System;

public class NetworkDiscovery : MonoBehaviour
{
    /// <summary>
    /// Size of the receive buffer in bytes, and the limit Initialize compares
    /// m_BroadcastData.Length against.
    /// </summary>
    private const int kMaxBroadcastMsgSize = 1024;
    public static NetworkDiscovery broadCast;
    [HideInInspector]
    public string serverIpAdress;
    [HideInInspector]
    public string playerName;
    [HideInInspector]
    public string version;
    [SerializeField]
    public int m_BroadcastPort = 47777;
    [SerializeField]
    public int m_BroadcastKey = 1000;
    [SerializeField]
    public int m_BroadcastVersion = 1;
    [SerializeField]
    public int m_BroadcastSubVersion = 1;
    [SerializeField]
    public string m_BroadcastData = "HELLO";
    [HideInInspector]
    public bool serverDetected;
    /// <summary>
    /// broadcastRcv counts received broadcasts; broadcastRcvTemp holds its value at the last
    /// two-second check.
    /// </summary>
    int broadcastRcv;
    int broadcastRcvTemp;
    /// <summary>
    /// -1 means no transport host is open; both start methods refuse to run while it is set, and
    /// StopBroadcast resets it.
    /// </summary>
    public int hostId = -1;
    public bool running;
    bool m_IsServer;
    bool m_IsClient;
    byte[] msgOutBuffer;
    byte[] msgInBuffer;
    HostTopology defaultTopology;
    public bool isServer
    {
        get { return m_IsServer; }
        set { m_IsServer = value; }
    }

    public bool isClient
    {
        get { return m_IsClient; }
        set { m_IsClient = value; }
    }
    /// <summary>
    /// Copies the raw UTF-16 code units, two bytes per char, so HELLO becomes 10 bytes;
    /// BytesToString reverses this.
    /// </summary>
    static byte[] StringToBytes(string str)
    {
        byte[] bytes = new byte[str.Length * sizeof(char)];
        Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
        return bytes;
    }

    static string BytesToString(byte[] bytes)
    {
        // Reads bytes.Length / 2 chars from the whole array, so the 1024-byte receive buffer
        // always yields 512 chars.
        char[] chars = new char[bytes.Length / sizeof(char)];
        Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
        return new string(chars);
    }
    
    public bool Initialize()
    {
        if (m_BroadcastData.Length >= kMaxBroadcastMsgSize)
        {
            Debug.LogError("NetworkDiscovery Initialize - data too large. max is " + kMaxBroadcastMsgSize);
            return false;
        }

        if (!NetworkTransport.IsStarted)
        {
            NetworkTransport.Init();
        }
        // With a NetworkManager present, the message becomes playerName:version, the two fields
        // that OnReceivedBroadcast splits on the colon.
        if(NetworkManager.singleton != null)
        {
            m_BroadcastData = DataBase.playerName + ":" + DataBase.dataBaseScript.version;
        }

        msgOutBuffer = StringToBytes(m_BroadcastData);
        msgInBuffer = new byte[kMaxBroadcastMsgSize];
        var cc = new ConnectionConfig();
        
        cc.AddChannel(QosType.Reliable);
        // One reliable channel and up to 3 connections per host.
        defaultTopology = new HostTopology(cc, 3);
        

        // isServer or isClient must be set before Initialize for it to start discovery; with
        // neither set, it only prepares the buffers.
        if (m_IsServer)
            StartAsServer();

        if (m_IsClient)
            StartAsClient();

        return true;
    }

    public bool StartAsClient()
    {
        if (hostId != -1 || running)
        {
            Debug.LogWarning("NetworkDiscovery StartAsClient already started");
            return false;
        }

        // The client binds m_BroadcastPort itself so it receives packets sent to that port; the
        // server opens its host on port 0 and targets m_BroadcastPort.
        hostId = NetworkTransport.AddHost(defaultTopology, m_BroadcastPort);
        if (hostId == -1)
        {
            Debug.LogError("NetworkDiscovery StartAsClient - addHost failed");
            return false;
        }

        byte err;
        // Key, version and subversion must match the server's values for its broadcasts to be
        // delivered.
        NetworkTransport.SetBroadcastCredentials(hostId, m_BroadcastKey, m_BroadcastVersion, m_BroadcastSubVersion, out err);
        // StopBroadcast drops the receive buffer, so a client started again gets a new one.
        msgInBuffer = new byte[kMaxBroadcastMsgSize];

        running = true;
        m_IsClient = true;
        Debug.Log("StartAsClient Discovery listening");
        return true;
    }

    public bool StartAsServer()
    {
        if (hostId != -1 || running)
        {
            Debug.LogWarning("NetworkDiscovery StartAsServer already started");
            return false;
        }

        hostId = NetworkTransport.AddHost(defaultTopology, 0);
        if (hostId == -1)
        {
            Debug.LogError("NetworkDiscovery StartAsServer - addHost failed");
            return false;
        }

        byte err;
        // The 1000 argument is the broadcast send interval in milliseconds.
        if (!NetworkTransport.StartBroadcastDiscovery(
            hostId,
            m_BroadcastPort,
            m_BroadcastKey,
            m_BroadcastVersion,
            m_BroadcastSubVersion,
            msgOutBuffer,
            msgOutBuffer.Length,
            1000,
            out err))
        {
            Debug.LogError("NetworkDiscovery StartBroadcast failed err: " + err);
            return false;
        }
        running = true;
        m_IsServer = true;
        Debug.Log("StartAsServer Discovery broadcasting");
        return true;
    }

    public void StopBroadcast()
    {
        if (hostId == -1)
        {
            Debug.LogError("NetworkDiscovery StopBroadcast not initialized");
            return;
        }

        if (!running)
        {
            Debug.LogWarning("NetworkDiscovery StopBroadcast not started");
            return;
        }
        // Only a server has a broadcast to stop; both roles remove their host and clear every
        // flag, so either start method can run again.
        if (m_IsServer)
        {
            NetworkTransport.StopBroadcastDiscovery();
        }

        NetworkTransport.RemoveHost(hostId);
        hostId = -1;
        running = false;
        m_IsServer = false;
        m_IsClient = false;
        msgInBuffer = null;
        Debug.Log("Stopped Discovery broadcasting");
    }
    void Start()
    {
        // Keeps the first instance as the shared one across scenes and destroys later copies, so
        // the detection timer runs only once.
        if(!broadCast)
        {
            broadCast = this;
            InvokeRepeating("BroadcastReceivedDetect", 0.01f, 2.0f);
            DontDestroyOnLoad (gameObject);
        }
        else
        {
            Destroy (gameObject);
        }
    }

    void Update()
    {
        if (hostId == -1)
            return;

        // Servers only send, so only clients poll for broadcasts.
        if (m_IsServer)
        {
            return;
        }

        int connectionId;
        int channelId;
        int receivedSize;
        byte err;
        NetworkEventType networkEvent = NetworkEventType.Nothing;

        // Loops until the queue reports Nothing, so every broadcast waiting since the last frame
        // is handled in this frame.
        do
        {
            networkEvent = NetworkTransport.ReceiveFromHost(hostId, out connectionId, out channelId, msgInBuffer, kMaxBroadcastMsgSize, out receivedSize, out err);
            if (networkEvent == NetworkEventType.BroadcastEvent)
            {
                // The payload is taken from GetBroadcastConnectionMessage, not from the receive
                // call above.
                NetworkTransport.GetBroadcastConnectionMessage(hostId, msgInBuffer, kMaxBroadcastMsgSize, out receivedSize, out err);

                string senderAddr;
                int senderPort;
                NetworkTransport.GetBroadcastConnectionInfo(hostId, out senderAddr, out senderPort, out err);

                OnReceivedBroadcast(senderAddr, BytesToString(msgInBuffer));
            }
        }
        while (networkEvent != NetworkEventType.Nothing);
    }

    public virtual void OnReceivedBroadcast(string fromAddress, string data)
    {
        Debug.Log("Got broadcast from [" + fromAddress + "] " + data);
        serverDetected = true;
        broadcastRcv ++;
        // The address is split on colons and its fourth part is taken as the server IP. The data
        // must be name:version with a version of at least five characters, and only the first five
        // are kept.
        string[] addressParts = fromAddress.Split(':');
        string[] dataParts = data.Split(':');
        serverIpAdress = addressParts[3];
        playerName = dataParts[0];
        version = dataParts[1];
        version = version.Substring(0,5);
    }

    void BroadcastReceivedDetect()
    {
        // A two-second window with no new broadcast marks the server as gone. Example: if the
        // counter is 5 at one check and still 5 at the next, serverDetected is cleared.
        if(broadcastRcv>broadcastRcvTemp){
            broadcastRcvTemp = broadcastRcv;
        }else{
            serverDetected = false;
        }
    }
}
