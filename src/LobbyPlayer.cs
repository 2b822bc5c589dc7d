/*
 * Runs the client side of a four-slot network lobby, where each slot row in the start menu is
 * either held by a human or shown as a computer player. On the local player, Start links to the
 * StartMenu UI and asks the server for a slot after 0.3 seconds. It then polls the server's shared
 * ServerLobbyData every 0.5 seconds through SyncVars, which Update copies into the slot UI. Taking
 * or changing a slot is a two-step handshake: a Command asks the server, a ClientRpc sets
 * serverRespond, and the next Update applies the result, sending the name and release Commands. On
 * the host, a separate poll waits for the server to be ready and then starts the game.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Networking;

public class LobbyPlayer : NetworkLobbyPlayer
{
    //------ Syncronize Variables ------
    [SyncVar] public bool havePlayerSync1;
    [SyncVar] public bool havePlayerSync2;
    [SyncVar] public bool havePlayerSync3;
    [SyncVar] public bool havePlayerSync4;
    /// <summary>
    /// Before the first CmdGetServerLobbyData result arrives, every slot shows these computer
    /// labels; slot 1 is the commander slot and slots 2 to 4 are mercenaries.
    /// </summary>
    [SyncVar] public string playerNameSync1 = " (Commander) Computer";
    [SyncVar] public string playerNameSync2 = " (Mercenary) Computer";
    [SyncVar] public string playerNameSync3 = " (Mercenary) Computer";
    [SyncVar] public string playerNameSync4 = " (Mercenary) Computer";

    /// <summary>
    /// The slot row this player holds. StateInital sets it first, and StateChange moves it; it is
    /// null until then.
    /// </summary>
    GameObject lastState;
    StartMenu startMenu;
    PlayerUIState[] playerUIState;
    Text[] playerUIName;
    bool isLobbyScene = false;
    /// <summary>
    /// Starts true so that slot clicks are ignored until the server has answered the first slot
    /// request; it is true again while any request is in flight.
    /// </summary>
    bool waitingServer = true;
    bool serverRespond = false;
    bool serverPermit = false;
    bool initalizing = true; 

    /// <summary>
    /// initalState, clickState, stateMark and lastStateMark keep a request's details between the
    /// click or the Rpc and the Update that applies the server's answer.
    /// </summary>
    int initalState;
    GameObject clickState;
    int stateMark;
    int lastStateMark;
    /// <summary>
    /// Used only inside CmdHavePlayerSync on the server copy, to carry a connection ID from the old
    /// slot to the new one.
    /// </summary>
    int lastStateID;

    void Start()
    {
        // Obtain Lobby Components
        DontDestroyOnLoad(gameObject);
        // startMenu is set on every copy of this object, the server's included, because the
        // server-side Commands below read startMenu.player.Length.
        if (GameObject.Find("/StartMenu") != null)
        {
            isLobbyScene = true;
            startMenu = GameObject.Find("/StartMenu").GetComponent<StartMenu>();

            // Only the owning client's copy drives the UI and sends requests; other copies only
            // receive SyncVars and Rpcs.
            if (isLocalPlayer)
            {
                if (!isServer)
                {
                    LobbyManager.s_Singleton.isServer = false;
                }
                else
                {
                    // Check server lobby ready status by polling
                    InvokeRepeating("ServerReadyCheck", 0.01f, 0.1f);
                    LobbyManager.s_Singleton.isServer = true;
                }
                // Sync access to server lobby data
                CmdGetServerLobbyData();

                // Send player instance to start menu
                playerUIState = new PlayerUIState[4];
                playerUIName = new Text[4];
                startMenu.LobbyPlayerMessage(this);
                // playerUIState and playerUIName have four entries, so this assumes the menu has
                // at most four slot rows.
                for (int i = 0; i < startMenu.player.Length; i += 1)
                {
                    playerUIState[i] = startMenu.player[i].GetComponent<PlayerUIState>();
                    playerUIName[i] = startMenu.player[i].transform.FindChild("Text").GetComponent <Text>();
                }

                // Send server a initalize request after 0.3 seconds
                StartCoroutine(InitalDelay());

                // Sync lobby data from server
                InvokeRepeating("ServerLobbyDataSync", 0.1f, 0.5f);
            }
        }
    }

    void Update()
    {
        // Update player info on all clients
        if (startMenu == null)
        {
            // Because of DontDestroyOnLoad, this object outlives the menu; once the StartMenu
            // object is destroyed by a scene change, it compares equal to null and all lobby work
            // stops.
            isLobbyScene = false;
        }
        if (isLobbyScene)
        {
            if (isLocalPlayer)
            {
                // Index i maps to the SyncVar with suffix i+1. For example, row 2 shows
                // havePlayerSync3 and playerNameSync3.
                for (int i = 0; i < startMenu.player.Length; i += 1)
                {
                    switch (i)
                    {
                        case 0: playerUIState[i].havePlayer = havePlayerSync1; playerUIName[i].text = playerNameSync1; break;
                        case 1: playerUIState[i].havePlayer = havePlayerSync2; playerUIName[i].text = playerNameSync2; break;
                        case 2: playerUIState[i].havePlayer = havePlayerSync3; playerUIName[i].text = playerNameSync3; break;
                        case 3: playerUIState[i].havePlayer = havePlayerSync4; playerUIName[i].text = playerNameSync4; break;
                        default: break;
                    }
                }

                // Lobby inital and state change
                if (waitingServer && serverRespond)
                {
                    // The Rpc only raises serverRespond, and the reply is applied here on the next
                    // frame. The first reply always runs StateInital; after that, a slot change is
                    // applied only if the server allowed it, and a refusal just clears the flags.
                    if (initalizing == true)
                    {
                        StateInital(initalState);
                        initalizing = false;
                    }
                    else
                    {                                          
                        if (serverPermit)
                        {
                            StateChange(clickState, stateMark, lastStateMark);
                        }
                    }
                    // Clearing both flags re-enables clicks in LobbyPlayerChangeState and keeps
                    // the same reply from being applied twice.
                    waitingServer = false;
                    serverRespond = false;
                }
            }
        }
    }   

    /// <summary>
    /// Runs every 0.5 seconds, set up in Start, so the SyncVars keep following changes that other
    /// players make to ServerLobbyData.
    /// </summary>
    void ServerLobbyDataSync()
    {
        // Obtain Lobby Components
        if (startMenu == null)
        {
            isLobbyScene = false;
        }
        if (isLobbyScene)
        {
            // Update server lobby data
            CmdGetServerLobbyData();
        }
    }   

    /// <summary>
    /// Called by the start menu when a slot row is clicked. It finds the clicked row's and the held
    /// row's indices by matching GameObject names, then asks the server to move this player.
    /// </summary>
    public void LobbyPlayerChangeState(GameObject state)
    {
        if (waitingServer) { return; }
        if (isLocalPlayer)
        {
            int newIndex = 0;
            int lastIndex = 0;
            // If no row name matches, the index stays 0, which is the first slot.
            for (int i = 0; i < startMenu.player.Length; i += 1)
            {
                if (state.name == startMenu.player[i].name)
                {
                    newIndex = i;
                }
            }
            for (int j = 0; j < startMenu.player.Length; j += 1)
            {
                if (lastState.name == startMenu.player[j].name)
                {
                    lastIndex = j;
                }
            }

            // Clicking the slot already held sends nothing and leaves waitingServer false.
            if (state.name != lastState.name)
            {
                waitingServer = true;
                clickState = state;
                stateMark = newIndex;
                lastStateMark = lastIndex;

                // Send server a request for state changing
                CmdHavePlayerSync(newIndex, lastIndex, true);
            }
        }
    }

    /// <summary>
    /// Applies the first slot the server gave: it publishes this player's labelled name for slot i
    /// and sets the local role flags. This runs before lastState exists, so nothing needs to be
    /// released.
    /// </summary>
    void StateInital(int i)
    {
        if (startMenu.player[i].GetComponent<PlayerUIState>().commander == true)
        {
            //------ language ------
            switch (DataBase.dataBaseScript.language)
            {
                // English
                case 0:
                    {
                        // Only language values 0 and 1 are handled; for any other value no name is
                        // sent, and the slot keeps its previous server name.
                        CmdContextSync(i, " (Commander) " + DataBase.playerName);
                        break;
                    }
                // Chinese
                case 1:
                    {
                        CmdContextSync(i, " (指挥官) " + DataBase.playerName);
                        break;
                    }
            }
            // Exactly one of Commander, CommanderZom and Soldier is set. A commander row marked
            // human gives Commander, and a commander row that is not human gives CommanderZom.
            if (startMenu.player[i].GetComponent<PlayerUIState>().human == true)
            {
                DataBase.Commander = true;
                DataBase.CommanderZom = false;
                DataBase.Soldier = false;
            }
            else
            {
                DataBase.Commander = false;
                DataBase.CommanderZom = true;
                DataBase.Soldier = false;
            }
        }
        else
        {
            //------ language ------
            switch (DataBase.dataBaseScript.language)
            {
                // English
                case 0:
                    {
                        CmdContextSync(i, " (Mercenary) " + DataBase.playerName);
                        break;
                    }
                // Chinese
                case 1:
                    {
                        CmdContextSync(i, " (雇佣兵) " + DataBase.playerName);
                        break;
                    }
            }
            DataBase.Commander = false;
            DataBase.CommanderZom = false;
            DataBase.Soldier = true;
        }
        // Recording the row here is what lets LobbyPlayerChangeState work out lastIndex on the
        // next click.
        lastState = startMenu.player[i];
    }

    /// <summary>
    /// Runs after the server has accepted a move from slot j to slot i. It names slot i after this
    /// player, relabels slot j as a computer of the same role, and sends a release for slot j.
    /// </summary>
    void StateChange(GameObject state, int i, int j)
    {
        //------ Change State ------
        if (state.GetComponent<PlayerUIState>().commander == true)
        {
            //------ language ------
            switch (DataBase.dataBaseScript.language)
            {
                // English
                case 0:
                    {
                        CmdContextSync(i, " (Commander) " + DataBase.playerName);
                        break;
                    }
                // Chinese
                case 1:
                    {
                        CmdContextSync(i, " (指挥官) " + DataBase.playerName);
                        break;
                    }
            }
            if (state.GetComponent<PlayerUIState>().human == true)
            {
                DataBase.Commander = true;
                DataBase.CommanderZom = false;
                DataBase.Soldier = false;
            }     
            else
            {
                DataBase.Commander = false;
                DataBase.CommanderZom = true;
                DataBase.Soldier = false;
            }
        }
        else
        {
            //------ language ------
            switch (DataBase.dataBaseScript.language)
            {
                // English
                case 0:
                    {
                        CmdContextSync(i, " (Mercenary) " + DataBase.playerName);
                        break;
                    }
                // Chinese
                case 1:
                    {
                        CmdContextSync(i, " (雇佣兵) " + DataBase.playerName);
                        break;
                    }
            }
            DataBase.Commander = false;
            DataBase.CommanderZom = false;
            DataBase.Soldier = true;
        }

        //------ Reset Original State ------
        if (lastState.GetComponent<PlayerUIState>().commander == true)
        {
            //------ language ------
            switch (DataBase.dataBaseScript.language)
            {
                // English
                case 0:
                    {
                        CmdContextSync(j, " (Commander) Computer");
                        break;
                    }
                // Chinese
                case 1:
                    {
                        CmdContextSync(j, " (指挥官) 电脑");
                        break;
                    }
            }
            // The server's move in CmdHavePlayerSync left the old slot's havePlayerServer flag
            // set; this second Command clears it. For example, moving from slot 0 to slot 2 sends
            // CmdHavePlayerSync(0, 0, false), which clears havePlayerServer1.
            CmdHavePlayerSync(j, 0, false);
        }
        else
        {          
            //------ language ------
            switch (DataBase.dataBaseScript.language)
            {
                // English
                case 0:
                    {
                        CmdContextSync(j, " (Mercenary) Computer");
                        break;
                    }
                // Chinese
                case 1:
                    {
                        CmdContextSync(j, " (雇佣兵) 电脑");
                        break;
                    }
            }
            CmdHavePlayerSync(j, 0, false);
        }
        // lastState is updated here rather than at click time, so a refused request leaves it on
        // the slot still held.
        lastState = state;
    }

    /// <summary>
    /// Waits 0.3 seconds before asking the server for a slot.
    /// </summary>
    IEnumerator InitalDelay()
    {
        yield return new WaitForSeconds(0.3f);
        CmdInital();   
    }
    //------ Lobby Network Function ------
    // Cmd is Server, Rpc is Client
    [Command]
    void CmdInital()
    {
        // On the server, gives the first slot whose havePlayerServer flag is false to the pending
        // connection ID in ServerLobbyData.connID, then resets connID to 0. The index goes back by
        // Rpc, so if all slots are held, no Rpc is sent.
        bool inital = false;

        for (int i = 0; i < startMenu.player.Length; i += 1)
        {
            switch (i)
            {
                case 0: if (!ServerLobbyData.havePlayerServer1) { ServerLobbyData.havePlayerServer1 = true; ServerLobbyData.connectionID1 = ServerLobbyData.connID; ServerLobbyData.connID = 0; RpcInitalServerCallback(i); inital = true; } break;
                case 1: if (!ServerLobbyData.havePlayerServer2) { ServerLobbyData.havePlayerServer2 = true; ServerLobbyData.connectionID2 = ServerLobbyData.connID; ServerLobbyData.connID = 0; RpcInitalServerCallback(i); inital = true; } break;
                case 2: if (!ServerLobbyData.havePlayerServer3) { ServerLobbyData.havePlayerServer3 = true; ServerLobbyData.connectionID3 = ServerLobbyData.connID; ServerLobbyData.connID = 0; RpcInitalServerCallback(i); inital = true; } break;
                case 3: if (!ServerLobbyData.havePlayerServer4) { ServerLobbyData.havePlayerServer4 = true; ServerLobbyData.connectionID4 = ServerLobbyData.connID; ServerLobbyData.connID = 0; RpcInitalServerCallback(i); inital = true; } break;
                default: break;
            }
            // Stops after the first free slot, so each call takes at most one slot.
            if (inital) { break; }
        }
    }
    /// <summary>
    /// On the server, with hPlayer true, this moves the caller's connection ID from lastIndex to
    /// newIndex if the new slot is free. With hPlayer false, it only clears the occupied flag of
    /// slot newIndex, and lastIndex is ignored.
    /// </summary>
    [Command]
    void CmdHavePlayerSync(int newIndex, int lastIndex, bool hPlayer)
    {
        // While the server is loading, the request is dropped without an Rpc, so the client's
        // waitingServer stays true.
        if(ServerLobbyData.serverLoading)
        {
            return;
        }
        if (hPlayer)
        {
            bool refused = false;
            for (int i = 0; i < startMenu.player.Length; i += 1)
            {
                if (i == lastIndex)    // Remove last state
                {
                    switch (i)
                    {
                        // The old slot's connection ID is saved, then zeroed before the new slot
                        // is checked; its havePlayerServer flag is not changed here.
                        case 0: lastStateID = ServerLobbyData.connectionID1; ServerLobbyData.connectionID1 = 0; break;
                        case 1: lastStateID = ServerLobbyData.connectionID2; ServerLobbyData.connectionID2 = 0; break;
                        case 2: lastStateID = ServerLobbyData.connectionID3; ServerLobbyData.connectionID3 = 0; break;
                        case 3: lastStateID = ServerLobbyData.connectionID4; ServerLobbyData.connectionID4 = 0; break;
                        default: break;
                    }
                }
            }
            for (int i = 0; i < startMenu.player.Length; i += 1)
            {
                if (i == newIndex)    // Add new state
                {
                    switch (i)
                    {
                        // If the target slot is taken, the client gets false. Otherwise the slot
                        // is marked held, the saved ID is moved into it, and the client gets true.
                        case 0: if (ServerLobbyData.havePlayerServer1) { refused = true; RpcChangeServerCallback(false); } else { ServerLobbyData.havePlayerServer1 = hPlayer; ServerLobbyData.connectionID1 = lastStateID; RpcChangeServerCallback(true); } break;
                        case 1: if (ServerLobbyData.havePlayerServer2) { refused = true; RpcChangeServerCallback(false); } else { ServerLobbyData.havePlayerServer2 = hPlayer; ServerLobbyData.connectionID2 = lastStateID; RpcChangeServerCallback(true); } break;
                        case 2: if (ServerLobbyData.havePlayerServer3) { refused = true; RpcChangeServerCallback(false); } else { ServerLobbyData.havePlayerServer3 = hPlayer; ServerLobbyData.connectionID3 = lastStateID; RpcChangeServerCallback(true); } break;
                        case 3: if (ServerLobbyData.havePlayerServer4) { refused = true; RpcChangeServerCallback(false); } else { ServerLobbyData.havePlayerServer4 = hPlayer; ServerLobbyData.connectionID4 = lastStateID; RpcChangeServerCallback(true); } break; 
                        default: break;
                    }
                }
            }
            // On a refusal, the connection ID zeroed above goes back to the old slot, so
            // ServerLobbyData is the same as before the call.
            if (refused)    // Restore last state
            {
                switch (lastIndex)
                {
                    case 0: ServerLobbyData.connectionID1 = lastStateID; break;
                    case 1: ServerLobbyData.connectionID2 = lastStateID; break;
                    case 2: ServerLobbyData.connectionID3 = lastStateID; break;
                    case 3: ServerLobbyData.connectionID4 = lastStateID; break;
                    default: break;
                }
            }
        }
        else
        {
            for (int i = 0; i < startMenu.player.Length; i += 1)
            {
                if (i == newIndex)    // Release state
                {
                    switch (i)
                    {
                        case 0: ServerLobbyData.havePlayerServer1 = hPlayer; break;
                        case 1: ServerLobbyData.havePlayerServer2 = hPlayer; break;
                        case 2: ServerLobbyData.havePlayerServer3 = hPlayer; break;
                        case 3: ServerLobbyData.havePlayerServer4 = hPlayer; break;
                        default: break;
                    }
                }
            }           
        }
    }
    /// <summary>
    /// On the server, stores a display name for the slot at index; an index outside the menu's rows
    /// changes nothing.
    /// </summary>
    [Command]
    void CmdContextSync(int index, string pName)
    {
        for (int i = 0; i < startMenu.player.Length; i += 1)
        {
            if (i == index)    
            {
                switch (i)
                {
                    case 0: ServerLobbyData.playerNameServer1 = pName; break; 
                    case 1: ServerLobbyData.playerNameServer2 = pName; break; 
                    case 2: ServerLobbyData.playerNameServer3 = pName; break; 
                    case 3: ServerLobbyData.playerNameServer4 = pName; break; 
                    default: break;
                }
            }
        }
    }
    /// <summary>
    /// Copies the server's shared slot data into this object's SyncVars, which then replicate to
    /// every client's copy for Update to show.
    /// </summary>
    [Command]
    void CmdGetServerLobbyData()
    {
        // Obtain server lobby data
        havePlayerSync1 = ServerLobbyData.havePlayerServer1;
        havePlayerSync2 = ServerLobbyData.havePlayerServer2;
        havePlayerSync3 = ServerLobbyData.havePlayerServer3;
        havePlayerSync4 = ServerLobbyData.havePlayerServer4;
        playerNameSync1 = ServerLobbyData.playerNameServer1;
        playerNameSync2 = ServerLobbyData.playerNameServer2;
        playerNameSync3 = ServerLobbyData.playerNameServer3;
        playerNameSync4 = ServerLobbyData.playerNameServer4;
    }

    /// <summary>
    /// Every client copy receives this, but only the local player's Update acts on serverRespond.
    /// </summary>
    [ClientRpc]
    void RpcInitalServerCallback(int initalValue)
    {
        initalState = initalValue;
        serverRespond = true;
    }
    /// <summary>
    /// serverPermit is read in Update only when initalizing is already false, so this result
    /// applies only to slot changes and not to the first slot.
    /// </summary>
    [ClientRpc]
    void RpcChangeServerCallback(bool serverPer)
    {
        serverPermit = serverPer;
        serverRespond = true;
    }
    /// <summary>
    /// Called from ServerReadyCheck just before the host reports ready to begin.
    /// </summary>
    [ClientRpc]
    void RpcShowLoading()
	{
		StartMenu.startMenuScript.ShowLoadingUI();
	}
	[ClientRpc]
	public void RpcSyncLevel(int lvl){
		// The server copy is skipped; on clients still in the menu, the level label and the stored
		// current level are both set.
		if (startMenu && !isServer)
		{
			// A level of 5 is shown as "5 LVL".
			startMenu.mutantLvlT.text = lvl + " LVL";
			DataBase.dataBaseScript.mutantLvlCurrent = lvl;
		}
    }
    //------ Server Status Check ------
    void ServerReadyCheck()
    {
        // Polled every 0.1 seconds, only on the host's own player, until the server reports ready;
        // then it runs once and cancels itself.
        if(ServerLobbyData.isServerReady)
        {
            // AI Commander Enable
            if (ServerLobbyData.havePlayerServer1)
            {
                // The AI commander is turned on only when slot 1, the commander slot, has no human
                // player.
                LobbyManager.s_Singleton.aiCommander = false;
            }
            else
            {
                LobbyManager.s_Singleton.aiCommander = true;
            }

            // Ready to load
            RpcShowLoading();
            // The loading screen Rpc is sent before the ready message, and the poll is cancelled
            // so these run only once.
            SendReadyToBeginMessage();
            CancelInvoke("ServerReadyCheck");
        }
    }
}
