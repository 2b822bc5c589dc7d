/*
 * Drives the multiplayer lobby menu through NetworkDiscovery.broadCast and
 * NetworkManager.singleton. Start registers the static startMenuScript and sets up polling: host
 * detection every 0.5 seconds, level sync every 0.1 seconds, and a one-time start of client-side
 * discovery once hostId reads -1. Creating a game stops that listening, then initialises
 * discovery, broadcasts and starts the host in 0.1-second steps. Joining connects to the detected
 * server only when its version matches. The host's slider sets the mutant level, which StartGame
 * checks against mutantLvlMax before flagging ServerLobbyData to load.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking.NetworkSystem;
using UnityEngine.Networking;

public class StartMenu : MonoBehaviour
{
    public static StartMenu startMenuScript;

    public GameObject startMenu1;
    public GameObject startMenu2;
    public GameObject loading;
    public GameObject sureWin;
    public GameObject joinWin;
    public GameObject joinWinV;
    public GameObject hostList1;
    public GameObject hostList2;
    public GameObject startButton;
    public GameObject lockUI;
    public GameObject startFailed;

    public Slider mutantLvl;
    public Text mutantLvlT;

    public MainMenu mainMenu;
    public DataBase dataBase;

    public GameObject[] player;

    /// <summary>
    /// Set by LobbyPlayerMessage. ChangeState needs it set, while LevelSync skips its work while it
    /// is null.
    /// </summary>
    private LobbyPlayer lobbyPlayer;

    private void Start()
    {
        startMenuScript = this;
        InvokeRepeating("UIHostDetect", 0.01f, 0.5f);
        InvokeRepeating("LevelSync", 0.1f, 0.1f);
        InvokeRepeating("StartAsClientCheck", 0.1f, 0.1f);
        StartCoroutine(LvlToMaxDelay());
    }

    /// <summary>
    /// When local player choose to creat a game.
    /// </summary>
    public void CreatGame()
    {
        if (!NetworkManager.singleton)
        {
            return;
        }
        startMenu1.SetActive(false);
        startMenu2.SetActive(true);
        startButton.SetActive(true);
        mutantLvl.gameObject.SetActive(true);
        mainMenu.startMenu = true;
        // A hostId other than -1 means discovery is already running as a client. In that case it
        // is stopped, and the check that would restart it is cancelled, before broadcasting as
        // server.
        if(NetworkDiscovery.broadCast.hostId != -1)
        {
            CancelInvoke("StartAsClientCheck");
            NetworkDiscovery.broadCast.StopBroadcast();
        }
        StartCoroutine(StartAsServerDelay());
    }

    /// <summary>
    /// When local player chooes to join a game.
    /// Version check.
    /// </summary>
    public void JoinGame()
    {
        if (!NetworkManager.singleton)
        {
            return;
        }

        // Both failure cases open sureWin with a different panel: joinWinV for a version mismatch
        // and joinWin when no server was found. JoinFailedV and JoinFailed close them.
        if(NetworkDiscovery.broadCast.serverDetected)
        {
            if(NetworkDiscovery.broadCast.version == DataBase.dataBaseScript.version)
            {
                // The address comes from the discovered broadcast and is set before StartClient,
                // so the client connects there.
                NetworkManager.singleton.networkAddress = NetworkDiscovery.broadCast.serverIpAdress;
                NetworkManager.singleton.StartClient();
                startMenu1.SetActive(false);
                startMenu2.SetActive(true);
                startButton.SetActive(false);
                mutantLvl.gameObject.SetActive(false);
                mainMenu.startMenu = true;
            }
            else
            {
                sureWin.SetActive(true);
                joinWinV.SetActive(true);
            }
        }
        else
        {
            sureWin.SetActive(true);
            joinWin.SetActive(true);
        }
    }

    /// <summary>
    /// When player click change Lobby State button.
    /// </summary>
    public void ChangeState(GameObject state)
    {
        lobbyPlayer.LobbyPlayerChangeState(state);
    }

    /// <summary>
    /// When play click back button.
    /// </summary>
    public void GameBack()
    {
        mainMenu.startMenu = false;
        // The host stops broadcasting and the whole host; a client only disconnects and hides the
        // lobby panel.
        if (LobbyManager.s_Singleton.isServer)
        {
            print("ok");
            NetworkDiscovery.broadCast.StopBroadcast();
            NetworkManager.singleton.StopHost();
        }
        else
        {
            NetworkManager.singleton.StopClient();
            startMenu2.SetActive(false);
        }
    }

    /// <summary>
    /// When server click start button.
    /// </summary>
    public void StartGame()
    {
        // Example: a slider at 5 with mutantLvlMax 3 shows startFailed instead. At 3 or below,
        // broadcasting stops and the two ServerLobbyData flags mark the server ready and loading.
        if (DataBase.dataBaseScript.mutantLvlCurrent > DataBase.dataBaseScript.mutantLvlMax)
        {
            sureWin.SetActive(true);
            startFailed.SetActive(true);
        }
        else
        {
            NetworkDiscovery.broadCast.StopBroadcast();
            // StartMenu.StartGame sets both flags here once the level check passes.
            ServerLobbyData.isServerReady = true;
            ServerLobbyData.serverLoading = true;
        }
    }

    /// <summary>
    /// When join failed.
    /// </summary>
    public void JoinFailed()
    {
        sureWin.SetActive(false);
        joinWin.SetActive(false);
    }

    public void JoinFailedV()
    {
        sureWin.SetActive(false);
        joinWinV.SetActive(false);
    }

    /// <summary>
    /// Set the lobby player.
    /// </summary>
    public void LobbyPlayerMessage(LobbyPlayer lbPlayer)
    {
        lobbyPlayer = lbPlayer;
    }

    /// <summary>
    /// Show Loading UI when server start a game.
    /// </summary>
    public void ShowLoadingUI()
    {
        loading.SetActive(true);
    }

    /// <summary>
    /// When mutant lvl slider change.
    /// </summary>
    public void LevelChange()
    {
        mutantLvlT.text = mutantLvl.value.ToString() + " LVL";

        // The slider value is truncated to an int. lockUI marks levels above mutantLvlMax, the
        // same test StartGame uses.
        DataBase.dataBaseScript.mutantLvlCurrent = (int)mutantLvl.value;

        if (DataBase.dataBaseScript.mutantLvlCurrent > DataBase.dataBaseScript.mutantLvlMax)
        {
            lockUI.SetActive(true);
        }
        else
        {
            lockUI.SetActive(false);
        }
    }

    /// <summary>
    /// When mutant lvl is higher than current, start game failed.
    /// </summary>
    public void StartFailed()
    {
        sureWin.SetActive(false);
        startFailed.SetActive(false);
    }

    /// <summary>
    /// Find the host names and versions.
    /// </summary>
    private void UIHostDetect()
    {
        if(NetworkDiscovery.broadCast.serverDetected)
        {
            hostList1.SetActive(false);
            hostList2.SetActive(true);

            // Reading the children only while hostList2 is active in the hierarchy skips the
            // update when a parent is hidden.
            if(hostList2.activeInHierarchy)
            {
                hostList2.transform.FindChild("Name").GetComponent<Text>().text = "Name:" + NetworkDiscovery.broadCast.playerName;
                hostList2.transform.FindChild("Version").GetComponent<Text>().text = "Version:" + NetworkDiscovery.broadCast.version;
            }
        }
        else
        {
            hostList1.SetActive(true);
            hostList2.SetActive(false);
        }
    }

    private void LevelSync()
    {
        if(lobbyPlayer)
        {
            if (lobbyPlayer.isServer)
            {
                // Sent every 0.1 seconds, and only from the host's lobby player, so clients keep
                // receiving the host's slider value.
                lobbyPlayer.RpcSyncLevel((int)mutantLvl.value);
            }
        }
    }

    private IEnumerator LvlToMaxDelay()
    {
        yield return new WaitForSeconds(0.1f);
        // Both the slider and the stored current level start at mutantLvlMax 0.1 seconds after
        // Start.
        mutantLvl.value = DataBase.dataBaseScript.mutantLvlMax;
        DataBase.dataBaseScript.mutantLvlCurrent = DataBase.dataBaseScript.mutantLvlMax;
    }

    /// <summary>
    /// Discovery is initialised, then broadcast, then the host starts, each 0.1s apart.
    /// </summary>
    private IEnumerator StartAsServerDelay()
    {
        yield return new WaitForSeconds(0.1f);
        NetworkDiscovery.broadCast.Initialize();
        yield return new WaitForSeconds(0.1f);
        NetworkDiscovery.broadCast.StartAsServer();
        yield return new WaitForSeconds(0.1f);
        NetworkManager.singleton.StartHost();
    }

    private IEnumerator StartAsClientDelay()
    {
        NetworkDiscovery.broadCast.Initialize();
        yield return new WaitForSeconds(0.1f);
        NetworkDiscovery.broadCast.StartAsClient();
    }

    private void StartAsClientCheck()
    {
        // Polled every 0.1 seconds until hostId reads -1; it then starts listening as a client and
        // cancels itself.
        if(NetworkDiscovery.broadCast.hostId == -1)
        {
            StartCoroutine(StartAsClientDelay());
            CancelInvoke("StartAsClientCheck");
        }
    }
}
