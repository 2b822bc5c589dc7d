/*
 * Keeps one networked unit, either a soldier or a zombie, matched between server and clients by
 * pairing this network object with a pooled scene object that carries the model, animator and
 * state script. On the server, Start takes and wires up a pooled object; Update then copies
 * health, ammo, transform and animator parameters into SyncVars when they change past a threshold,
 * and destroys the network object when health reaches zero. On clients, Start builds the matching
 * pooled object (for soldiers after a delay, via ClientCreatDelay), and Update writes the synced
 * values back onto it, smoothing position and rotation. The ClientRpc setters supply the start
 * position, id, name and mutant type that the client build reads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class UnitSync : NetworkBehaviour
{
    public enum UnitTypy
    {
        Soldier = 0,
        Zombie = 1,
    }

    #region 玩家 公共SyncData
    /// <summary>
    /// These SyncVars are written only in the server branch of Update and read only in the client
    /// branch, so the server's pooled object is the source and each client's pooled object follows
    /// it.
    /// </summary>
    [SyncVar]
    private Vector3 unitPos = new Vector3();
    [SyncVar]
    private Quaternion unitRot = new Quaternion();
    [SyncVar]
    public string selectedGun = "UMP45";    //玩家選槍--Temp
    [SyncVar]
    private float animLookDir = 0f;
    [SyncVar]
    private float hpSync = 100f;
    [SyncVar]
    private int ammoSync = 40;
    [SyncVar]
    private bool isReloading = false;
    [SyncVar]
    private bool animWalk = false;
    [SyncVar]
    private bool animWalkLeft = false;
    [SyncVar]
    private bool animWalkRight = false;
    [SyncVar]
    private bool animWalkBack = false;
    [SyncVar]
    private bool animWalkShake = false;
    [SyncVar]
    private bool animReload = false;
    [SyncVar]
    private bool animDead = false;
    #endregion

    #region 殭屍 公共SyncData
    [SyncVar]
    private bool zbAttack = false;
    [SyncVar]
    private bool zbAttacked = false;
    [SyncVar]
    private bool zbRun = false;
    [SyncVar]
    private bool zbDeath = false;
    [SyncVar]
    private bool zbKnockback = false;
    [SyncVar]
    private bool isIced = false;
    [SyncVar]
    private float zbAnimSpeed = 1;
    #endregion

    /// <summary>
    /// Chooses the branch taken in both Start and Update; each branch only handles Soldier or
    /// Zombie, so any other value leaves the unit idle.
    /// </summary>
    public UnitTypy unitTypy = UnitTypy.Soldier;

	/// <summary>
	/// The pooled scene object this network object drives; on the server, if it is already assigned
	/// before Start, the pool lookup and the soldier's initial setup are skipped.
	/// </summary>
	[HideInInspector]
    public GameObject obj;
	[HideInInspector]
    public Vector3 startPos;
	[HideInInspector]
    public NetworkInstanceId unitNetID;
	[HideInInspector]
    public bool isPlayerObj = false;
	[HideInInspector]
    public Transform objTrans;
	[HideInInspector]
    public Animator animator;
	[HideInInspector]
    public PlayerState playerState;
    private EnemyState enemyState;
	[HideInInspector]
    public string playerName;
	[HideInInspector]
    public PlayerNameUI playerNameScript;
	[HideInInspector]
    public GameObject playerNameUI;
    private Transform playerNameTrans;

    void Start()
    {
        if (isServer)
        {
            if (unitTypy == UnitTypy.Soldier)
            {
                // Only a soldier taken from the pool here gets server control, the chosen gun, the
                // agent/obstacle switch and the start position; a preassigned obj keeps its own
                // settings.
                if (!obj)
                {
                    obj = GameObject.Find("/ObjectPool/Soldiers").GetComponent<ObjectPool>().GetObject();
                    obj.GetComponent<PlayerState>().isServerCtrl = true;
                    obj.GetComponent<PlayerState>().selectGunTemp = selectedGun;
                    obj.GetComponent<NavMeshAgent>().enabled = false;
                    obj.GetComponent<NavMeshObstacle>().enabled = true;
                    obj.transform.position = startPos;
                }
                objTrans = obj.transform;
                animator = obj.GetComponent<Animator>();
                // Resetting unitRot gives the first Update a fixed rotation to compare against, so
                // any real rotation more than 5 degrees away from identity is synced on the first
                // frame.
                unitRot = Quaternion.identity;

                playerState = obj.GetComponent<PlayerState>();
                playerState.unitSyncScript = this;
                playerState.haveInvokeDead = false;
                playerState.unitNetID = unitNetID;
                // A name label is pooled only for player units whose id differs from the local
                // netID, and it is parented under the canvas so its screen position can be set in
                // Update.
                if (isPlayerObj)
                {
                    playerState.TurnToPlayerControl();
                    if (unitNetID != NetworkPlayerCtrl.networkCtrl.netID)
                    {
                        playerNameUI = GameObject.Find("/ObjectPool/PlayerNameUI").GetComponent<ObjectPool>().GetObject();
                        playerNameUI.SetActive(true);

                        playerNameUI.GetComponent<PlayerNameUI>().playerName.text = playerName;

                        playerNameUI.transform.SetParent(GameObject.Find("/Canvas/PlayerNames").transform);

                        playerNameScript = playerNameUI.GetComponent<PlayerNameUI>();
                        playerNameScript.unitSync = gameObject;
                        playerNameScript.Hide();

                        playerNameTrans = playerNameUI.transform;

                        playerState.playerNameRender.unitSyncScript = this;
                    }
                }
                obj.SetActive(true);
                // Every soldier except the local player's own unit is added to the radar with the
                // flag true; zombies pass false.
                if (!isPlayerObj || unitNetID != NetworkPlayerCtrl.networkCtrl.netID)
                { 
                    Radar.radarScript.AddRadarUnit(obj, true);
                }

                playerState.ReInvoke();
            }
            else if (unitTypy == UnitTypy.Zombie)
            {
                // On the server a missing zombie object always comes from the ZombieNor2 pool;
                // mutantType is consulted only in the client branch.
                if (!obj)
                {
                    obj = GameObject.Find("/ObjectPool/ZombieNor2").GetComponent<ObjectPool>().GetObject();
                }

                // The server keeps the zombie's NavMeshAgent enabled, while clients disable it and
                // only follow the synced transform.
                obj.GetComponent<NavMeshAgent>().enabled = true;
                obj.GetComponent<Rigidbody>().isKinematic = true;

                objTrans = obj.transform;
                animator = obj.GetComponent<Animator>();
                unitRot = Quaternion.identity;

                enemyState = obj.GetComponent<EnemyState>();
                enemyState.isServerCtrl = true;
                enemyState.haveInvokeDead = false;
                enemyState.unitSyncScript = this;

                obj.SetActive(true);
                Radar.radarScript.AddRadarUnit(obj, false);

                enemyState.ReInvoke();
            }
        }
        else
        {
            if (unitTypy == UnitTypy.Soldier)
            {
                StartCoroutine(ClientCreatDelay());
            }
            else if (unitTypy == UnitTypy.Zombie)
            {
                // mutantType holds "Normal" unless RpcSetMutantType has already arrived, and each
                // of the three values picks a different pool.
                if (mutantType == "Normal")
                {
                    obj = GameObject.Find("/ObjectPool/ZombieNor2").GetComponent<ObjectPool>().GetObject();
                }
                else if (mutantType == "Green")
                {
                    obj = GameObject.Find("/ObjectPool/ZombieGreen").GetComponent<ObjectPool>().GetObject();
                }
                else if (mutantType == "Titan")
                {
                    obj = GameObject.Find("/ObjectPool/ZombieNew").GetComponent<ObjectPool>().GetObject();
                }

                obj.GetComponent<NavMeshAgent>().enabled = false;
                obj.GetComponent<Rigidbody>().isKinematic = true;

                objTrans = obj.transform;
                animator = obj.GetComponent<Animator>();

                enemyState = obj.GetComponent<EnemyState>();
                enemyState.isServerCtrl = false;
                enemyState.haveInvokeDead = false;
                enemyState.unitSyncScript = this;

                obj.SetActive(true);
                Radar.radarScript.AddRadarUnit(obj, false);
            }
        }
    }

    /// <summary>
    /// The server branch pushes state into SyncVars; the client branch pulls SyncVars onto the
    /// pooled object every frame.
    /// </summary>
    void Update()
    {
        if (isServer)
        {
            if (unitTypy == UnitTypy.Soldier)
            {
                if (isPlayerObj && unitNetID != NetworkPlayerCtrl.networkCtrl.netID)
                {
                    playerNameTrans.position = Camera.main.WorldToScreenPoint(playerState.playerName.position);
                }

                // When hp drops to zero or below, the name label is recycled first, because
                // NetworkServer.Destroy removes this object and with it the reference to the
                // label.
                if (hpSync != playerState.hp)
                {
                    hpSync = playerState.hp;
                    if (hpSync <= 0)
                    {
                        if (isPlayerObj && unitNetID != NetworkPlayerCtrl.networkCtrl.netID)
                        {
                            playerNameScript.Recycle();
                        }

                        NetworkServer.Destroy(gameObject);
                    }
                }
                if (ammoSync != playerState.gunScript.ammo)
                {
                    ammoSync = playerState.gunScript.ammo;
                }
                if (isReloading != playerState.gunScript.isReloading)
                {
                    isReloading = playerState.gunScript.isReloading;
                }

                // Thresholds cut SyncVar traffic: position is re-sent only after more than 0.1
                // units of movement, rotation after more than 5 degrees, look direction after a
                // change over 0.1. For example, with 0,0,0 synced, a move to 0.05 sends nothing,
                // while a move to 0.15 sends 0.15.
                if (Vector3.Distance(objTrans.position, unitPos) > .1)
                {
                    unitPos = objTrans.position;
                }
                if (Quaternion.Angle(objTrans.rotation, unitRot) > 5)
                {
                    unitRot = objTrans.rotation;
                }
                // Look direction uses the same 0.1 threshold, so clients may lag the server's
                // value by up to that amount.
                if (Mathf.Abs(animator.GetFloat("lookDirection") - animLookDir) > 0.1)
                {
                    animLookDir = animator.GetFloat("lookDirection");
                }
                if (animator.GetBool("walk") != animWalk)
                {
                    animWalk = animator.GetBool("walk");
                }
                if (animator.GetBool("walkLeft") != animWalkLeft)
                {
                    animWalkLeft = animator.GetBool("walkLeft");
                }
                if (animator.GetBool("walkRight") != animWalkRight)
                {
                    animWalkRight = animator.GetBool("walkRight");
                }
                if (animator.GetBool("walkBack") != animWalkBack)
                {
                    animWalkBack = animator.GetBool("walkBack");
                }
                if (animator.GetBool("huWalkShake") != animWalkShake)
                {
                    animWalkShake = animator.GetBool("huWalkShake");
                }
                if (animator.GetBool("huReload") != animReload)
                {
                    animReload = animator.GetBool("huReload");
                }
                if (animator.GetBool("huDead") != animDead)
                {
                    animDead = animator.GetBool("huDead");
                }
            }
            else if (unitTypy == UnitTypy.Zombie)
            {
                // Zombies have no name label, so reaching zero hp just destroys the network
                // object.
                if (hpSync != enemyState.hp)
                {
                    hpSync = enemyState.hp;
                    if (hpSync <= 0)
                    {
                        NetworkServer.Destroy(gameObject);
                    }
                }

                if (Vector3.Distance(objTrans.position, unitPos) > .1)
                {
                    unitPos = objTrans.position;
                }
                if (Quaternion.Angle(objTrans.rotation, unitRot) > 5)
                {
                    unitRot = objTrans.rotation;
                }

                if (animator.GetBool("zbAttack") != zbAttack)
                {
                    zbAttack = animator.GetBool("zbAttack");
                }
                if (animator.GetBool("zbAttacked") != zbAttacked)
                {
                    zbAttacked = animator.GetBool("zbAttacked");
                }
                if (animator.GetBool("zbRun") != zbRun)
                {
                    zbRun = animator.GetBool("zbRun");
                }
                if (animator.GetBool("zbDeath") != zbDeath)
                {
                    zbDeath = animator.GetBool("zbDeath");
                }
                if (animator.GetBool("zbKnockback") != zbKnockback)
                {
                    zbKnockback = animator.GetBool("zbKnockback");
                }
                if (enemyState.isIced != isIced)
                {
                    isIced = enemyState.isIced;
                }
                // Animator speed is synced next to isIced so clients can apply both together.
                if (enemyState.animator.speed != zbAnimSpeed)
                {
                    zbAnimSpeed = enemyState.animator.speed;
                }
            }
        }
        else
        {
            if (unitTypy == UnitTypy.Soldier)
            {
                // obj is still null during the half-second wait in ClientCreatDelay, so nothing is
                // applied until the soldier exists.
                if (obj)
                {
                    if (isPlayerObj && unitNetID != NetworkPlayerCtrl.networkCtrl.netID)
                    {
                        playerNameTrans.position = Camera.main.WorldToScreenPoint(playerState.playerName.position);
                    }

                    // Health, ammo and the reload flag are written over the client's local values
                    // every frame, so client-side changes to them do not persist.
                    playerState.hp = hpSync;
                    playerState.gunScript.ammo = ammoSync;
                    playerState.gunScript.isReloading = isReloading;

                    // The local player's own unit is excluded from transform, look and walk
                    // syncing; only the shake, reload and dead flags below apply to every soldier.
                    if (!isPlayerObj || unitNetID != NetworkPlayerCtrl.networkCtrl.netID)
                    {
                        // With a gap under 5 units it closes by deltaTime*15 of the gap each
                        // frame. At 60 fps that is 0.25, so a 4-unit gap becomes 3; a gap of 5 or
                        // more snaps at once.
                        if (Vector3.Distance(objTrans.position, unitPos) < 5)
                        {
                            objTrans.position = Vector3.Lerp(objTrans.position, unitPos, Time.deltaTime * 15);
                        }
                        else
                        {
                            objTrans.position = unitPos;
                        }

                        // Rotation is always interpolated with the same factor and never snaps.
                        objTrans.rotation = Quaternion.Lerp(objTrans.rotation, unitRot, Time.deltaTime * 15);

                        animator.SetFloat("lookDirection", Mathf.Lerp(animator.GetFloat("lookDirection"), animLookDir, Time.deltaTime * 15));
                        animator.SetBool("walk", animWalk);
                        animator.SetBool("walkLeft", animWalkLeft);
                        animator.SetBool("walkRight", animWalkRight);
                        animator.SetBool("walkBack", animWalkBack);
                    }
                    animator.SetBool("huWalkShake", animWalkShake);
                    animator.SetBool("huReload", animReload);
                    animator.SetBool("huDead", animDead);
                }
            }
            else if (unitTypy == UnitTypy.Zombie)
            {
                // Unlike the soldier branch, this has no null check on obj, relying on Start
                // having created the zombie object already.
                enemyState.hp = hpSync;

                if (Vector3.Distance(objTrans.position, unitPos) < 5)
                {
                    objTrans.position = Vector3.Lerp(objTrans.position, unitPos, Time.deltaTime * 15);
                }
                else
                {
                    objTrans.position = unitPos;
                }

                objTrans.rotation = Quaternion.Lerp(objTrans.rotation, unitRot, Time.deltaTime * 15);

                animator.SetBool("zbAttack", zbAttack);
                animator.SetBool("zbAttacked", zbAttacked);
                animator.SetBool("zbRun", zbRun);
                animator.SetBool("zbDeath", zbDeath);
                animator.SetBool("zbKnockback", zbKnockback);
                // Ice or Thaw is called every frame according to the synced flag, not only when
                // the flag changes.
                if (isIced)
                {
                    enemyState.Ice();
                }
                else
                {
                    enemyState.Thaw();
                }
                enemyState.animator.speed = zbAnimSpeed;
            }
        }
    }

    #region Client發射--SERVER接收
    /// <summary>
    /// Runs on every client; the server's own copy skips it, and a client whose soldier is not
    /// built yet (playerState still null) ignores the hit.
    /// </summary>
    [ClientRpc]
    public void RpcServerSendHitMsg(string hitTag, Vector3 hitPos, Vector3 hitNor)
    {
        if (!isServer && playerState)
        {
            playerState.ClientReciveHitMessage(hitTag, hitPos, hitNor);
        }
    }
    #endregion

    #region SERVER同步資訊給CLIENT
    /// <summary>
    /// These RPCs only set fields; ClientCreatDelay and the client branch of Start and Update read
    /// them later.
    /// </summary>
    [ClientRpc]
    public void RpcTurntoPlayerObj()
    {
        isPlayerObj = true;
    }

    [ClientRpc]
    public void RpcSetNetID(NetworkInstanceId netID)
    {
        unitNetID = netID;
    }

    [ClientRpc]
    public void RpcSetStartPos(Vector3 StartP)
    {
        startPos = StartP;
    }

    [ClientRpc]
    public void RpcSetPlayerName(string pName)
    {
        playerName = pName;
    }
    [ClientRpc]
    public void RpcSetMutantType(string type)
    {
        mutantType = type;
    }
    /// <summary>
    /// Read in the client branch of Start for zombies, so a type set after Start has run does not
    /// change the chosen pool.
    /// </summary>
    private string mutantType = "Normal";
    #endregion

    /// <summary>
    /// Waits half a second before building the client soldier. Everything read below (startPos,
    /// isPlayerObj, unitNetID, playerName) is set by the ClientRpc calls above, so those
    /// calls must have arrived by then.
    /// </summary>
    IEnumerator ClientCreatDelay()
    {
        // The delay gives the ClientRpc setters time to fill startPos, isPlayerObj, unitNetID and
        // playerName before they are read.
        yield return new WaitForSeconds(.5f);

        obj = GameObject.Find("/ObjectPool/Soldiers").GetComponent<ObjectPool>().GetObject();
        obj.GetComponent<PlayerState>().isServerCtrl = false;
        obj.GetComponent<PlayerState>().selectGunTemp = selectedGun;
        // A client soldier starts with its CharacterController, agent and obstacle off, a
        // kinematic rigidbody and the capsule collider on, so Update's synced transform drives it.
        obj.GetComponent<CharacterController>().enabled = false;
        obj.GetComponent<NavMeshAgent>().enabled = false;
        obj.GetComponent<NavMeshObstacle>().enabled = false;
        obj.GetComponent<Rigidbody>().isKinematic = true;
        obj.GetComponent<CapsuleCollider>().enabled = true;
        obj.transform.position = startPos;

        objTrans = obj.transform;
        animator = obj.GetComponent<Animator>();

        playerState = obj.GetComponent<PlayerState>();
        playerState.unitSyncScript = this;
        playerState.haveInvokeDead = false;
        playerState.unitNetID = unitNetID;
        // On clients the name label and TurnToPlayerControl apply only to player units other than
        // the local one; that unit is handled below.
        if (isPlayerObj && unitNetID != NetworkPlayerCtrl.networkCtrl.netID)
        {
            playerState.TurnToPlayerControl();

            playerNameUI = GameObject.Find("/ObjectPool/PlayerNameUI").GetComponent<ObjectPool>().GetObject();
            playerNameUI.SetActive(true);

            playerNameUI.GetComponent<PlayerNameUI>().playerName.text = playerName;

            playerNameUI.transform.SetParent(GameObject.Find("/Canvas/PlayerNames").transform);

            playerNameScript = playerNameUI.GetComponent<PlayerNameUI>();
            playerNameScript.unitSync = gameObject;
            playerNameScript.Hide();

            playerNameTrans = playerNameUI.transform;
            playerState.playerNameRender.unitSyncScript = this;
        }
        obj.SetActive(true);
        if (!isPlayerObj || unitNetID != NetworkPlayerCtrl.networkCtrl.netID)
        {
            Radar.radarScript.AddRadarUnit(obj, true);
        }

        // Run after activation and radar registration, mirroring the server's ReInvoke call at the
        // end of Start.
        playerState.ClientReInvoke();

        // Only the local player's own unit becomes PlayerControl.player and gets its
        // CharacterController back.
        if (isPlayerObj && unitNetID == NetworkPlayerCtrl.networkCtrl.netID)
        {
            PlayerControl.player = obj;
            obj.GetComponent<CharacterController>().enabled = true;
        }
    }

    /// <summary>
    /// Destroys this network object through NetworkServer.Destroy, the same call Update uses when
    /// hp reaches zero.
    /// </summary>
    public void FirstDestory()
    {
        NetworkServer.Destroy(gameObject);
    }
}
