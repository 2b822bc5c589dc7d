/*
 * Holds lobby state for four slots in static fields, so any script can read it without a reference
 * and it outlives this component. Awake empties every slot, zeroes the connection IDs, and clears
 * the ready and loading flags. It also picks default slot names from
 * DataBase.dataBaseScript.language, so DataBase.dataBaseScript must already exist.
 */
using UnityEngine;

public class ServerLobbyData : MonoBehaviour {

    public static bool havePlayerServer1;
    public static bool havePlayerServer2;
    public static bool havePlayerServer3;
    public static bool havePlayerServer4;

    public static string playerNameServer1 = " (Commander) Computer";
    public static string playerNameServer2 = " (Mercenary) Computer";
    public static string playerNameServer3 = " (Mercenary) Computer";
    public static string playerNameServer4 = " (Mercenary) Computer";

    public static int connectionID1;
    public static int connectionID2;
    public static int connectionID3;
    public static int connectionID4;
    public static int connID;

    public static bool isServerReady;
    public static bool serverLoading;

    private void Awake()
    {
        havePlayerServer1 = false;
        havePlayerServer2 = false;
        havePlayerServer3 = false;
        havePlayerServer4 = false;

        // Only languages 0 and 1 are handled. Any other value keeps whatever names the fields held
        // before, which are the English defaults on first load.
        if (DataBase.dataBaseScript.language == 0)
        {
            playerNameServer1 = " (Commander) Computer";
            playerNameServer2 = " (Mercenary) Computer";
            playerNameServer3 = " (Mercenary) Computer";
            playerNameServer4 = " (Mercenary) Computer";
        }
        else if (DataBase.dataBaseScript.language == 1)
        {
            playerNameServer1 = " (指挥官) 电脑";
            playerNameServer2 = " (雇佣兵) 电脑";
            playerNameServer3 = " (雇佣兵) 电脑";
            playerNameServer4 = " (雇佣兵) 电脑";
        }
        connectionID1 = 0;
        connectionID2 = 0;
        connectionID3 = 0;
        connectionID4 = 0;
        connID = 0;
        isServerReady = false;
        serverLoading = false;
    }
}
