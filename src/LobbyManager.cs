/*
 * Extends Unity's lobby manager to record connecting client ids and to free a player slot when its
 * connection drops. A freed slot is renamed as a computer player in the current language. The slot
 * data lives in static ServerLobbyData fields. The singleton is claimed after a short delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class LobbyManager : NetworkLobbyManager
{
    static public LobbyManager s_Singleton;
    private NetworkClient netClient;
    [HideInInspector]
    public bool aiCommander, isServer;
    
    private void Start () {
        StartCoroutine (SingletonBug ());
    }

    public override void OnLobbyServerConnect(NetworkConnection conn) {
        // Only the latest connection id is kept; each new connection overwrites it.
        ServerLobbyData.connID = conn.connectionId;
    }

    public override void OnLobbyServerDisconnect(NetworkConnection conn) {
                // Slot 1 gets the commander fallback name and slots 2 to 4 get mercenary names; an
                // id that matches no slot changes nothing.
                if (conn.connectionId == ServerLobbyData.connectionID1) {
                     ServerLobbyData.havePlayerServer1 = false;
                     // A language value other than 0 or 1 leaves the previous player name in
                     // place.
                     if (DataBase.dataBaseScript.language == 0)
                         ServerLobbyData.playerNameServer1 = " (Commander) Computer";
                     else if (DataBase.dataBaseScript.language == 1)
                         ServerLobbyData.playerNameServer1 = " (指挥官) 电脑";

                 }
                 else if (conn.connectionId == ServerLobbyData.connectionID2) {
                     ServerLobbyData.havePlayerServer2 = false;
                     if (DataBase.dataBaseScript.language == 0)
                         ServerLobbyData.playerNameServer2 = " (Mercenary) Computer";
                     else if (DataBase.dataBaseScript.language == 1)
                         ServerLobbyData.playerNameServer2 = " (雇佣兵) 电脑";
                 }
                 else if (conn.connectionId == ServerLobbyData.connectionID3) {
                     ServerLobbyData.havePlayerServer3 = false;
                     if (DataBase.dataBaseScript.language == 0)
                         ServerLobbyData.playerNameServer3 = " (Mercenary) Computer";
                     else if (DataBase.dataBaseScript.language == 1)
                         ServerLobbyData.playerNameServer3 = " (雇佣兵) 电脑";
                 }
                 else if (conn.connectionId == ServerLobbyData.connectionID4) {
                     ServerLobbyData.havePlayerServer4 = false;
                     if (DataBase.dataBaseScript.language == 0)
                         ServerLobbyData.playerNameServer4 = " (Mercenary) Computer";
                     else if (DataBase.dataBaseScript.language == 1)
                         ServerLobbyData.playerNameServer4 = " (雇佣兵) 电脑";
                 }
    }

     /// <summary>
     /// Overridden with an empty body, so a client-side disconnect does nothing here.
     /// </summary>
     public override void OnLobbyClientDisconnect(NetworkConnection conn)
    {
    }

     /// <summary>
     /// Waits 0.3 seconds before claiming the singleton; the first instance to get there wins, and
     /// later instances leave s_Singleton unchanged.
     /// </summary>
     IEnumerator SingletonBug() {
        yield return new WaitForSeconds(0.3f);
        if (!s_Singleton) {
            s_Singleton = this;
        }
    }
}
