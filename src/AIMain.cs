/*
 * Decides base ownership and attack targets for the AI sides. Start caches each tunnel's
 * TunnelControl and the BaseCheck of its Base child at the same index. Inital starts the loops:
 * HumanAI, only when the lobby turns on an AI commander, and ZombieAI each claim starting bases on
 * their first tick, then every 3 s start builds at owned tunnels while squad counts stay under
 * their caps. Other timers raise zbAttackBase or huAttackBase with a target position for AIGroup
 * squads to read; the flag clears after 80 s, or sooner once that side captures the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIMain : MonoBehaviour {
	
	public GameObject[] tunnels;

	[HideInInspector]
	public bool zbAttackBase;
	[HideInInspector]
	public Vector3 zbAttackPos;
	[HideInInspector]
	public bool huAttackBase;
	[HideInInspector]
	public Vector3 huAttackPos;
	/// <summary>
	/// Live squad counts, raised and lowered by AIGroup; they cap new builds at 6 soldier and 8
	/// zombie squads.
	/// </summary>
	[HideInInspector]
	public int huGroupAmount;
	[HideInInspector]
	public int zbGroupAmount;
	[HideInInspector]
	public TunnelControl[] tunnelControl;
	[HideInInspector]
	public BaseCheck[] baseCheck;

	bool HuFirstCamp;
	bool ZbFirstCamp;

	/// <summary>
	/// Number of starting bases the zombies claim, set from the mutant level in ZombieAI.
	/// </summary>
	int zbCaptureAmount = 1;

	/// <summary>
	/// Scratch list shared by several methods; each one fills it and clears it before returning.
	/// </summary>
	List<BaseCheck> baseCheckList;
	int randomValue;

	BaseCheck huAttackedBase;
	BaseCheck zbAttackedBase;

	void Start () 
	{
		baseCheckList = new List<BaseCheck>();

		tunnelControl = new TunnelControl[tunnels.Length];
		// Both arrays follow the order of tunnels, so index i pairs a tunnel's control with its
		// base.
		baseCheck = new BaseCheck[tunnels.Length];
		
		for (int i = 0; i < tunnelControl.Length; i ++) 
		{
			tunnelControl[i] = tunnels[i].GetComponent<TunnelControl>();
		}

		for (int i = 0; i < baseCheck.Length; i ++) 
		{
			baseCheck[i] = tunnels[i].transform.FindChild("Base").GetComponent<BaseCheck>();
		}
	}

	public void Inital()
	{
		if (LobbyManager.s_Singleton.aiCommander)
		{
			EnableHumanAI();
			// First human attack order after 65 s, then one every 100 s; each lasts at most 80 s.
			InvokeRepeating("HuAttackBase", 65f, 100f);
		}

		EnableZombieAI();

		// Zombies at mutant level 1 never get base attack orders.
		if (DataBase.dataBaseScript.mutantLvlCurrent != 1)
		{
			InvokeRepeating("ZbAttackBase", 60f, 100f);
		}
	}

	public void EnableZombieAI()
	{
		InvokeRepeating("ZombieAI", 0.5f, 3f);
		InvokeRepeating("ZbBaseCaptureCheck",2f, 3f);
	}

	public void EnableHumanAI()
	{
		InvokeRepeating("HumanAI", 1f, 3f);
		InvokeRepeating("HuBaseCaptureCheck",2f, 3f);
	}

	/// <summary>
	/// The first call claims one random neutral base for humans. Later calls start a soldier build
	/// at each idle human tunnel while there are fewer than 6 soldier squads, and cancel running
	/// builds once that cap is reached. Stops its own timer when the game ends.
	/// </summary>
	void HumanAI()
	{
		if (GameEnd.endScript.isEnded)
		{
			CancelInvoke("HumanAI");
			return;
		}

		if (HuFirstCamp)
		{
			for (int i = 0; i < baseCheck.Length; i ++) 
			{
				if (baseCheck[i].camp == "Human")
				{
					if (!tunnelControl[i].isBuilding)
					{
						if (huGroupAmount < 6)
						{
							tunnelControl[i].isAIControl = true;
							tunnelControl[i].isAISoldier = true;
						
							// The level decides which weapon slots get 1 or 2 units from
							// Random.Range(1,3): slots 0-3 at levels 1-3, 4-7 at levels 4-6, and
							// 5, 6, 8 and 9 at levels 7-10. Other slots keep their old values.
							if (DataBase.dataBaseScript.mutantLvlCurrent >= 1 && DataBase.dataBaseScript.mutantLvlCurrent <= 3)
							{
								for (int j = 0; j < tunnelControl[i].buildings.Length; j ++) 
								{
									if (j >= 0 && j <= 3)
									{
										tunnelControl[i].buildings[j] = Random.Range(1,3);
									}
								}
							}
							else if (DataBase.dataBaseScript.mutantLvlCurrent >= 4 && DataBase.dataBaseScript.mutantLvlCurrent <= 6)
							{
								for (int j = 0; j < tunnelControl[i].buildings.Length; j ++) 
								{
									if (j >= 4 && j <= 7)
									{
										tunnelControl[i].buildings[j] = Random.Range(1,3);
									}
								}
							}
							else if (DataBase.dataBaseScript.mutantLvlCurrent >= 7 && DataBase.dataBaseScript.mutantLvlCurrent <= 10)
							{
								for (int j = 0; j < tunnelControl[i].buildings.Length; j ++) 
								{
									if (j == 5 || j == 6 || j == 8 || j == 9)
									{
										tunnelControl[i].buildings[j] = Random.Range(1,3);
									}
								}
							}

							tunnelControl[i].isBuilding = true;
							// isBuilding is set before Building so the next tick does not start a
							// second build at this tunnel.
							tunnelControl[i].Building();
						}
					}
					else
					{
						if (huGroupAmount >= 6)
						{
							tunnelControl[i].CancelBuild();
						}
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < baseCheck.Length; i ++) 
			{
				if (baseCheck[i].camp == "Neutral")
				{
					baseCheckList.Add(baseCheck[i]);
				}
			}

			randomValue = Random.Range(0, baseCheckList.Count);
			baseCheckList[randomValue].camp = "Human";
			baseCheckList[randomValue].baseUI_image.color = Color.green;
			baseCheckList[randomValue].baseUI_text.color = Color.green;
			// Tells clients, by the tunnel's name, which base became the first human camp.
			NetworkPlayerCtrl.networkCtrl.RpcFirstCamp(baseCheckList[randomValue].transform.parent.name, "Human");

			baseCheckList.Clear();

			HuFirstCamp = true;
			GameEnd.endScript.humanBaseAmount ++;
		}
	}

	/// <summary>
	/// Zombie version of HumanAI, capped at 8 squads with 4 to 7 units per build.
	/// </summary>
	void ZombieAI()
	{
		if (GameEnd.endScript.isEnded)
		{
			CancelInvoke("ZombieAI");
			return;
		}

		if (ZbFirstCamp)
		{
			for (int i = 0; i < baseCheck.Length; i ++) 
			{
				if (baseCheck[i].camp == "Zombie")
				{
					if (!tunnelControl[i].isBuilding)
					{
						if (zbGroupAmount < 8)
						{
							tunnelControl[i].isAIControl = true;
							tunnelControl[i].isAISoldier = false;
							tunnelControl[i].buildAmount = Random.Range(4,8);
							tunnelControl[i].isBuilding = true;
							tunnelControl[i].Building();
						}
					}
					else
					{
						if (zbGroupAmount >= 8)
						{
							tunnelControl[i].CancelBuild();
						}
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < baseCheck.Length; i ++) 
			{
				if (baseCheck[i].camp == "Neutral")
				{
					baseCheckList.Add(baseCheck[i]);
				}
			}

			// Levels up to 3 claim 1 base, 4-6 claim 2, 7-9 claim 3 and 10 claims 4.
			if (DataBase.dataBaseScript.mutantLvlCurrent <= 3)
			{
				zbCaptureAmount = 1;
			}
			else if (DataBase.dataBaseScript.mutantLvlCurrent <= 6 && DataBase.dataBaseScript.mutantLvlCurrent > 3)
			{
				zbCaptureAmount = 2;
			}
			else if (DataBase.dataBaseScript.mutantLvlCurrent <= 9 && DataBase.dataBaseScript.mutantLvlCurrent > 6)
			{
				zbCaptureAmount = 3;
			}
			else if (DataBase.dataBaseScript.mutantLvlCurrent <= 10 && DataBase.dataBaseScript.mutantLvlCurrent > 9)
			{
				zbCaptureAmount = 4;
			}

			for (int i = 0; i < zbCaptureAmount; i ++) 
			{
				randomValue = Random.Range(0, baseCheckList.Count);
				baseCheckList[randomValue].camp = "Zombie";
				baseCheckList[randomValue].baseUI_image.color = Color.red;
				baseCheckList[randomValue].baseUI_text.color = Color.red;
				NetworkPlayerCtrl.networkCtrl.RpcFirstCamp(baseCheckList[randomValue].transform.parent.name, "Zombie");
				
				// Removed so a later draw in this loop cannot pick the same base again.
				baseCheckList.Remove(baseCheckList[randomValue]);
				GameEnd.endScript.zombieBaseAmount ++;
			}

			baseCheckList.Clear();

			ZbFirstCamp = true;
		}
	}

	/// <summary>
	/// Picks a random neutral or human base as the zombie target and raises the order flag for 80
	/// s; with no such base the flag still rises and the old target stays.
	/// </summary>
	void ZbAttackBase()
	{
		zbAttackBase = true;

		for (int i = 0; i < baseCheck.Length; i ++) 
		{
			if (baseCheck[i].camp == "Neutral" || baseCheck[i].camp == "Human")
			{
				baseCheckList.Add(baseCheck[i]);
			}
		}

		randomValue = Random.Range(0, baseCheckList.Count);

		if (baseCheckList.Count > 0)
		{
			zbAttackPos = baseCheckList[randomValue].transform.position;
			zbAttackedBase = baseCheckList[randomValue];
		}

		baseCheckList.Clear();

		StartCoroutine("ZbAttackStop");
	}

	IEnumerator ZbAttackStop()
	{
		yield return new WaitForSeconds(80f);
		zbAttackBase = false;
	}

	/// <summary>
	/// Human version of ZbAttackBase, choosing among neutral or zombie bases.
	/// </summary>
	void HuAttackBase()
	{
		huAttackBase = true;

		for (int i = 0; i < baseCheck.Length; i ++) 
		{
			if (baseCheck[i].camp == "Neutral" || baseCheck[i].camp == "Zombie")
			{
				baseCheckList.Add(baseCheck[i]);
			}
		}
		
		randomValue = Random.Range(0, baseCheckList.Count);

		if (baseCheckList.Count > 0)
		{
			huAttackPos = baseCheckList[randomValue].transform.position;
			huAttackedBase = baseCheckList[randomValue];
		}

		baseCheckList.Clear();

		StartCoroutine("HuAttackStop");
	}

	IEnumerator HuAttackStop()
	{
		yield return new WaitForSeconds(80f);
		huAttackBase = false;
	}

	/// <summary>
	/// Every 3 s, ends the human order early once the targeted base becomes Human, and stops the
	/// pending 80 s timer.
	/// </summary>
	void HuBaseCaptureCheck()
	{
		if (huAttackedBase && huAttackedBase.camp == "Human")
		{
			StopCoroutine("HuAttackStop");
			huAttackBase = false;
		}
	}

	/// <summary>
	/// Zombie version of HuBaseCaptureCheck.
	/// </summary>
	void ZbBaseCaptureCheck()
	{
		if (zbAttackedBase && zbAttackedBase.camp == "Zombie")
		{
			StopCoroutine("ZbAttackStop");
			zbAttackBase = false;
		}
	}
}
