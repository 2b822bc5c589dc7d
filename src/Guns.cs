/*
 * Runs one weapon for three kinds of shooter: the locally owned player, a remote player whose
 * shots the server replays, and an AI. Update acts only on the instance whose unitNetID equals the
 * local netID. It cools fireCD and, while PlayerControl.fired is held, repeats Fire on the server
 * or ClientPlayerFireSim on a client; the client version sends camera positions up through
 * CmdClientPlayerFire. Fire aims from cameraSimPos1 toward cameraSimPos2 when clientPFire is set,
 * from screen centre otherwise, and from the positions stored by AIFire for an AI.
 * PlayerStateMessage has to supply the animator and PlayerState before Fire or Reload run, because
 * both use them.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Guns : NetworkBehaviour
{
	/// <summary>
	/// Muzzle flash object: each shot shows it for 0.03 s and spins it a random amount around its z
	/// axis.
	/// </summary>
	public GameObject gunsFire;
	public AudioSource gunsAudio;
	
	/// <summary>
	/// When assigned, shots spawn a pooled effect at this transform instead of the muzzle flash,
	/// and Start only looks up the rail pool in that case.
	/// </summary>
	public Transform railGunEffect;
	
	/// <summary>
	/// Base damage per ray; a head hit passes through HeadCollider, which triples it before it
	/// reaches EnemyState.
	/// </summary>
	public float damage = 30.0f;
	public float knockBack = 0.0f;
	/// <summary>
	/// Seconds between repeated shots; Start clamps it to 0.04..3600.
	/// </summary>
	public float fireRate = 0.1f;
	public int recoil = 1;
	public float lagTime = 0.2f;
	/// <summary>
	/// Rounds left. The Inspector value is captured in Start as ammoDefault, the amount Reload
	/// restores.
	/// </summary>
	public int ammo = 50;
	public float reloadTime = 3.0f;
	//子弹数量
	public int bullets = 1;
	/// <summary>
	/// Starts as AI. Update only reads input, shows ammo and starts firing loops once
	/// TurnToPlayerControl sets this false.
	/// </summary>
	private bool aiControlled = true;
	/// <summary>
	/// Seconds left before the gun may fire again. Update floors it at 0.001, and each new firing
	/// loop uses it as its first delay, so releasing and pressing fire again cannot beat fireRate.
	/// </summary>
	private float fireCD = 0.001f;
	
	/// <summary>
	/// Chooses Fire or ClientPlayerFireSim as the firing loop, and lets Fire broadcast hits through
	/// PlayerState.
	/// </summary>
	[HideInInspector]
	public bool isServerCtrl = false;
	[HideInInspector]
	public NetworkInstanceId unitNetID;
	/// <summary>
	/// When true, the next Fire aims from cameraSimPos1 toward cameraSimPos2 and uses cameraSimPos1
	/// as the knockback origin; Fire clears it after its pellet loop.
	/// </summary>
	[HideInInspector]
	public bool clientPFire = false;
	/// <summary>
	/// Camera position of a client shot, used as ray origin and knockback origin.
	/// </summary>
	[HideInInspector]
	public Vector3 cameraSimPos1;
	/// <summary>
	/// Aim point of a client shot; ClientPlayerFireSim builds it two units in front of the camera.
	/// </summary>
	[HideInInspector]
	public Vector3 cameraSimPos2;
	/// <summary>
	/// Spread for a replayed single-pellet shot, applied as up to ±3× this value on each axis of
	/// cameraSimPos2.
	/// </summary>
	[HideInInspector]
	public float clientShakeValue;
	
	/// <summary>
	/// Pools are found by fixed scene paths in Start, so those objects must exist before this
	/// component starts.
	/// </summary>
	private ObjectPool bulletHole;
	private ObjectPool burstEffect;
	private ObjectPool bloodSplash;
	private ObjectPool railGunEffectPool;
	/// <summary>
	/// Scratch reference reused for each pooled effect; objAI plays the same role on the AI path.
	/// </summary>
	private GameObject obj;
	private GameObject objAI;
	private GameObject railObj;
	private PlayerControl playerControl;
	private Animator unitAnimator;
	private PlayerState playerState;
	private Text ammoDisplay;
	private Transform fireRotate;
	private Transform knockBackDir;
	private Transform cameraTrans;
	/// <summary>
	/// True from the start of Reload until the refill; it blocks Fire, ClientPlayerFireSim and new
	/// reloads.
	/// </summary>
	[HideInInspector]
	public bool isReloading = false;
	//AI射击目标位置
	private Vector3 aiSelfPosition;
	/// <summary>
	/// Target point for AI rays. Fire adds random offsets to it on every shot, and AIFire
	/// overwrites it.
	/// </summary>
	private Vector3 aiEnemyPosition;
	//防止循环Invoke
	private bool invoked = false;
	//界面初始化标识符
	private bool uiInitaled = false;
	//AI射击标识符
	private bool aiFiring = false;
	//子弹初始数量
	private int ammoDefault;
	
	//射击射线
	private Ray ray;
	/// <summary>
	/// Shared by every raycast in Fire; it holds only the latest ray's result.
	/// </summary>
	private RaycastHit hit;
	private EnemyState enemyState;
	private HeadCollider headCollider;
	
	void Start()
	{
		//获取玩家设置脚本,以配合玩家射击后视角抖动
		playerControl = GameObject.Find("/Player").GetComponent<PlayerControl> ();
		//获取对象池
		bulletHole = GameObject.Find("/ObjectPool/BulletHole").GetComponent<ObjectPool> ();
		burstEffect = GameObject.Find("/ObjectPool/BurstEffect").GetComponent<ObjectPool> ();
		bloodSplash = GameObject.Find("/ObjectPool/BloodSplash").GetComponent<ObjectPool> ();
		//射击间隔限制于0.04秒以上
		fireRate = Mathf.Clamp (fireRate, 0.04f, 3600);
		fireRotate = gunsFire.transform;
		ammoDefault = ammo;
		cameraTrans = Camera.main.transform;
		//电磁炮对象池
		if (railGunEffect) 
		{
			railGunEffectPool = GameObject.Find ("/ObjectPool/RailGunEffect").GetComponent<ObjectPool> ();
		}
	}
	
	void Update()
	{
		//局域网引用只能通过NetworkCtrl形式来传递人物自身网络角色ID
		if (unitNetID != NetworkPlayerCtrl.networkCtrl.netID) 
		{
			return;
		}
		
		// Example: fireRate 0.1, fire released 0.04 s after a shot leaves fireCD near 0.06, so a
		// loop restarted then waits about 0.06 s for its first shot.
		if (fireCD > 0.001f) 
		{
			fireCD = fireCD - Time.deltaTime;
			if(fireCD < 0.001f)
			{
				fireCD = 0.001f;
			}
		}
		
		if (aiControlled == false) 
		{
			// The UI text and the camera used as knockback origin are fetched once;
			// PlayerStateMessage clears the flag so they are fetched again.
			if(uiInitaled == false)
			{
				ammoDisplay = GameObject.Find("/Canvas/SoldierUI/Gun/Ammo").GetComponent<Text> ();
				knockBackDir = Camera.main.transform;
				uiInitaled = true;
			}
			ammoDisplay.text = ammo.ToString ();
			//射击实现
			if (PlayerControl.fired == true) 
			{
				//防止循环引用
				if (invoked == false) 
				{
					// The invoked flag lets a held button start only one repeating loop, whatever
					// the frame count.
					if (isServerCtrl == true)
					{
						//按射速调用射击
						InvokeRepeating ("Fire", fireCD, fireRate);
					}
					else
					{
						InvokeRepeating ("ClientPlayerFireSim", fireCD, fireRate);
					}
						
					invoked = true;
				}
			} 
			else 
			{
				//恢复循环引用标识
				if (invoked == true) 
				{
					// The cancel must match the loop started above, which is chosen by the same
					// flag.
					if (isServerCtrl == true)
					{
						CancelInvoke ("Fire");
					}
					else
					{
						CancelInvoke ("ClientPlayerFireSim");
					}
					invoked = false;
				}
			}
			//换弹实现
			if (PlayerControl.reload == true) 
			{
				// The request is consumed even if no reload follows, so a full magazine ignores
				// the press.
				PlayerControl.reload = false;
				
				if (isServerCtrl == true)
				{
					//检测子弹是否已满
					if (isReloading == false && ammo < ammoDefault)
					{
						StartCoroutine (Reload ());
					}
				}
				else
				{
					//检测子弹是否已满
					if (isReloading == false && ammo < ammoDefault)
					{
						// A client reloads through the server command instead of starting the
						// coroutine itself.
						NetworkPlayerCtrl.networkCtrl.CmdClientPlayerReload();
					}
				}
			}
		}
	}
	
	/*枪械各项动作效果*/
	public void Fire()
	{
		//换弹状态不能射击
		if (isReloading == false) 
		{
			//子弹剩余数量大于0
			if (ammo > 0) 
			{
				// One round per trigger pull, however many pellets the shot splits into.
				ammo--;
				// Restarts the cooldown that Update counts down.
				fireCD = fireRate;
				
				//检测是否为电磁炮
				if (railGunEffect) 
				{
					// The pool can return null, and then no rail effect is shown. The effect is
					// parented to the gun so it follows it.
					railObj = railGunEffectPool.GetObject ();
					if (railObj) 
					{
						railObj.transform.position = railGunEffect.position;
						railObj.transform.rotation = railGunEffect.rotation;
						railObj.SetActive (true);
						railObj.transform.SetParent (this.gameObject.transform);
					}
				}
				else
				{
					//开枪火光效果
					gunsFire.SetActive(true);
					//左右抖动
					fireRotate.Rotate(new Vector3 (0.0f, 0.0f, Random.Range (0, 90)));
					//火光延迟0.03秒关闭
					StopCoroutine(Firefade());
					StartCoroutine(Firefade());
				}

				//开枪声音效果
				if (DataBase.dataBaseScript.sound == true) 
				{
					gunsAudio.Play();
				}
				
				// Player path: one ray per pellet with separate spread, while the AI path below
				// uses a single ray for all pellets.
				if (aiControlled == false) 
				{
					//子弹数量大于一，扩大射击范围
					for (int i = 0; i < bullets; i++) 
					{
						//子弹数量大于一，增加射击弹着散布
						if (bullets > 1) 
						{
							//客户端玩家运行
							if (clientPFire == true) 
							{
								//客户端玩家运行，服务器回弹运行计算
								// Each pellet takes its own offset from the point the client sent.
								Vector3 pelletPos = cameraSimPos2;
								// Each pellet offsets a copy of the aim point by up to ±0.03 per
								// axis; cameraSimPos2 itself stays unchanged for the next pellet.
								pelletPos.x = pelletPos.x + Random.Range(-0.03f, 0.03f);
								pelletPos.y = pelletPos.y + Random.Range(-0.03f, 0.03f);
								pelletPos.z = pelletPos.z + Random.Range(-0.03f, 0.03f);
							
								ray.origin = cameraSimPos1;
								ray.direction = pelletPos - cameraSimPos1;
							}
							else
							{
								//服务器玩家与客户端AI运行
								ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * Random.Range(0.49f, 0.51f), Screen.height * Random.Range(0.49f, 0.51f), 0));
							}
						}
						else
						{
							//客户端玩家运行
							if (clientPFire == true) 
							{
								//客户端玩家运行，服务器回弹运行计算
								cameraSimPos2.x = cameraSimPos2.x + Random.Range(-clientShakeValue * 3, clientShakeValue * 3);
								cameraSimPos2.y = cameraSimPos2.y + Random.Range(-clientShakeValue * 3, clientShakeValue * 3);
								cameraSimPos2.z = cameraSimPos2.z + Random.Range(-clientShakeValue * 3, clientShakeValue * 3);
								
								ray.origin = cameraSimPos1;
								ray.direction = cameraSimPos2 - cameraSimPos1;
							}
							else
							{
								//服务器玩家与客户端AI运行
								ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width * Random.Range(0.5f - PlayerControl.shakeValue, 0.5f + PlayerControl.shakeValue), Screen.height * Random.Range(0.5f - PlayerControl.shakeValue, 0.5f + PlayerControl.shakeValue), 0));
							}
						}
						
						//强制造成一次射线，并保存射线返回结果在hit中
						if (Physics.Raycast(ray, out hit, 1000)) 
						{
							//击中信息发送给所有客户端
							if (isServerCtrl == true)
							{
								// The hit is broadcast before the tag checks. Hits on tags other
								// than the three below produce no local effect or damage.
								playerState.ServerSendHitMessage(hit.collider.tag, hit.point, hit.normal);
							}
						
							//射线击中tag为Enemy的角色
							if (hit.collider.CompareTag ("Enemy" )) 
							{
								//生成敌人惨死爆血效果
								obj = bloodSplash.GetObject ();
								if (obj) 
								{
									obj.transform.position = hit.point;
									obj.transform.rotation = Quaternion.FromToRotation (Vector3.forward, hit.normal);
									obj.SetActive (true);
								}
							
								//获得敌人血量管理器
								enemyState = hit.collider.GetComponent<EnemyState> ();
							
								//对敌人伤害调用
								if (clientPFire == true) 
								{
									// Damage is applied with the client camera as knockback
									// origin, and afterwards a message worth a fifth of the damage
									// (30 → 6) is sent.
									enemyState.ZbUnderAttack (cameraSimPos1, knockBack, lagTime, damage);
								} 
								else 
								{
									// knockBackDir is only set in Update's one-time UI setup, so
									// that setup has to run before this branch.
									enemyState.ZbUnderAttack (knockBackDir.position, knockBack, lagTime, damage);
								}

								//服务器客户端伤害信息
								NetworkPlayerCtrl.networkCtrl.RpcServerSendDamageMsg(unitNetID, damage * 0.2f);
							}
						
							//击中墙面生成火花效果和弹孔效果
							if (hit.collider.CompareTag ("Environment")) 
							{
								obj = burstEffect.GetObject ();
								if (obj) 
								{
									obj.transform.position = hit.point;
									obj.transform.rotation = Quaternion.FromToRotation (Vector3.forward, hit.normal);
									obj.SetActive (true);
								}
							
								obj = bulletHole.GetObject ();
								if (obj) 
								{
									obj.transform.position = hit.point;
									// The spark aligns its forward axis with the surface normal,
									// while the hole aligns its up axis with it.
									obj.transform.rotation = Quaternion.FromToRotation (Vector3.up, hit.normal);
									obj.SetActive (true);
								}
							}
						
							//击中敌人头部生成惨死爆血效果,爆两次，配合伤害2倍
							if (hit.collider.CompareTag ("HeadCollider")) 
							{
								//生成敌人惨死爆血效果
								obj = bloodSplash.GetObject ();
								if (obj) 
								{
									obj.transform.position = hit.point;
									obj.transform.rotation = Quaternion.FromToRotation (Vector3.forward, hit.normal);
									obj.SetActive (true);
								}
								// The second splash faces the opposite way to the first, so a head
								// hit bursts on both sides.
								obj = bloodSplash.GetObject ();
								if (obj) 
								{
									obj.transform.position = hit.point;
									obj.transform.rotation = Quaternion.FromToRotation (Vector3.forward, -hit.normal);
									obj.SetActive (true);
								}
							
								//获得敌人血量管理器
								headCollider = hit.collider.GetComponent<HeadCollider> ();
							
								//对敌人伤害调用
								if (clientPFire == true) 
								{
									// HeadCollider triples the damage (30 → 90). The damage
									// message that follows is damage × 2 × 0.2, i.e. 12.
									headCollider.Damage (cameraSimPos1, knockBack, lagTime, damage);
								} 
								else 
								{
									headCollider.Damage (knockBackDir.position, knockBack, lagTime, damage);
								}

								//服务器客户端伤害信息，配合伤害2倍
								NetworkPlayerCtrl.networkCtrl.RpcServerSendDamageMsg(unitNetID, damage * 2.0f * 0.2f);
							}
						}
					}
					
					// Cleared after all pellets so that every pellet of one shot uses the client
					// positions.
					clientPFire = false;
					
					//射击时人物动作动画
					unitAnimator.Play ("Hu_Shooting", -1, 0f);
					
					//后坐力运行
					if(unitNetID == NetworkPlayerCtrl.networkCtrl.netID)
					{
						// Recoil only moves the camera of the player who owns this gun.
						playerControl.RecoilForce(recoil);
					}
				} 
				else if (aiControlled == true) 
				{
					//AI射击随机散布
					aiEnemyPosition.x = aiEnemyPosition.x + Random.Range (-0.2f, 0.2f);
					// The vertical offset ranges from −1 to +0.3, so AI misses fall mostly low.
					aiEnemyPosition.y = aiEnemyPosition.y + Random.Range (-1.0f, 0.3f);
					aiEnemyPosition.z = aiEnemyPosition.z + Random.Range (-0.2f, 0.2f);
					
					//强制造成一次射线，并保存射线返回结果在hit中
					if (Physics.Raycast(aiSelfPosition, aiEnemyPosition - aiSelfPosition, out hit, 1000)) 
					{
						// Effects below are spawned only when Linecast from hit to camera finds
						// nothing in layer mask 2048. Damage does not depend on that test.
						Debug.DrawLine(aiSelfPosition, hit.point);
						
						//击中信息发送给所有客户端
						if (isServerCtrl == true)
						{
							// Damage below needs the gun active in the hierarchy. An AI shotgun's
							// single ray carries damage × bullets × 0.6 (30 × 8 → 144, 432 on a
							// head after tripling). Its damage message is a tenth of that, doubled
							// for heads.
							playerState.ServerSendHitMessage(hit.collider.tag, hit.point, hit.normal);
						}
						
						//射线击中tag为Enemy的角色
						if (hit.collider.CompareTag ("Enemy")) 
						{
							//击中点与主摄像机之间无遮挡时才产生粒子效果
							if (Physics.Linecast(hit.point, cameraTrans.position, 2048) == false)
							{
								//生成敌人惨死爆血效果
								objAI = bloodSplash.GetObject ();
								if (objAI) 
								{
									objAI.transform.position = hit.point;
									objAI.transform.rotation = Quaternion.FromToRotation (Vector3.forward, hit.normal);
									objAI.SetActive (true);
								}
							}
							
							//枪械对象处于激活状态
							if (this.gameObject.activeInHierarchy == true)
							{
								//子弹数量大于一，增加射击弹着伤害
								if (bullets > 1)
								{
									//获得敌人血量管理器
									enemyState = hit.collider.GetComponent<EnemyState> ();
								
									//对敌人伤害调用
									enemyState.ZbUnderAttack (aiSelfPosition, knockBack, lagTime, damage * bullets * 0.6f);

									//服务器客户端伤害信息
									NetworkPlayerCtrl.networkCtrl.RpcServerSendDamageMsg(unitNetID, damage * bullets * 0.6f * 0.1f);
								}
								else
								{
									//获得敌人血量管理器
									enemyState = hit.collider.GetComponent<EnemyState> ();
							
									//对敌人伤害调用
									enemyState.ZbUnderAttack (aiSelfPosition, knockBack, lagTime, damage);

									//服务器客户端伤害信息
									NetworkPlayerCtrl.networkCtrl.RpcServerSendDamageMsg(unitNetID, damage * 0.1f);
								}
							}
						}
					
						//击中墙面生成火花效果和弹孔效果
						if (hit.collider.CompareTag ("Environment")) 
						{
							//击中点与主摄像机之间无遮挡时才产生粒子效果
							if (Physics.Linecast(hit.point, cameraTrans.position, 2048) == false)
							{
								objAI = burstEffect.GetObject ();
								if (objAI) 
								{
									objAI.transform.position = hit.point;
									objAI.transform.rotation = Quaternion.FromToRotation (Vector3.forward, hit.normal);
									objAI.SetActive (true);
								}
							
								objAI = bulletHole.GetObject ();
								if (objAI) 
								{
									objAI.transform.position = hit.point;
									objAI.transform.rotation = Quaternion.FromToRotation (Vector3.up, hit.normal);
									objAI.SetActive (true);
								}
							}
						}
					
						//击中敌人头部生成惨死爆血效果,爆两次，配合伤害2倍
						if (hit.collider.CompareTag ("HeadCollider")) 
						{
							//击中点与主摄像机之间无遮挡时才产生粒子效果
							if (Physics.Linecast(hit.point, cameraTrans.position, 2048) == false)
							{
								//生成敌人惨死爆血效果
								objAI = bloodSplash.GetObject ();
								if (objAI) 
								{
									objAI.transform.position = hit.point;
									objAI.transform.rotation = Quaternion.FromToRotation (Vector3.forward, hit.normal);
									objAI.SetActive (true);
								}
								objAI = bloodSplash.GetObject ();
								if (objAI) 
								{
									objAI.transform.position = hit.point;
									objAI.transform.rotation = Quaternion.FromToRotation (Vector3.forward, -hit.normal);
									objAI.SetActive (true);
								}
							}
							
							//枪械对象处于激活状态
							if (this.gameObject.activeInHierarchy == true)
							{
								//子弹数量大于一，增加射击弹着伤害
								if (bullets > 1)
								{
									//获得敌人血量管理器
									headCollider = hit.collider.GetComponent<HeadCollider> ();
								
									//对敌人伤害调用
									headCollider.Damage (aiSelfPosition, knockBack, lagTime, damage * bullets * 0.6f);

									//服务器客户端伤害信息，配合伤害2倍
									NetworkPlayerCtrl.networkCtrl.RpcServerSendDamageMsg(unitNetID, damage * bullets * 0.6f * 2.0f * 0.1f);
								}
								else
								{
									//获得敌人血量管理器
									headCollider = hit.collider.GetComponent<HeadCollider> ();
							
									//对敌人伤害调用
									headCollider.Damage (aiSelfPosition, knockBack, lagTime, damage);

									//服务器客户端伤害信息，配合伤害2倍
									NetworkPlayerCtrl.networkCtrl.RpcServerSendDamageMsg(unitNetID, damage * 2.0f * 0.1f);
								}
							}
						}
					}
					
					//射击时人物动作动画
					unitAnimator.Play ("Hu_Shooting", -1, 0f);
				}
			}
			
			//当总弹药数目为0并且当前不在装弹状态，自动装弹
			if (ammo == 0 && isReloading == false) 
			{
				// Runs after every trigger pull, so the shot that fires the last round also starts
				// the reload.
				StartCoroutine (Reload ());
			}
		}
	}
	
	//客户端玩家动作开火模拟服务器射击运行情况
	void ClientPlayerFireSim()
	{
		//换弹状态不能射击
		if (isReloading == false) 
		{
			//子弹剩余数量大于0
			if (ammo > 0) 
			{
				// Ammo is not reduced here. The client only restarts its cooldown and reports the
				// shot.
				fireCD = fireRate;
				
				cameraSimPos1 = Camera.main.transform.position;
				// The aim point is two units along the camera's forward axis, so Fire on the
				// server can rebuild the ray direction from the two points.
				cameraSimPos2 = Camera.main.transform.TransformPoint (Vector3.forward * 2.0f);
				
				// The local shake value goes up with the positions, and Fire spreads single-pellet
				// shots by it.
				NetworkPlayerCtrl.networkCtrl.CmdClientPlayerFire(cameraSimPos1, cameraSimPos2, PlayerControl.shakeValue);
				
				//后坐力运行
				if(unitNetID == NetworkPlayerCtrl.networkCtrl.netID)
				{
					playerControl.RecoilForce(recoil);
				}
			}
			else if(isReloading == false)
			{
				// An empty gun on a client starts the reload coroutine locally.
				StartCoroutine (Reload ());
			}
		}
	}
	
	//客户端玩家换弹动作
	public void ClientPlayerReloadCheck()
	{
		// Same fullness test as the server reload in Update, so a full magazine is not reloaded.
		if (isReloading == false && ammo < ammoDefault)
		{
			StartCoroutine (Reload ());
		}
	}
	
	//客户端其他玩家和局域网中其他玩家，相互射击效果
	public void ClientFireSim(string hitTag, Vector3 hitPos, Vector3 hitNor)
	{
		//枪械对象未销毁
		if (this.gameObject != null) 
		{
			//枪火效果
			//检测是否为电磁炮
			if (railGunEffect) 
			{
				// Visual replay only: this method casts no ray and deals no damage. It shows the
				// flash and sound in the same way as Fire.
				railObj = railGunEffectPool.GetObject ();
				if (railObj) 
				{
					railObj.transform.position = railGunEffect.position;
					railObj.transform.rotation = railGunEffect.rotation;
					railObj.SetActive (true);
					railObj.transform.SetParent (this.gameObject.transform);
				}
			}
			else
			{
				//开枪火光效果
				gunsFire.SetActive (true);
				//左右抖动
				fireRotate.Rotate (new Vector3 (0.0f, 0.0f, Random.Range (0, 90)));
				//火光延迟0.03秒关闭
				StopCoroutine (Firefade ());
				StartCoroutine (Firefade ());
			}
			
			//开枪声音效果
			if (DataBase.dataBaseScript.sound == true) 
			{
				gunsAudio.Play();
			}
			
			//击中敌人生成惨死爆血效果
			if (hitTag == "Enemy" && Physics.Linecast(hitPos, cameraTrans.position, 2048) == false) 
			{
				//生成敌人惨死爆血效果
				obj = bloodSplash.GetObject ();
				// Each effect below is skipped when Linecast from the reported hit to the local
				// camera meets something in layer mask 2048.
				if (obj) 
				{
					obj.transform.position = hitPos;
					obj.transform.rotation = Quaternion.FromToRotation (Vector3.forward, hitNor);
					obj.SetActive (true);
				}
			}
			
			//击中墙面生成火花效果和弹孔效果
			if (hitTag == "Environment" && Physics.Linecast(hitPos, cameraTrans.position, 2048) == false) 
			{
				obj = burstEffect.GetObject ();
				if (obj) 
				{
					obj.transform.position = hitPos;
					obj.transform.rotation = Quaternion.FromToRotation (Vector3.forward, hitNor);
					obj.SetActive (true);
				}
				
				obj = bulletHole.GetObject ();
				if (obj) 
				{
					obj.transform.position = hitPos;
					obj.transform.rotation = Quaternion.FromToRotation (Vector3.up, hitNor);
					obj.SetActive (true);
				}
			}
			
			//击中敌人头部生成惨死爆血效果,爆两次
			if (hitTag == "HeadCollider" && Physics.Linecast(hitPos, cameraTrans.position, 2048) == false) 
			{
				//生成敌人惨死爆血效果
				obj = bloodSplash.GetObject ();
				if (obj) 
				{
					obj.transform.position = hitPos;
					obj.transform.rotation = Quaternion.FromToRotation (Vector3.forward, hitNor);
					obj.SetActive (true);
				}
				obj = bloodSplash.GetObject ();
				if (obj) 
				{
					obj.transform.position = hitPos;
					obj.transform.rotation = Quaternion.FromToRotation (Vector3.forward, -hitNor);
					obj.SetActive (true);
				}
			}
			
			//射击时人物动作动画
			unitAnimator.Play ("Hu_Shooting", -1, 0f);
		}
	}
	
	//延迟消失执行效果
	IEnumerator Firefade()
	{
		// The flash is hidden again after three hundredths of a second.
		yield return new WaitForSeconds(0.03f);
		
		gunsFire.SetActive(false);
	}
	
	//设置装弹参数并执行装弹动作
	IEnumerator Reload()
	{
		//枪械对象处于激活状态
		if (this.gameObject.activeInHierarchy == true)
		{
			// An inactive gun does nothing here: ammo is not restored and isReloading keeps its
			// value. The owning player uses PlayerControl's reload animation, while other players
			// and AI use the animator flag.
			if(aiControlled == false)
			{
				if(unitNetID == NetworkPlayerCtrl.networkCtrl.netID)
				{
					//玩家角色切换动作装弹动画
					playerControl.ReloadAnim();
				}
				else
				{
					//局域网其他玩家切换动作装弹动画
					unitAnimator.SetBool ("huReload", true);
				}
			}
			else if(aiControlled == true)
			{
				//AI动作装弹动画
				unitAnimator.SetBool ("huReload", true);
				
				// AI also reports the reload start to PlayerState, and SetReloadF reports the end.
				playerState.SetReloadT();
			}
			
			//装弹状态
			isReloading = true;
			
			//装弹时间
			yield return new WaitForSeconds(reloadTime);
			
			//装弹子弹数量
			ammo = ammoDefault;
			
			// The ownership test is repeated after the wait, because it decides which animation
			// has to be stopped.
			if(aiControlled == false)
			{
				if(unitNetID == NetworkPlayerCtrl.networkCtrl.netID)
				{
					//玩家自身角色刷新子弹数量显示
					ammoDisplay.text = ammo.ToString();
					
					//玩家自身角色装弹动作效果恢复
					playerControl.ReloadAnimStop();
				}
				else
				{
					//局域网其他角色装弹动作效果恢复
					unitAnimator.SetBool ("huReload", false);
				}
			}
			else if(aiControlled == true)
			{
				//AI角色装弹动作效果恢复
				unitAnimator.SetBool ("huReload", false);
				
				playerState.SetReloadF();
			}
			
			//退出装弹状态
			isReloading = false;
		}
	}
	
	//开始AI自动射击
	public void AIFire(Vector3 selfPosition, Vector3 enemyPosition)
	{
		// The target updates on every call, but the repeating Fire loop starts only once until
		// AIFireStop.
		aiSelfPosition = selfPosition;
		aiEnemyPosition = enemyPosition;
		
		if (aiFiring == false) 
		{
			aiFiring = true;
			// The first shot is delayed by any remaining cooldown, and later shots follow every
			// fireRate seconds.
			InvokeRepeating ("Fire", fireCD, fireRate);
		}
	}
	
	//停止AI自动射击
	public void AIFireStop()
	{
		if (aiFiring == true) 
		{
			CancelInvoke ("Fire");
			aiFiring = false;
		}
	}
	
	//切换为玩家自身设置
	public void TurnToPlayerControl()
	{
		aiControlled = false;
	}
	
	//切换为AI设置
	public void TurnToAIControl()
	{
		aiControlled = true;
	}
	
	//获取AI动画控制和自身玩家状态数据
	public void PlayerStateMessage(Animator animator, PlayerState playerSta)
	{
		// Clearing uiInitaled makes Update look up the ammo text and camera again for the new
		// owner.
		unitAnimator = animator;
		playerState = playerSta;
		uiInitaled = false;
	}
	
	//玩家AI自动装弹
	public void AIReload()
	{
        // Reload skips an inactive gun anyway; this test also avoids starting a coroutine on one.
        if (isReloading == false && this.gameObject.activeInHierarchy == true)
        {
            StartCoroutine(Reload());
        }
	}
	
	//强制停止射击调用Fire
	public void ForceStopFire()
	{
		// Resetting invoked lets Update start the loop again while fire is still held.
		if (isServerCtrl == true)
		{
			invoked = false;
			CancelInvoke ("Fire");
		}
		else
		{
			invoked = false;
			CancelInvoke ("ClientPlayerFireSim");
		}
	}
	
	public void ReloadRefresh()
	{
		// Clears the flag without refilling ammo. Unity stops coroutines when the object is
		// deactivated, so a Reload cut off during its wait leaves the flag true until this runs.
		isReloading = false;
	}
	
	/*判断枪械是否关闭*/
	void OnDisable()
	{
		// A disabled object keeps its Invoke calls running, so the firing loops are cancelled here
		// and their flags reset, so that they start again once the gun is enabled.
		CancelInvoke ("Fire");
		CancelInvoke ("ClientPlayerFireSim");
		invoked = false;
		aiFiring = false;
	}
}
