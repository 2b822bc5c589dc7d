/*
 * Runs one networked squad of server-controlled soldiers. BuildingMessage and BuildAmount must run
 * before Start. On the server, Start then spawns one UnitSync per unit, picks its weapon from the
 * per-type counts and activates a pooled soldier at the group's position. Each frame the server
 * sends targetPos to every living soldier, drops dead ones and finds the soldier nearest the
 * target. A commander host draws the icons directly; otherwise positions and count travel through
 * sync vars, and commander clients project them to screen. When the list empties, the server hides
 * clients' icons by RPC and destroys the group half a second later.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GroupData : NetworkBehaviour {

	[SyncVar] public bool groupAI = true;
	/// <summary>
	/// World position of the living soldier nearest targetPos, written by a non-commander server
	/// only after it moves over 0.5 units; commander clients place the group icon from it.
	/// </summary>
	[SyncVar] Vector3 uiPos;
	/// <summary>
	/// Mirrors targetPos for clients under the same 0.5-unit rule.
	/// </summary>
	[SyncVar] Vector3 tarUiPos;
	/// <summary>
	/// Position of group[0], which clients ease unitSimTrans toward.
	/// </summary>
	[SyncVar] Vector3 detailUnitPos;
	[SyncVar] public int gCount;
	public GameObject unitSync;
	[HideInInspector] public Vector3 targetPos;
	public List<GameObject> group;
	public Transform unitSimTrans;
	[HideInInspector] public NetworkInstanceId unitNetID;
	GameObject obj;
	GameObject groupUI;
	GameObject groupTargetUI;
	GameObject unitObj;
	bool willDestroy;
	Transform uiTransform;
	Transform targetuiTransform;
	Vector3 uiPosTemp;
	Vector3 targetUiPosTemp;
	/// <summary>
	/// Remaining weapon count per weapon index 0 to 9, consumed one at a time by GiveGun.
	/// </summary>
	int[] buildings;
	int buildAmount;
	Text groupAIText;
	Text groupCount;
	Image targetImage;
	Image groupImage;
	UnitSync unitSyncScript;
	ObjectPool objectPool;
	NetworkInstanceId selfID;
	/// <summary>
	/// Running minimum for the nearest-soldier search, reset after each pass so every frame
	/// searches afresh.
	/// </summary>
	float distanceTemp = 1000000;
	RectTransform rectTrans; 
	RectTransform tarRectTrans; 


	void Start () 
	{


		// Soldier clients get no group icons, so they skip all setup.
		if (DataBase.Soldier && !isServer) 
		{
			return;
		}

		transform.SetParent (GameObject.Find ("/Groups").transform);

		if (isServer) 
		{

			selfID = GetComponent<NetworkIdentity> ().netId;
			name = "Group " + selfID;
			// Clients cannot see the server-side rename, so it is repeated by RPC to keep names
			// matching.
			RpcChangeName (selfID);

			if (DataBase.Commander) 
			{

				group = new List<GameObject> ();
				objectPool = GameObject.Find ("/ObjectPool/Soldiers").GetComponent<ObjectPool> ();

				// For each unit: spawn its UnitSync, pass net id and start position both by field
				// and by RPC, choose a gun, then take a soldier from the pool.
				for (int i = 0; i < buildAmount; i++) 
				{
					unitObj = Instantiate (unitSync);
					NetworkServer.Spawn (unitObj);
					unitSyncScript = unitObj.GetComponent<UnitSync> ();
					unitSyncScript.unitNetID = unitNetID;
					unitSyncScript.RpcSetNetID (unitNetID);
					unitSyncScript.startPos = transform.position;
					unitSyncScript.RpcSetStartPos (transform.position);
					GiveGun ();
					obj = objectPool.GetObject ();
					obj.GetComponent<PlayerState> ().isServerCtrl = true;
					obj.GetComponent<PlayerState> ().selectGunTemp = unitSyncScript.selectedGun;
					// The agent is off while the soldier is moved and turned back on after
					// activation, so it starts from startPos rather than its previous pooled
					// position.
					obj.GetComponent<NavMeshAgent> ().enabled = false;
					obj.transform.position = unitSyncScript.startPos;
					obj.SetActive (true);
					obj.GetComponent<NavMeshAgent> ().enabled = true;
					unitSyncScript.obj = obj;
					group.Add (obj);
				}

				targetPos = transform.position;
				groupUI = GameObject.Find ("/ObjectPool/GroupHu").GetComponent<ObjectPool> ().GetObject ();
				groupUI.SetActive (true);
				groupUI.transform.SetParent (GameObject.Find ("/Canvas/CommanderUI/GroupUI").transform);
				groupCount = groupUI.transform.FindChild ("Text").GetComponent<Text> ();
				groupUI.GetComponent<Button> ().onClick.AddListener (() => {groupControl();});
				rectTrans = groupUI.GetComponent<RectTransform>();
				groupImage = groupUI.GetComponent<Image> ();
				uiTransform = groupUI.transform;

				groupTargetUI = GameObject.Find ("/ObjectPool/GroupTargetUI").GetComponent<ObjectPool> ().GetObject ();
				groupTargetUI.SetActive (true);
				groupTargetUI.transform.SetParent (GameObject.Find ("/Canvas/CommanderUI/GroupUI").transform);
				targetuiTransform = groupTargetUI.transform;
				tarRectTrans = groupTargetUI.GetComponent<RectTransform>();
				groupAIText = GameObject.Find ("/Canvas/CommanderUI/Group/AI/Text").GetComponent<Text> ();
				targetImage = groupTargetUI.GetComponent<Image> ();

				// Only the icon's image, button and count text are hidden; the object stays
				// active, so its position still updates.
				if (DataBase.groupHuTargetOff) 
				{
					groupUI.GetComponent<Image> ().enabled = false;
					groupUI.GetComponent<Button> ().enabled = false;
					groupUI.transform.FindChild ("Text").gameObject.SetActive (false);
				}

			}

			else 
			{
				// A server that is not the commander builds the same squad but creates no UI.
				group = new List<GameObject> ();
				objectPool = GameObject.Find ("/ObjectPool/Soldiers").GetComponent<ObjectPool> ();

				for (int i = 0; i < buildAmount; i++) 
				{
					unitObj = Instantiate (unitSync);
					NetworkServer.Spawn (unitObj);
					unitSyncScript = unitObj.GetComponent<UnitSync> ();
					unitSyncScript.unitNetID = unitNetID;
					unitSyncScript.RpcSetNetID (unitNetID);
					unitSyncScript.startPos = transform.position;
					unitSyncScript.RpcSetStartPos (transform.position);
					GiveGun ();
					obj = objectPool.GetObject ();
					obj.GetComponent<PlayerState> ().isServerCtrl = true;
					obj.GetComponent<PlayerState> ().selectGunTemp = unitSyncScript.selectedGun;
					obj.GetComponent<NavMeshAgent> ().enabled = false;
					obj.transform.position = unitSyncScript.startPos;
					obj.SetActive (true);
					obj.GetComponent<NavMeshAgent> ().enabled = true;
					unitSyncScript.obj = obj;
					group.Add (obj);
				}

				targetPos = transform.position;
			}
				
		} 

		else if (DataBase.Commander) 
		{
			groupUI = GameObject.Find ("/ObjectPool/GroupHu").GetComponent<ObjectPool> ().GetObject ();
			groupUI.SetActive (true);
			groupUI.transform.SetParent (GameObject.Find ("/Canvas/CommanderUI/GroupUI").transform);
			groupCount = groupUI.transform.FindChild ("Text").GetComponent<Text> ();
			groupUI.GetComponent<Button> ().onClick.AddListener (() => {groupControl();});
			rectTrans = groupUI.GetComponent<RectTransform>();
			groupImage = groupUI.GetComponent<Image> ();
			uiTransform = groupUI.transform;
			groupTargetUI = GameObject.Find ("/ObjectPool/GroupTargetUI").GetComponent<ObjectPool> ().GetObject ();
			groupTargetUI.SetActive (true);
			groupTargetUI.transform.SetParent (GameObject.Find ("/Canvas/CommanderUI/GroupUI").transform);
			targetuiTransform = groupTargetUI.transform;
			tarRectTrans = groupTargetUI.GetComponent<RectTransform>();
			groupAIText = GameObject.Find ("/Canvas/CommanderUI/Group/AI/Text").GetComponent<Text> ();
			targetImage = groupTargetUI.GetComponent<Image> ();
			if (DataBase.groupHuTargetOff) 
			{
				groupUI.GetComponent<Image> ().enabled = false;
				groupUI.GetComponent<Button> ().enabled = false;
				groupUI.transform.FindChild ("Text").gameObject.SetActive (false);
			}
		}
			
	}
		
	void Update () 
	{

		if (isServer) 
		{

			// willDestroy makes this run once, although Update keeps running during the 0.5 s
			// delay before destruction.
			if (group.Count <= 0 && !willDestroy) 
			{
				RpcClientGroupDataDestroy ();
				StartCoroutine (GroupDestroyDelay ());
				gCount = 0;
				willDestroy = true;
				return;
			}

			if (DataBase.Commander) 
			{

				for (int i = 0; i < group.Count; i++) 
				{
					group[i].GetComponent<PlayerState> ().groupPos = targetPos;
					if (group[i].GetComponent<PlayerState> ().hp > 0) 
					{
						if (Vector3.Distance (group[i].transform.position, targetPos) < distanceTemp) 
						{
							// Example: soldiers 3 and 8 units from the target; the first sets
							// distanceTemp to 3, the second fails 8 < 3, so the icon sits on the
							// first.
							uiTransform.position = Camera.main.WorldToScreenPoint (group[i].transform.position);
							distanceTemp = Vector3.Distance (group [i].transform.position, targetPos);
						}
					}
					else 
					{
						group.Remove (group [i]);
					}
				}
					
				groupCount.text = group.Count.ToString ();
				// Both transforms hold screen coordinates from WorldToScreenPoint, so the marker
				// is hidden once within 100 pixels of the group icon.
				if (Vector3.Distance (targetuiTransform.position, uiTransform.position) < 100 || DataBase.groupHuTargetOff) 
				{
					targetImage.enabled = false;
				}
				else 
				{
					targetImage.enabled = true;
				}
				targetuiTransform.position = Camera.main.WorldToScreenPoint (targetPos);
				distanceTemp = 1000000;
			}

			else 
			{

				for (int i = 0; i < group.Count; i++) 
				{
					group[i].GetComponent<PlayerState> ().groupPos = targetPos;
					if (group[i].GetComponent<PlayerState> ().hp > 0) 
					{
						if (Vector3.Distance (group[i].transform.position, targetPos) < distanceTemp) 
						{
							uiPosTemp = group[i].transform.position;
							distanceTemp = Vector3.Distance (group [i].transform.position, targetPos);
						}
					}
					else 
					{
						group.Remove (group [i]);
					}
				}

				if (Vector3.Distance (uiPos, uiPosTemp) > 0.5f) 
				{
					uiPos = uiPosTemp;
				}

				if (Vector3.Distance (targetPos, tarUiPos) > 0.5f) 
				{
					tarUiPos = targetPos;
				}

				// Assigned only on change, so the sync var is not marked dirty every frame.
				if (group.Count != gCount) 
				{
					gCount = group.Count;
				}

				distanceTemp = 1000000;
			}

			if (group.Count > 0) 
			{
				if (Vector3.Distance (group [0].transform.position, detailUnitPos) > 0.5f) 
				{
					detailUnitPos = group[0].transform.position;
				}
			}

		}

		else if (DataBase.Commander) 
		{
			uiTransform.position = Camera.main.WorldToScreenPoint(uiPos); 
			targetuiTransform.position = Camera.main.WorldToScreenPoint (tarUiPos); 
			groupCount.text = gCount.ToString ();
			// The factor is deltaTime times 15; at 60 fps the transform covers a quarter of the
			// remaining distance each frame.
			unitSimTrans.position = Vector3.Lerp (unitSimTrans.position, detailUnitPos, Time.deltaTime * 15.0f);
			if (Vector3.Distance (targetuiTransform.position, uiTransform.position) < 100 || DataBase.groupHuTargetOff) 
			{
				targetImage.enabled = false;
			}
			else 
			{
				targetImage.enabled = true;
			}
		}
		// SelectGroupCheck returns at once where no icon exists; TargetUiAnim acts only for
		// commanders.
		SelectGroupCheck ();
		TargetUiAnim ();
	}

	/// <summary>
	/// Bound to the group icon's button.
	/// </summary>
	public void groupControl ()
	{
		StartCoroutine (ControlDelay());
	}

	/// <summary>
	/// After 0.01 s, records this group as selected and writes the AI state label for language 0 or
	/// 1; any other language value leaves the text as it was.
	/// </summary>
	IEnumerator ControlDelay ()
	{
		yield return new WaitForSeconds (0.01f);
		DataBase.groupData = this;
		if (groupAI) 
		{
			if (DataBase.dataBaseScript.language == 0) 
			{
				groupAIText.GetComponent<Text> ().text = "AI:    <color=#00ff00ff>On</color>";
			} 
			else if (DataBase.dataBaseScript.language == 1) 
			{
				groupAIText.GetComponent<Text> ().text = "AI:    <color=#00ff00ff>开</color>";
			}
		} 
		else 
		{
			if (DataBase.dataBaseScript.language == 0) 
			{
				groupAIText.GetComponent<Text> ().text = "AI:    <color=#ff0000ff>Off</color>";
			}
			else if (DataBase.dataBaseScript.language == 1) 
			{
				groupAIText.GetComponent<Text> ().text = "AI:    <color=#ff0000ff>关</color>";
			}
		}
	}

	/// <summary>
	/// Copies exactly 10 entries, so build needs at least 10 elements or an
	/// IndexOutOfRangeException is thrown.
	/// </summary>
	public void BuildingMessage (int[] build)
	{
		buildings = new int[10];
		for (int i = 0; i < buildings.Length; i++) 
		{
			buildings [i] = build[i];
		}
	}

	/// <summary>
	/// Number of soldiers Start creates; zero leaves the list empty, so Update begins destruction
	/// on the first server frame.
	/// </summary>
	public void BuildAmount (int bdAmount) 
	{
		buildAmount = bdAmount;
	}

	/// <summary>
	/// Takes the lowest index whose count is still positive, assigns that weapon and decrements it.
	/// Example: counts {0, 2, 1, 0, ...} with three units give Scar, Scar, AWM. If every count is
	/// zero, selectedGun keeps its previous value.
	/// </summary>
	void GiveGun ()
	{
		for (int i = 0; i < buildings.Length; i++) 
		{
			if (buildings [i] > 0) 
			{
				switch (i) 
				{
				case 0 :
					unitSyncScript.selectedGun = "UMP45";
					break;
				case 1 :
					unitSyncScript.selectedGun = "Scar";
					break;		
				case 2 :
					unitSyncScript.selectedGun = "AWM";
					break;		
				case 3 :
					unitSyncScript.selectedGun = "M870";
					break;		
				case 4 :
					unitSyncScript.selectedGun = "AK12";
					break;		
				case 5 :
					unitSyncScript.selectedGun = "SPAS12";
					break;		
				case 6 :
					unitSyncScript.selectedGun = "M249";
					break;		
				case 7 :
					unitSyncScript.selectedGun = "M82A1";
					break;		
				case 8 :
					unitSyncScript.selectedGun = "RailGun1";
					break;
				case 9 :
					unitSyncScript.selectedGun = "RailGun2";
					break;
				}
				buildings [i]--;
				break;
			}
		}
	}

	[ClientRpc]
	public void RpcSetNetID(NetworkInstanceId netID)
	{
		unitNetID = netID;
	}

	[ClientRpc]
	void RpcChangeName (NetworkInstanceId selfId)
	{
		name = "Group " + selfId;
	}

	/// <summary>
	/// Runs on clients; every non-soldier client (commander or not) tries to unbind and deactivate
	/// the icon and target marker.
	/// </summary>
	[ClientRpc]
	void RpcClientGroupDataDestroy ()
	{
		if (!DataBase.Soldier) 
		{
			groupUI.GetComponent<Button> ().onClick.RemoveAllListeners ();
			groupUI.SetActive (false);
			groupTargetUI.SetActive (false);
		}
	}

	/// <summary>
	/// Waits 0.5 s after the clean-up RPC is sent, then removes the group object on every client.
	/// </summary>
	IEnumerator GroupDestroyDelay()
	{
		yield return new WaitForSeconds (0.5f);
		NetworkServer.Destroy (gameObject);
	}

	/// <summary>
	/// The selected group's icon eases toward 200×200 and turns green; others ease back to 150×150
	/// in white.
	/// </summary>
	void SelectGroupCheck ()
	{
		if (!groupUI)
			return;
		
		if (DataBase.groupData == this) 
		{
			rectTrans.sizeDelta = Vector2.Lerp (rectTrans.sizeDelta, new Vector2 (200, 200), Time.deltaTime * 15.0f);
			groupImage.color = new Color (0, 1, 0, 1);
		}
		else 
		{
			rectTrans.sizeDelta = Vector2.Lerp (rectTrans.sizeDelta, new Vector2 (150, 150), Time.deltaTime * 15.0f);
			groupImage.color = new Color (1, 1, 1, 1);
		}
	}

	/// <summary>
	/// When the target moves, the marker jumps to 100×100 and then shrinks toward 30×30, giving a
	/// pulse. The server compares targetPos and clients compare tarUiPos, because only the synced
	/// copy reaches clients.
	/// </summary>
	void TargetUiAnim ()
	{
		if (isServer) 
		{
			if (DataBase.Commander) 
			{
				if (targetPos != targetUiPosTemp) 
				{
					tarRectTrans.sizeDelta = new Vector2 (100, 100);
					targetUiPosTemp = targetPos;
				} 
				tarRectTrans.sizeDelta = Vector2.Lerp (tarRectTrans.sizeDelta, new Vector2 (30, 30), Time.deltaTime * 15.0f);
			} 
		} 
		else if (DataBase.Commander) 
		{
			if (tarUiPos != targetUiPosTemp) 
			{
				tarRectTrans.sizeDelta = new Vector2 (100, 100);
				targetUiPosTemp = tarUiPos;
			} 
			tarRectTrans.sizeDelta = Vector2.Lerp (tarRectTrans.sizeDelta, new Vector2 (30, 30), Time.deltaTime * 15.0f);
		}
	}
}
