/*
 * Runs one squad of AI units, soldiers or zombies, on the server. BuildingMessage and BuildAmount
 * must be called before Start, which reads both to spawn a networked UnitSync per unit, take a
 * body from an object pool and collect the bodies in group. Repeating timers then steer the squad:
 * GroupMove sends targetPos to the members every 3 s, AIGroupMove picks random waypoints every 10
 * s, and the attack-base methods follow AIMain's shared order flags. When group is empty, Update
 * lowers AIMain's squad counter and destroys the squad object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class AIGroup : NetworkBehaviour
{
	public GameObject unitSync;
	public GameObject zombieSync;
	[HideInInspector]
	public bool isSoldier = true;
	public List<GameObject> group;

	[HideInInspector]
	public Vector3 targetPos;
	[HideInInspector]
	public Vector3 basePos;

	GameObject obj;
	GameObject unitObj;
	UnitSync unitSyncScript;

	int[] buildings;
	int buildAmount;
	int baseDetect;
	int randomMutant;

	ObjectPool objectPool;
	Collider[] baseTrigger;

	bool huAttack, zbAttack;
	bool attacking;
	bool haveDetectBase;

	void Start()
	{
		// Only the server builds and drives squads; on clients Start and Update return at once.
		if (!isServer) return;

		if (isSoldier)
		{
			// Counted in AIMain so HumanAI can cap live soldier squads; Update lowers the count
			// again when the squad empties.
			AISystem.aiSystemSript.aiMain.huGroupAmount ++;

			group = new List<GameObject>();

			objectPool = GameObject.Find("/ObjectPool/Soldiers").GetComponent<ObjectPool>();

			// Each pass spawns a sync object on all clients, gives it the squad's spawn point,
			// then binds a pooled body to it.
			for (int i = 0; i < buildAmount; i ++)
			{
				unitObj = Instantiate(unitSync);
				NetworkServer.Spawn(unitObj);

				unitSyncScript = unitObj.GetComponent<UnitSync>();
				unitSyncScript.startPos = transform.position;
				// startPos is set on the server and also sent by RPC so clients get the same spawn
				// point.
				unitSyncScript.RpcSetStartPos(transform.position);

				// Must run after unitSyncScript is assigned, since GiveGun writes the weapon into
				// it and the next lines copy that weapon into PlayerState.
				GiveGun();

				obj = objectPool.GetObject();
				obj.GetComponent<PlayerState>().isServerCtrl = true;
				obj.GetComponent<PlayerState>().selectGunTemp = unitSyncScript.selectedGun;
				// The agent is off while the body is moved and is enabled again at the new
				// position.
				obj.GetComponent<NavMeshAgent>().enabled = false;
				obj.transform.position = unitSyncScript.startPos;
				obj.SetActive(true);
				obj.GetComponent<NavMeshAgent>().enabled = true;
				unitSyncScript.obj = obj;

				group.Add(obj);
			}

			targetPos = transform.position;
			// Polls AIMain every 2 s for a soldier base attack order.
			InvokeRepeating("HuAttackBase", 0.1f, 2f);
		}
		else
		{
			AISystem.aiSystemSript.aiMain.zbGroupAmount ++;

			group = new List<GameObject>();

			for (int i = 0; i < buildAmount; i ++)
			{
				unitObj = Instantiate(zombieSync);
				NetworkServer.Spawn(unitObj);

				unitSyncScript = unitObj.GetComponent<UnitSync>();
				unitSyncScript.startPos = transform.position;
				unitSyncScript.RpcSetStartPos(transform.position);

				// Mutant level widens the roll: levels 1-3 roll 0-79, 4-6 roll up to 89, 99 or
				// 109, and 7-10 up to 119 through 149. Level 8 calls Random.Range(0,130), giving
				// 0-79 normal, 80-109 green and 110-129 titan.
				if (DataBase.dataBaseScript.mutantLvlCurrent >= 1 && DataBase.dataBaseScript.mutantLvlCurrent <= 3)
				{
					randomMutant = Random.Range(0, 80);
				}
				else if (DataBase.dataBaseScript.mutantLvlCurrent >= 4 && DataBase.dataBaseScript.mutantLvlCurrent <= 6)
				{
					randomMutant = Random.Range(0, 90+((DataBase.dataBaseScript.mutantLvlCurrent-4)*10));
				}
				else if (DataBase.dataBaseScript.mutantLvlCurrent >= 7 && DataBase.dataBaseScript.mutantLvlCurrent <= 10)
				{
					randomMutant = Random.Range(0, 120+((DataBase.dataBaseScript.mutantLvlCurrent-7)*10));
				}

				// The roll picks both the pool and the type sent to clients, in bands 0-79, 80-109
				// and 110-149.
				if (randomMutant >= 0 && randomMutant < 80)
				{
					objectPool = GameObject.Find("/ObjectPool/ZombieNor2").GetComponent<ObjectPool>();
					unitSyncScript.RpcSetMutantType("Normal");
				}
				else if (randomMutant >= 80 && randomMutant < 110)
				{
					objectPool = GameObject.Find("/ObjectPool/ZombieGreen").GetComponent<ObjectPool>();
					unitSyncScript.RpcSetMutantType("Green");
				}
				else if (randomMutant >= 110 && randomMutant < 150)
				{
					objectPool = GameObject.Find("/ObjectPool/ZombieNew").GetComponent<ObjectPool>();
					unitSyncScript.RpcSetMutantType("Titan");
				}

				obj = objectPool.GetObject();
				obj.GetComponent<NavMeshAgent>().enabled = false;
				obj.transform.position = unitSyncScript.startPos;
				obj.SetActive(true);
				obj.GetComponent<NavMeshAgent>().enabled = true;
				unitSyncScript.obj = obj;

				group.Add(obj);
			}

			targetPos = transform.position;
			InvokeRepeating("ZbAttackBase", 0.1f, 2f);
		}

		// Timers for both kinds: waypoint choice every 10 s, a check for the end of attack orders
		// every 1 s, and base scan plus target broadcast every 3 s.
		InvokeRepeating("AIGroupMove", 0.1f, 10f);
		InvokeRepeating("AIGroupMoveCheck", 0.1f, 1f);
		InvokeRepeating("GroupMove", 0.1f, 3f);
	}
	
	void Update()
	{
		if (!isServer) return;

		// A squad whose members GroupMove has all removed gives back its slot in AIMain's count
		// and destroys itself.
		if (group.Count <= 0) 
		{
			if (isSoldier)
			{
				AISystem.aiSystemSript.aiMain.huGroupAmount --;
			}
			else
			{
				AISystem.aiSystemSript.aiMain.zbGroupAmount --;
			}

			NetworkServer.Destroy(gameObject);
		}
	}

	/// <summary>
	/// Each member scans a sphere of radius 35 on layer 13 for bases not held by its own side. The
	/// first member that finds one, in a squad of three or more, sends the whole squad to the last
	/// such base it saw. Every member then gets targetPos, and members with hp at or below zero are
	/// removed from group.
	/// </summary>
	void GroupMove()
	{
		if (isSoldier)
		{
			for (int i = 0; i < group.Count; i ++) 
			{
				baseDetect = 0;
				// Each collider found must have a parent with a Base child that carries a
				// BaseCheck.
				baseTrigger = Physics.OverlapSphere(group[i].GetComponent<PlayerState>().shootRayOrigin.position, 35f, 1<<13);

				for (int k = 0; k < baseTrigger.Length; k++) 
				{
					if (baseTrigger[k].transform.parent.FindChild("Base").GetComponent<BaseCheck>().camp != "Human") 
					{
						baseDetect ++;
						basePos = baseTrigger[k].transform.position;
					}
				}

				if (baseDetect > 0 && group.Count >= 3) 
				{
					haveDetectBase = true;
					targetPos = basePos;
					break;
				}
			}
			
			for (int i = 0; i < group.Count; i ++) 
			{
				group[i].GetComponent<PlayerState>().groupPos = targetPos;

				if (group[i].GetComponent<PlayerState>().hp <= 0)
				{
					group.Remove(group[i]);
				}
			}

			haveDetectBase = false;
		}
		else
		{
			// At mutant level 1 zombies skip the scan, so attackBase stays false and they only
			// follow targetPos.
			if (DataBase.dataBaseScript.mutantLvlCurrent != 1)
			{
				for (int i = 0; i < group.Count; i ++) 
				{
					baseDetect = 0;
					baseTrigger = Physics.OverlapSphere(group[i].GetComponent<EnemyState>().raycast.position, 35f, 1<<13);
		
					for (int k = 0; k < baseTrigger.Length; k++) 
					{
						if (baseTrigger[k].transform.parent.FindChild("Base").GetComponent<BaseCheck>().camp != "Zombie") 
						{
							baseDetect ++;
							basePos = baseTrigger[k].transform.position;
						}
					}
		
					if (baseDetect > 0 && group.Count >= 3)
					{
						haveDetectBase = true;
						targetPos = basePos;
						break;
					}
				}
			}

			for (int j = 0; j < group.Count; j ++)
			{
				// attackBase is true only when this call's scan found a base not held by zombies.
				if (haveDetectBase)
				{
					group[j].GetComponent<EnemyState>().attackBase = true;
				}
				else
				{
					group[j].GetComponent<EnemyState>().attackBase = false;
				}

				group[j].GetComponent<EnemyState>().groupPos = targetPos;

				if (group[j].GetComponent<EnemyState>().hp <= 0)
				{
					group.Remove(group[j]);
				}
			}
			
			// Cleared so attackBase is worked out from a fresh scan on the next call.
			haveDetectBase = false;
		}
	}

	/// <summary>
	/// Copies the first ten entries of build into a new array, one count per weapon type, which
	/// GiveGun then uses up; build must have at least ten entries.
	/// </summary>
	public void BuildingMessage(int[] build)
	{
		buildings = new int[10];

		for (int i = 0; i < buildings.Length; i ++)
		{
			buildings[i] = build[i];
		}
	}

	/// <summary>
	/// Sets how many units Start spawns, so it must be called before Start.
	/// </summary>
	public void BuildAmount(int bdAmount)
	{
		buildAmount = bdAmount;
	}

	/// <summary>
	/// Gives the current unit the weapon with the lowest index whose count is still above zero,
	/// then lowers that count. Counts {0,2,1,...} give Scar, Scar, AWM to three units. If every
	/// count is zero, selectedGun keeps its old value.
	/// </summary>
	void GiveGun()
	{
		for (int i = 0; i < buildings.Length; i ++)
		{
			if (buildings[i] > 0)
			{
				switch(i)
				{
					case 0:
					unitSyncScript.selectedGun = "UMP45";
					break;
					case 1:
					unitSyncScript.selectedGun = "Scar";
					break;
					case 2:
					unitSyncScript.selectedGun = "AWM";
					break;
					case 3:
					unitSyncScript.selectedGun = "M870";
					break;
					case 4:
					unitSyncScript.selectedGun = "AK12";
					break;
					case 5:
					unitSyncScript.selectedGun = "SPAS12";
					break;
					case 6:
					unitSyncScript.selectedGun = "M249";
					break;
					case 7:
					unitSyncScript.selectedGun = "M82A1";
					break;
					case 8:
					unitSyncScript.selectedGun = "RailGun1";
					break;
					case 9:
					unitSyncScript.selectedGun = "RailGun2";
					break;
				}

				buildings[i] --;
				break;
			}
		}
	}

	/// <summary>
	/// Picks a random tagged waypoint as targetPos, unless AIMain has an attack order out for this
	/// side, so an attack target is not overwritten.
	/// </summary>
	void AIGroupMove()
	{
		if (isSoldier)
		{
			if (!AISystem.aiSystemSript.aiMain.huAttackBase)
			{
				int random = Random.Range(0, AISystem.aiSystemSript.aiWayPoint.wayPointTrans.Length);
				targetPos = AISystem.aiSystemSript.aiWayPoint.wayPointTrans[random].position;
			}
		}
		else
		{
			if (!AISystem.aiSystemSript.aiMain.zbAttackBase)
			{
				int random = Random.Range(0, AISystem.aiSystemSript.aiWayPoint.wayPointTrans.Length);
				targetPos = AISystem.aiSystemSript.aiWayPoint.wayPointTrans[random].position;
			}
		}
	}

	/// <summary>
	/// Watches for the side's attack flag to clear: while it is set the huAttack or zbAttack latch
	/// is held, and on the first check after it clears the squad picks a new waypoint at once
	/// instead of waiting up to 10 s.
	/// </summary>
	void AIGroupMoveCheck()
	{
		if (isSoldier)
		{
			if (AISystem.aiSystemSript.aiMain.huAttackBase)
			{
				huAttack = true;
			}
			else
			{
				if (huAttack)
				{
					AIGroupMove();
					huAttack = false;
				}
			}
		}
		else
		{
			if (AISystem.aiSystemSript.aiMain.zbAttackBase)
			{
				zbAttack = true;
			}
			else
			{
				if (zbAttack)
				{
					AIGroupMove();
					zbAttack = false;
				}
			}
		}
	}

	/// <summary>
	/// When a zombie order is active, the squad heads for its position and stops polling;
	/// ReStartAttack starts polling again after 60 s. Stopping the coroutine first keeps a single
	/// restart timer running.
	/// </summary>
	void ZbAttackBase()
	{
		if (AISystem.aiSystemSript.aiMain.zbAttackBase)
		{
			targetPos = AISystem.aiSystemSript.aiMain.zbAttackPos;
			StopCoroutine("ReStartAttack");
			StartCoroutine("ReStartAttack");
			CancelInvoke("ZbAttackBase");
		}
	}

	/// <summary>
	/// Soldier version of ZbAttackBase, using huAttackPos.
	/// </summary>
	void HuAttackBase()
	{
		if (AISystem.aiSystemSript.aiMain.huAttackBase)
		{
			targetPos = AISystem.aiSystemSript.aiMain.huAttackPos;
			StopCoroutine("ReStartAttack");
			StartCoroutine("ReStartAttack");
			CancelInvoke("HuAttackBase");
		}
	}

	/// <summary>
	/// Waits 60 s, then restarts the 2 s order poll for this squad's side.
	/// </summary>
	IEnumerator ReStartAttack()
	{
		yield return new WaitForSeconds(60f);

		if (isSoldier)
		{
			InvokeRepeating("HuAttackBase", 0.1f, 2f);
		}
		else
		{
			InvokeRepeating("ZbAttackBase", 0.1f, 2f);
		}
	}
}
