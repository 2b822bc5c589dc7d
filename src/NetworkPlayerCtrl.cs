/*
 * Runs one player's network link in a Unity UNET match: the local player's instance sets up the
 * scene and polls for server readiness, client commands run on the server to spawn units, squads,
 * AI groups and grenades, and ClientRpc methods push time, base ownership, build effects, score
 * and end-of-game data back to every client. Movement and animation values arrive through separate
 * sync commands into private fields that Update applies to the spawned player unit on the server.
 * The static networkCtrl points at the local player's instance, and the RPC handlers write their
 * results through it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

using UnityEngine.Advertisements;

/// <summary>
/// Each connected player gets one instance, but only the local player's instance is stored in
/// networkCtrl and wires up the scene UI, so RPC handlers that touch networkCtrl update the local
/// player's state no matter which player object received them.
/// </summary>
public class NetworkPlayerCtrl : NetworkBehaviour {

	/// <summary>
	/// Assigned in OnStartLocalPlayer; stays null on a peer until its own player has started, so
	/// code reading it must run after that.
	/// </summary>
	public static NetworkPlayerCtrl networkCtrl;
	public NetworkInstanceId netID;

	/// <summary>
	/// Prefabs that the server instantiates and spawns from the commands below.
	/// </summary>
	public GameObject unitSync;
	public GameObject spawnGroup;
	public GameObject spawnAIGroup;
	public GameObject grenadeSync;


	[HideInInspector]
	public bool isServerReady = false;
	[HideInInspector]
	public Text scoreText;

	/// <summary>
	/// Four fixed end-of-game slots, filled on the server by CmdSendPlayerInfoToServer; index 0 is
	/// held for the commander.
	/// </summary>
	[HideInInspector]
	public bool[] serverHavePlayer;
	[HideInInspector]
	public string[] serverPlayerName;
	[HideInInspector]
	public int[] serverDeadTimes;
	[HideInInspector]
	public int[] serverIncome;

	[HideInInspector]
	public bool haveFirstUnit = false;
	/// <summary>
	/// Parent of all spawned squads; CmdMoveGroup and CmdClientChangeGroupAI look groups up among
	/// its children by name.
	/// </summary>
	Transform serverGroups;

	PlayerControl playerControl;
	/// <summary>
	/// Hold the most recently spawned unit, squad or AI group; each create command overwrites them.
	/// </summary>
	GameObject unitObj;
	GameObject group;
	/// <summary>
	/// Set on the server by CmdStartTpsPlayer; while it is null, Update and the fire and reload
	/// commands do nothing.
	/// </summary>
	UnitSync unitSyncScript;
	GroupData groupData;
	AIGroup aiGroup;

	/// <summary>
	/// Server-side copies of the owning client's pose and animation flags, written by the
	/// CmdClientPlayerSync commands and applied each frame in Update.
	/// </summary>
	Vector3 unitPos;
	Quaternion unitRot;
	float animLookDir;
	bool animWalk;
	bool animWalkLeft;
	bool animWalkRight;
	bool animWalkBack;


// ---------------------------- UNITY CALL FUNCTIONS ----------------------------- //

	public override void OnStartLocalPlayer() {
		// The host takes the server path and creates its first unit at once, while a remote client
		// first has to wait for RpcServerAlready before it may act.
		if (isLocalPlayer) {
			networkCtrl = this;
			netID = GetComponent<NetworkIdentity> ().netId;
			playerControl = GameObject.Find ("/Player").GetComponent<PlayerControl> ();

			if (isServer) {
				playerControl.isServerCtrl = true;
				haveFirstUnit = true;
				playerControl.ServerFirstCreatUnit ();
			} else {
				playerControl.isServerCtrl = false;
				// Polls every 0.5 s, first after 0.1 s, until RpcServerAlready sets isServerReady.
				InvokeRepeating ("ServerReadyDetect", 0.1f, 0.5f);
			}

			GameObject.Find ("/CountDown").GetComponent<CountDown> ().Inital (isServer);
			scoreText = GameObject.Find ("/Canvas/Score/Text").GetComponent<Text> ();

			// Asks the server to replay current base ownership and build effects, since RPCs sent
			// before this player joined were not received.
			CmdClientFirstBaseUpdate ();
		}

		if (isServer) {
			// Broadcasts the server's countdown once per second so clients resync their timers.
			InvokeRepeating ("CmdSendServerTime", 0.01f, 1f);
			AISystem.aiSystemSript.aiMain.Inital ();

			GameObject.Find ("/Canvas/WaitServer").SetActive (false);
		}
	}


	void Start() {
		serverGroups = GameObject.Find ("/Groups").transform;
		// Slot arrays are created on every instance, but only the copies on networkCtrl are
		// written.
		serverHavePlayer = new bool[4];
		serverPlayerName = new string[4];
		serverDeadTimes = new int[4];
		serverIncome = new int[4];

		for (int i = 0; i < serverHavePlayer.Length; i++) {
			serverHavePlayer [i] = false;
		}
	}


	void Update() {
		// Only the server moves the player's unit, and only after CmdStartTpsPlayer has linked
		// unitSyncScript.
		if (isServer && unitSyncScript && unitSyncScript.isPlayerObj && unitSyncScript.obj) {
			// Small gaps are smoothed and large ones snap: at 60 fps the lerp factor is about
			// 0.016 × 15 = 0.24 of the remaining gap per frame, while a jump of 5 units or more,
			// such as a respawn, is applied at once.
			if (Vector3.Distance (unitSyncScript.objTrans.position, unitPos) < 5f) {
				unitSyncScript.objTrans.position = Vector3.Lerp (unitSyncScript.objTrans.position, unitPos, Time.deltaTime * 15f);
			} else {
				unitSyncScript.objTrans.position = unitPos;
			}

			unitSyncScript.objTrans.rotation = Quaternion.Lerp (unitSyncScript.objTrans.rotation, unitRot, Time.deltaTime * 15f);
			unitSyncScript.animator.SetFloat ("lookDirection", Mathf.Lerp (unitSyncScript.animator.GetFloat ("lookDirection"), animLookDir, Time.deltaTime * 15f));
			unitSyncScript.animator.SetBool ("walk", animWalk);
			unitSyncScript.animator.SetBool ("walkLeft", animWalkLeft);
			unitSyncScript.animator.SetBool ("walkRight", animWalkRight);
			unitSyncScript.animator.SetBool ("walkBack", animWalkBack);
		}
	}


	/// <summary>
	/// After readiness is seen, the panel is hidden and haveFirstUnit turns true 5 s later;
	/// cancelling the invoke stops the coroutine being started again.
	/// </summary>
	void ServerReadyDetect() {
		if (isServerReady) {
			GameObject.Find ("/Canvas/WaitServer").SetActive (false);
			StartCoroutine (HaveFirstUnit ());
			CancelInvoke ("ServerReadyDetect");
		}
	}

	/// <summary>
	/// Repeated target of ServerReady; each call broadcasts the readiness flag to every client.
	/// </summary>
	void ServerSendReadyRpc() {
		RpcServerAlready ();
	}


	// ---------------------------- START PLAYER UNIT ----------------------------- //
	[Command]
	public void CmdStartTpsPlayer (string selectedGun, Vector3 spawnPos, string playerName) {
		// The unit must be spawned before its Rpc methods are called, otherwise the calls have no
		// network object to reach clients through.
		unitObj = Instantiate (unitSync);
		NetworkServer.Spawn (unitObj);
		unitSyncScript = unitObj.GetComponent<UnitSync> ();

		unitSyncScript.selectedGun = selectedGun;
		unitSyncScript.startPos = spawnPos;
		// Every value is set on the server copy and also sent by RPC, so both sides agree on start
		// position, player flag, owner netId and name.
		unitSyncScript.RpcSetStartPos (spawnPos);

		unitSyncScript.isPlayerObj = true;
		unitSyncScript.RpcTurntoPlayerObj ();

		unitSyncScript.unitNetID = GetComponent<NetworkIdentity> ().netId;
		unitSyncScript.RpcSetNetID (GetComponent<NetworkIdentity> ().netId);

		unitSyncScript.playerName = playerName;
		unitSyncScript.RpcSetPlayerName (playerName);
	}
	// ---------------------------- START PLAYER UNIT ----------------------------- //



	// ---------------------------- PLAYER FIRE AND RELOAD ----------------------------- //
	[Command]
	public void CmdClientPlayerFire (Vector3 cameraPos1, Vector3 cameraPos2, float shakeValue) {
		// The client sends its camera ray points and shake value, and the server-side gun fires
		// with them so hit checks run on the server.
		if (unitSyncScript) {
			unitSyncScript.playerState.gunScript.cameraSimPos1 = cameraPos1;
			unitSyncScript.playerState.gunScript.cameraSimPos2 = cameraPos2;
			unitSyncScript.playerState.gunScript.clientShakeValue = shakeValue;
			unitSyncScript.playerState.gunScript.clientPFire = true;

			unitSyncScript.playerState.gunScript.Fire ();
		}
	}

	[Command]
	public void CmdClientPlayerReload () {
		if (unitSyncScript) {
			unitSyncScript.playerState.gunScript.ClientPlayerReloadCheck ();
		}
	}
	// ---------------------------- PLAYER FIRE AND RELOAD ----------------------------- //



	// ---------------------------- CREAT AND SEND GROUP ----------------------------- //
	[Command]
	public void CmdCreatGroup (Vector3 targetPos, int buildAmount, int[] buildings) {
		// Spawns a squad at targetPos and tags it with this player's netId so clients can tell
		// whose it is.
		group = (GameObject)Instantiate (spawnGroup, targetPos, Quaternion.identity);
		NetworkServer.Spawn (group);
		groupData = group.GetComponent<GroupData> ();
		groupData.BuildingMessage (buildings);
		groupData.BuildAmount (buildAmount);
		groupData.unitNetID = GetComponent<NetworkIdentity> ().netId;
		groupData.RpcSetNetID (GetComponent<NetworkIdentity> ().netId);
	}



	[Command]
	public void CmdMoveGroup (string groupName, Vector3 groupTargetPos) {
		// groupName must match a child of /Groups; the lookup result is used without a check, so
		// an unknown name throws.
		serverGroups.FindChild (groupName).GetComponent<GroupData> ().targetPos = groupTargetPos;
	}
	// ---------------------------- CREAT AND SEND GROUP ----------------------------- //



	// ---------------------------- START AI ----------------------------- //
	[Command]
	public void CmdClientChangeGroupAI (string groupName, bool isOn) {
		// Sets the AI flag on every member's PlayerState and then on the group itself, both to the
		// same value of isOn.
		GroupData getGroup = serverGroups.FindChild (groupName).GetComponent<GroupData> ();

		if (isOn) {
			for (int i = 0; i < getGroup.group.Count; i++) {
				getGroup.group [i].GetComponent<PlayerState> ().groupAIEnabled = true;
			}

			getGroup.groupAI = true;
		} else {
			for (int i = 0; i < getGroup.group.Count; i++) {
				getGroup.group [i].GetComponent<PlayerState> ().groupAIEnabled = false;
			}

			getGroup.groupAI = false;
		}
	}
	// ---------------------------- START AI ----------------------------- //



	// ---------------------------- CREAT AI GROUP ----------------------------- //
	[Command]
	public void CmdAICreatGroup (Vector3 targetPos, int buildAmount, int[] buildings) {
		// Soldier AI groups take a building list; the zombie variant below reuses the same prefab
		// with no building list and isSoldier false.
		group = (GameObject)Instantiate (spawnAIGroup, targetPos, Quaternion.identity);
		NetworkServer.Spawn (group);
		aiGroup = group.GetComponent<AIGroup> ();
		aiGroup.BuildingMessage (buildings);
		aiGroup.BuildAmount (buildAmount);

		aiGroup.isSoldier = true;
	}

	[Command]
	public void CmdAICreatZbGroup (Vector3 targetPos, int buildAmount) {
		group = (GameObject)Instantiate (spawnAIGroup, targetPos, Quaternion.identity);
		NetworkServer.Spawn (group);
		aiGroup = group.GetComponent<AIGroup> ();
		aiGroup.BuildAmount (buildAmount);
		aiGroup.isSoldier = false;
	}
	// ---------------------------- CREAT AI GROUP ----------------------------- //



	// ---------------------------- SYNC PLAYER TRANSFORM TO SERVER ----------------------------- //
	[Command]
	public void CmdClientPlayerSyncPos (Vector3 pos) {
		// Each sync command stores only its own value, so pose and animation flags may update on
		// different frames; Update reads whatever the latest values are.
		unitPos = pos;
	}

	[Command]
	public void CmdClientPlayerSyncRot (Quaternion rot) {
		unitRot = rot;
	}



	[Command]
	public void CmdClientPlayerSyncLD (float dir) {
		animLookDir = dir;
	}

	[Command]
	public void CmdClientPlayerSyncW (bool w) {
		animWalk = w;
	}

	[Command]
	public void CmdClientPlayerSyncWL (bool wL) {
		animWalkLeft = wL;
	}

	[Command]
	public void CmdClientPlayerSyncWR (bool wR) {
		animWalkRight = wR;
	}

	[Command]
	public void CmdClientPlayerSyncWB (bool wB) {
		animWalkBack = wB;
	}
	// ---------------------------- SYNC PLAYER TRANSFORM TO SERVER ----------------------------- //



	// ---------------------------- SERVER TIME ----------------------------- //
	[Command]
	public void CmdSendServerTime() {
		// Runs on the server, where CountDown.time is the authoritative value.
		RpcServerTimeCallBack (CountDown.time);
	}
	// ---------------------------- SERVER TIME ----------------------------- //



	// ---------------------------- GRENADE ----------------------------- //
	[Command]
	public void CmdClientThrowGrenade (Vector3 startPos, Vector3 startRot, Vector3 cameraPos, Quaternion cameraRot, bool isInGrenade) {
		// Both branches spawn the same prefab and copy the same throw data; they differ only in
		// the grenade type sent to clients.
		if (!isInGrenade) {
			GrenadeSync sync = Instantiate (grenadeSync).GetComponent<GrenadeSync> ();
			NetworkServer.Spawn (sync.gameObject);
			// The type goes to clients by RPC, while the start and camera values are set on the
			// server's instance.
			sync.RpcReciveServerType (GrenadeSync.GrenadeType.Grenade);
			sync.startPos = startPos;
			sync.startRot = startRot;
			sync.cameraPos = cameraPos;
			sync.cameraRot = cameraRot;
		} else {
			GrenadeSync sync = Instantiate (grenadeSync).GetComponent<GrenadeSync> ();
			NetworkServer.Spawn (sync.gameObject);
			sync.RpcReciveServerType (GrenadeSync.GrenadeType.InGrenade);
			sync.startPos = startPos;
			sync.startRot = startRot;
			sync.cameraPos = cameraPos;
			sync.cameraRot = cameraRot;
		}
	}
	// ---------------------------- GRENADE ----------------------------- //



	// ---------------------------- RUSH ----------------------------- //
	// FIRST TIME A TUNNEL TO RECORD HUMAN BASE OR ZOMBIE
	[Command]
	public void CmdSendFirstBaseMessage (string baseName, string campType) {
		// Any campType other than "Zombie" is counted as a human base.
		if (campType == "Zombie") GameEnd.endScript.zombieBaseAmount++;
		else GameEnd.endScript.humanBaseAmount++;
		RpcFirstCamp (baseName, campType);
	}



	// FOR WHEN A NEW PLAYER ENTER, REFRESH THE FIRST CAMP AND BUILD EFFECT SITUATION
	[Command]
	public void CmdClientFirstBaseUpdate() {
		// For each tunnel, resends its owner if it is not "Neutral" and its build effect if it is
		// building; RPCs go to all clients, so existing players receive these again too.
		for (int i = 0; i < AISystem.aiSystemSript.aiMain.tunnels.Length; i++) {
			string target = AISystem.aiSystemSript.aiMain.tunnels [i].name;
			string camp = AISystem.aiSystemSript.aiMain.tunnels [i].transform.FindChild ("Base").GetComponent<BaseCheck> ().camp;

			if (camp != "Neutral") {
				RpcFirstCamp (target, camp);
			}

			if (AISystem.aiSystemSript.aiMain.tunnels [i].GetComponent<TunnelControl> ().isBuilding) {
				RpcFirstBaseBuildEffect (target, true);
			}
		}
	}
	// ---------------------------- RUSH ----------------------------- //



	// ---------------------------- SEND PLAYER INFO FOR END ----------------------------- //
	// FORT SENDING INFO FROM CLIENT TO SERVER
	[Command]
	public void CmdSendPlayerInfoToServer (bool isCommander, string playerName, int deadTimes, int income) {
		// PLAYER 0 IS ONLY TAKEN BY THE COMMANDER
		for (int i = 0; i < networkCtrl.serverHavePlayer.Length; i++) {
			// Takes the first free slot; a non-commander skips slot 0, so with all slots empty a
			// commander gets slot 0 and anyone else gets slot 1. With every slot taken nothing is
			// stored, but the arrays are still broadcast.
			if (!networkCtrl.serverHavePlayer [i]) {
				if (i == 0 && !isCommander) {
					continue;
				}

				networkCtrl.serverHavePlayer [i] = true;
				networkCtrl.serverPlayerName [i] = playerName;
				networkCtrl.serverDeadTimes [i] = deadTimes;
				networkCtrl.serverIncome [i] = income;

				break;
			}
		}

		RpcServerPlayerInfoCallBack (networkCtrl.serverPlayerName, networkCtrl.serverDeadTimes, networkCtrl.serverIncome);
	}
	// ---------------------------- SEND PLAYER INFO FOR END ----------------------------- //



	// ---------------------------- BASE BUILD EFFECT ----------------------------- //
	[Command]
	public void CmdBaseBuildEffect (string baseName, bool isBuild) {
		// Relays the flag so every client starts or cancels the effect on the named tunnel.
		RpcFirstBaseBuildEffect (baseName, isBuild);
	}
	// ---------------------------- BASE BUILD EFFECT ----------------------------- //






	// ---------------------------- SERVER TIME CALL BACK ----------------------------- //
	[ClientRpc]
	void RpcServerTimeCallBack(int time) {
		CountDown.time = time;
	}
	// ---------------------------- SERVER TIME CALL BACK ----------------------------- //



	// ---------------------------- SERVER RESPOND ----------------------------- //
	[ClientRpc]
	void RpcServerAlready() {
		// Sets the flag on the local player's instance, which ServerReadyDetect polls.
		networkCtrl.isServerReady = true;
	}
	// ---------------------------- SERVER RESPOND ----------------------------- //



	// ---------------------------- RUSH CALLBACK ----------------------------- //
	[ClientRpc]
	public void RpcFirstCamp(string baseName, string campType) {
		// Only the first tunnel whose name matches is updated; "Human" turns its base UI green and
		// "Zombie" red, and any other value changes the camp string but leaves the colours as they
		// were.
		for (int i = 0; i < AISystem.aiSystemSript.aiMain.tunnels.Length; i++) {
			if (AISystem.aiSystemSript.aiMain.tunnels [i].name == baseName) {
				AISystem.aiSystemSript.aiMain.tunnels [i].transform.FindChild ("Base").GetComponent<BaseCheck> ().camp = campType;

				if (campType == "Human") {
					AISystem.aiSystemSript.aiMain.tunnels [i].transform.FindChild ("Base").GetComponent<BaseCheck> ().baseUI_image.color = Color.green;
					AISystem.aiSystemSript.aiMain.tunnels [i].transform.FindChild ("Base").GetComponent<BaseCheck> ().baseUI_text.color = Color.green;
				} else if (campType == "Zombie") {
					AISystem.aiSystemSript.aiMain.tunnels [i].transform.FindChild ("Base").GetComponent<BaseCheck> ().baseUI_image.color = Color.red;
					AISystem.aiSystemSript.aiMain.tunnels [i].transform.FindChild ("Base").GetComponent<BaseCheck> ().baseUI_text.color = Color.red;
				}

				break;
			}
		}
	}
	// ---------------------------- RUSH CALLBACK ----------------------------- //



	// ---------------------------- SCORE! ----------------------------- //
	[ClientRpc]
	public void RpcServerSendDamageMsg(NetworkInstanceId damageNetID, float damageInfo) {
		// IF IS MY ATTACK THAT CAUSED THE DAMAGE TARGET
		if (damageNetID == networkCtrl.netID) {
			// FIRST !
			if (DataBase.dataBaseScript.moneyTemp < 30000) {
				// Below 30000, the full damage is added, truncated: 45.7 damage adds 45, so 29990
				// becomes 30035 and the next hit is scored in the middle tier.
				DataBase.dataBaseScript.moneyTemp += (int)damageInfo;
				networkCtrl.scoreText.text = DataBase.dataBaseScript.moneyTemp.ToString ();
			// SECOND
			} else if (DataBase.dataBaseScript.moneyTemp < 60000 && DataBase.dataBaseScript.moneyTemp >= 30000) {
				// From 30000 to 59999, a tenth of the damage is added, at least 1: 45.7 gives
				// 4.57, which adds 4, while 5 damage gives 0.5, which adds 1.
				if (damageInfo * 0.1f < 1f) {
					DataBase.dataBaseScript.moneyTemp += 1;
				} else {
					DataBase.dataBaseScript.moneyTemp += (int)(damageInfo * 0.1f);
				}

				networkCtrl.scoreText.text = DataBase.dataBaseScript.moneyTemp.ToString ();
			// THIRD
			} else {
				// At 60000 or more, only hits of at least 100 damage score, each adding exactly 1;
				// smaller hits leave money and text unchanged.
				if (damageInfo * 0.1f >= 10f) {
					DataBase.dataBaseScript.moneyTemp += 1;
					networkCtrl.scoreText.text = DataBase.dataBaseScript.moneyTemp.ToString ();
				}
			}
		}
	}
	// ---------------------------- SCORE! ----------------------------- //



	// ---------------------------- GAME END MESSAGE ----------------------------- //
	[ClientRpc]
	public void RpcServerSendEndMsg(bool isVictory) {
		// Marks the game ended on every client, then has each client send its own player info,
		// which leads back to CmdSendPlayerInfoToServer.
		GameEnd.endScript.isEnded = true;
		GameEnd.endScript.isVictory = isVictory;
		GameEnd.endScript.SendPlayerInfo ();
	}



	// NETWORK SEND PLAYER INFO FOR END
	[ClientRpc]
	void RpcServerPlayerInfoCallBack(string[] playerName, int[] deadTimes, int[] income) {
		// Receives the server's slot arrays after each player's report, so the display fills in as
		// reports arrive.
		GameEnd.endScript.ShowPlayersInfo (playerName, deadTimes, income);
	}
	// ---------------------------- GAME END MESSAGE ----------------------------- //



	// ---------------------------- BASE BUILD EFFECT CALLBACK ----------------------------- //
	[ClientRpc]
	public void RpcFirstBaseBuildEffect(string baseName, bool isBuilding) {
		// Starts or cancels the build effect on the first tunnel whose name matches; unknown names
		// do nothing.
		for (int i = 0; i < AISystem.aiSystemSript.aiMain.tunnels.Length; i++) {
			if (AISystem.aiSystemSript.aiMain.tunnels [i].name == baseName) {
				if (isBuilding) {
					AISystem.aiSystemSript.aiMain.tunnels [i].GetComponent<BuildEffect> ().StartBuild ();
				} else {
					AISystem.aiSystemSript.aiMain.tunnels [i].GetComponent<BuildEffect> ().CancelBuild ();
				}

				break;
			}
		}
	}
	// ---------------------------- BASE BUILD EFFECT CALLBACK ----------------------------- //



	public void ServerReady() {
		// Repeats every second after a 0.1 s delay, so a client whose polling starts after one
		// broadcast still sees readiness on a later one.
		InvokeRepeating ("ServerSendReadyRpc", 0.1f, 1f);
	}

	IEnumerator HaveFirstUnit() {
		// A client may act on haveFirstUnit only 5 s after readiness, while the host sets it
		// immediately in OnStartLocalPlayer.
		yield return new WaitForSeconds (5f);
		haveFirstUnit = true;
	}
}
