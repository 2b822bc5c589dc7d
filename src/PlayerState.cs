/*
 * A pooled soldier unit with a server-controlled copy and client copies. On the server copy,
 * ReInvoke or NavEnable schedule EnemyDetect repeatedly. Each tick sets walk animations from the
 * NavMeshAgent velocity, steers the agent to groupPos or a retreat point, and picks the nearest
 * visible enemy; Update then eases the body rotation and the lookDirection animator value toward
 * what that tick chose. Damaged and ClientDead put the unit in a dead pose and count the loss on
 * the owning client, and HuRecycle deactivates it 10 seconds later so it can be reused. Player
 * control is handed over by TurnToPlayerControl and taken back by TurnToAIControl.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerState : MonoBehaviour
{
    public GameObject gun;
    public Transform iK;
    public Transform hand;
    public Transform shootRayOrigin;
    public Transform grenadePoint;
    /// <summary>
    /// Reduced by Damaged; Start copies the starting value into hpDefault, and that copy is
    /// restored whenever the unit is recycled.
    /// </summary>
    public float hp = 100;
    /// <summary>
    /// Base agent speed; SpeedDown cuts it to 20% for one second, so 5 becomes 1.
    /// </summary>
    public float speedDefault = 5;
    [HideInInspector]
    public float speedCurrent;
    public Transform playerName;
    public PlayerNameRender playerNameRender;
    /// <summary>
    /// Where the agent walks when it is not retreating; ReInvoke sets it to the unit's position at
    /// reuse.
    /// </summary>
    public Vector3 groupPos;
    /// <summary>
    /// Cleared by RoofCheck once the unit drops below height 4.
    /// </summary>
    public bool roof = false;
    [HideInInspector]
    public bool isServerCtrl = false;
    [HideInInspector]
    public UnitSync unitSyncScript;
    [HideInInspector]
    public bool haveInvokeDead = false;
    [HideInInspector]
    public NetworkInstanceId unitNetID;
    [HideInInspector]
    public Guns gunScript;
    [HideInInspector]
    public string selectGunTemp = "UMP45";
    [HideInInspector]
    public bool groupAIEnabled = true;
    [HideInInspector]
    public bool isDead = false;

    /// <summary>
    /// Index into enemyGroup of the nearest visible enemy; only meaningful in the tick that lowered
    /// distanceTemp.
    /// </summary>
    int targetIndex;
    /// <summary>
    /// Remembers which walk bool is on, so EnemyDetect writes the animator only when the direction
    /// class changes.
    /// </summary>
    int animState = 0;                              //1:w;   2:q;     3:e;     4:s;

    int ammoDefault;
    float lookDir;
    float smoothLookDir;
    float hpDefault;

    /// <summary>
    /// Enemies with clear line of sight in the current tick; cleared at the end of every tick.
    /// </summary>
    List<GameObject> detectedEnemy;

    Transform selfTransform;
    Transform gunIK;

    Vector3 targetPosition;
    Vector3 backDirectionTemp = Vector3.zero;       //反人类战术，攻击的方向与自身位置的偏移量
    /// <summary>
    /// Running direction away from all visible enemies; reset to zero at the end of each tick.
    /// </summary>
    Vector3 backDirectionFinal = Vector3.zero;
    /// <summary>
    /// Zero means the side probe hit nothing; both are reset to zero after every use.
    /// </summary>
    Vector3 secDetectPoint1 = Vector3.zero;
    Vector3 secDetectPoint2 = Vector3.zero;

    Quaternion finalRotation;

    Collider[] enemyGroup;

    NavMeshAgent nav;
    Animator animator;

    PlayerState playerState;
    PlayerControl playerControl;
    GunSelect gunSelect;
    DataBase dataBase;

    ColorBlock colorBlock;

    /// <summary>
    /// Sentinel 1000000 means no visible enemy this tick; the end of each tick resets it to the
    /// sentinel.
    /// </summary>
    float distanceTemp = 1000000f;
    bool turnToEnemy = false;
    /// <summary>
    /// While true, Update keeps easing lookDirection; LookDirLerpStop clears it 2 seconds after
    /// enemies are lost.
    /// </summary>
    bool lerpLookDir = false;
    bool isBacking = false;                         //战术攻击中
    bool aiControlled = true;
    /// <summary>
    /// True while an AIReload coroutine is pending, so only one is started.
    /// </summary>
    bool isReloading = false;
    /// <summary>
    /// Set from outside through SetReloadT and SetReloadF; while true, EnemyDetect does not start
    /// an AI reload.
    /// </summary>
    bool gunReloading = false;

    Vector3 navDir;

    RaycastHit hit;
    EnemyState groupState;

    // Use this for initialization
    void Start()
    {
        nav = GetComponent<NavMeshAgent>();
        // Scene objects are found by absolute path, so they must exist under these exact names
        // when the unit starts.
        dataBase = GameObject.Find("/DataBase").GetComponent<DataBase>();
        gunSelect = GameObject.Find("/WeaponData").GetComponent<GunSelect>();
        playerControl= GameObject.Find("/Player").GetComponent<PlayerControl>();

        // gun must already be assigned before Start, since gunScript and ammoDefault are read from
        // it.
        gunScript = gun.GetComponent<Guns>();
        selfTransform = transform;

        // Full-magazine count: a lower ammo value triggers an AI reload, and the gun is refilled
        // to it on death. ReInvoke overwrites it with the pooled gun's value.
        ammoDefault = gunScript.ammo;
        hpDefault = hp;

        detectedEnemy = new List<GameObject>();

        nav.speed = speedDefault;
        speedCurrent = speedDefault;
    }

    // Update is called once per frame
    void Update()
    {
        if (isServerCtrl == false)
        {
            // On a client, losing the UnitSync reference is treated as death. The first such unit
            // in the session is only recycled and marks haveFirstUnit; later ones play the full
            // ClientDead sequence.
            if (unitSyncScript == null && haveInvokeDead == false)
            {
                if (NetworkPlayerCtrl.networkCtrl.haveFirstUnit == true)
                {
                    ClientDead();
                }
                else
                {
                    NetworkPlayerCtrl.networkCtrl.haveFirstUnit = true;
                    FirstUnitRecycle();
                }
                haveInvokeDead = true;
            }
        }
        else
        {
            if (turnToEnemy == true && aiControlled == true)
            {
                // Moves a frame-rate-scaled share of the remaining angle each frame, about a tenth
                // at 60 fps, so the body turns smoothly toward the last chosen target.
                selfTransform.rotation = Quaternion.Lerp(selfTransform.rotation, finalRotation, Time.deltaTime * 6);
            }

            if (aiControlled == true && lerpLookDir == true)
            {
                // Eases the animator's lookDirection toward the lookDir chosen in EnemyDetect, at
                // the same per-frame rate as the body turn.
                smoothLookDir = Mathf.Lerp(animator.GetFloat("lookDirection"), lookDir, Time.deltaTime * 6f);
                animator.SetFloat("lookDirection", smoothLookDir);
            }
        }
    }

    public void Damaged(float damage)
    {
        // Any hit that leaves hp at or below zero runs the death sequence below.
        hp = hp - damage;
        if (hp <= 0)
        {
            // Stops the AI ticks so the dead unit no longer moves toward targets or fires.
            CancelInvoke("EnemyDetect");

            GetComponent<CapsuleCollider>().enabled = false;
            GetComponent<NavMeshAgent>().enabled = false;
            GetComponent<CharacterController>().enabled = false;
            // Colliders and navigation are switched off and the body is made kinematic, so the
            // corpse blocks nothing and physics does not move it.
            GetComponent<Rigidbody>().isKinematic = true;
            GetComponent<NavMeshObstacle>().enabled = false;

            // Clears every movement flag so only huDead drives the animator.
            animator.SetFloat("lookDirection", 0);
            animator.SetBool("walk", false);
            animator.SetBool("walkLeft", false);
            animator.SetBool("walkRight", false);
            animator.SetBool("walkBack", false);
            animator.SetBool("huWalkShake", false);
            animator.SetBool("huReload", false);
            animator.SetBool("huDead", true);

            gunScript.gunsFire.SetActive(false);
            gunScript.ForceStopFire();
            // The gun is refilled and reset so the pooled weapon is ready when the unit is reused.
            gunScript.ammo = ammoDefault;
            gunScript.ReloadRefresh();
            gunScript.TurnToAIControl();
            // If the local player was driving this unit, control is returned before the gun is
            // hidden.
            if (aiControlled == false && unitNetID == NetworkPlayerCtrl.networkCtrl.netID)
            {
                playerControl.DeadExitControl();
                aiControlled = true;
            }

            gun.SetActive(false);

            isDead = true;

            // After 10 seconds HuRecycle restores the alive state and deactivates the object.
            StartCoroutine(HuRecycle());

            // Only the client that owns the unit counts the loss. If it was the unit the player
            // controlled, gun selection is also shown and PlayerControl.player is cleared; both
            // branches decrement mercenariesTemp and add a death.
            if (unitNetID == NetworkPlayerCtrl.networkCtrl.netID)
            {
                if (this.gameObject == PlayerControl.player)
                {
                    gunSelect.GunSelectRefresh();
                    gunSelect.ShowGunSelect();
                    PlayerControl.player = null;
                    dataBase.mercenariesTemp -= 1;

                    GameEnd.endScript.deadTimes += 1;
                }
                else
                {
                    dataBase.mercenariesTemp -= 1;

                    GameEnd.endScript.deadTimes += 1;
                }
            }
        }
    }

    public void SpeedDown()
    {
        if (nav.enabled == true)
        {
            // 20% of the base speed: with speedDefault 5 the agent moves at 1.
            nav.speed = speedDefault * 0.2f;
        }
        speedCurrent = speedDefault * 0.2f;

        if (aiControlled == false && unitNetID == NetworkPlayerCtrl.networkCtrl.netID)
        {
            playerControl.MucusUIEnable();
        }
        // Restarting the coroutine means repeated slows last until one second after the most
        // recent one.
        StopCoroutine("SpeedRecover");
        StartCoroutine("SpeedRecover");
    }

    IEnumerator GunsIK()
    {
        //0.01秒后位移到位
        yield return new WaitForSeconds(0.01f);
        // After a short wait the gun is shifted so its "IK" child lands on the hand's iK point.
        // The step is repeated after another wait to cover movement in between.
        gun.transform.Translate(iK.position - gunIK.position, Space.World);
        gun.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
        //补足计算间隙的偏差
        yield return new WaitForSeconds(0.01f);
        gun.transform.Translate(iK.position - gunIK.position, Space.World);
        gun.transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
    }

    void EnemyDetect()
    {
        // Once the game has ended, the unit stops firing, moving and animating, and the repeat is
        // cancelled.
        if (GameEnd.endScript.isEnded == true)
        {
            gunScript.ForceStopFire();
            GetComponent<NavMeshAgent>().enabled = false;
            animator.SetBool("walk", false);
            animator.SetBool("walkLeft", false);
            animator.SetBool("walkRight", false);
            animator.SetBool("walkBack", false);
            animator.SetBool("huWalkShake", false);

            CancelInvoke("EnemyDetect");
        }
        else
        {
            if (aiControlled == false)
            {
                // The repeat is cancelled once a player takes over, but the rest of this tick
                // still runs.
                CancelInvoke("EnemyDetect");
            }

            //动画控制部分
            if (nav.enabled == true && aiControlled == true)
            {
                // No horizontal velocity means the idle animation.
                if (nav.velocity.x == 0 && nav.velocity.z == 0)
                {
                    if (animState != 0)
                    {
                        animator.SetBool("walk", false);
                        animator.SetBool("walkLeft", false);
                        animator.SetBool("walkRight", false);
                        animator.SetBool("walkBack", false);
                        animator.SetBool("huWalkShake", false);
                        animState = 0;
                    }
                }
                else
                {
                    navDir = nav.velocity;
                    navDir.y = 0;

                    // Motion is classed by the angle between facing and horizontal velocity: up to
                    // 45 is forward, 45 to 135 (exclusive) is sideways, and 135 or more is
                    // backward. A negative cross-product y means moving left, for example facing
                    // +z while moving −x gives y = −1.
                    if (Vector3.Angle(selfTransform.forward, navDir) > 45 && Vector3.Angle(selfTransform.forward, navDir) < 135)        //向左或向右
                    {
                        if (Vector3.Cross(selfTransform.forward, navDir).y < 0)             //向左
                        {
                            if (animState != 2)
                            {
                                animator.SetBool("walk", false);
                                animator.SetBool("walkRight", false);
                                animator.SetBool("walkBack", false);
                                animator.SetBool("walkLeft", true);
                                animState = 2;
                            }
                        }
                        else                                                                //向右
                        {
                            if (animState != 3)
                            {
                                animator.SetBool("walk", false);
                                animator.SetBool("walkLeft", false);
                                animator.SetBool("walkBack", false);
                                animator.SetBool("walkRight", true);
                                animState = 3;
                            }
                        }
                    }
                    else
                    {
                        if (Vector3.Angle(selfTransform.forward, navDir) <= 45)                                                 //向前
                        {
                            if (animState != 1)
                            {
                                animator.SetBool("walkLeft", false);
                                animator.SetBool("walkRight", false);
                                animator.SetBool("walkBack", false);
                                animator.SetBool("walk", true);
                                animState = 1;
                            }
                        }
                        else
                        {
                            if (Vector3.Angle(selfTransform.forward, navDir) >= 135)                                            //向后
                            {
                                if (animState != 4)
                                {
                                    animator.SetBool("walkLeft", false);
                                    animator.SetBool("walkRight", false);
                                    animator.SetBool("walk", false);
                                    animator.SetBool("walkBack", true);
                                    animState = 4;
                                }
                            }
                        }
                    }
                    // Set on every moving tick, whichever direction was chosen.
                    animator.SetBool("huWalkShake", true);
                }
            }

            if (nav.enabled == true)
            {
                // While retreating, the agent heads for the retreat point; otherwise it returns to
                // groupPos.
                if (isBacking == true)
                {
                    nav.destination = targetPosition;
                }
                else
                {
                    nav.destination = groupPos;
                }
            }

            // Collects every collider within 50 units of the muzzle origin on layer mask 512.
            enemyGroup = Physics.OverlapSphere(shootRayOrigin.position, 50, 512);

            for (int i = 0; i < enemyGroup.Length; i++)
            {
                groupState = enemyGroup[i].GetComponent<EnemyState>();
                // The mask equals ~(1024 | 512), so colliders on those two layers do not block the
                // line of sight. The loop assumes every collider found has an EnemyState.
                if (!Physics.Linecast(shootRayOrigin.position, groupState.raycast.position, -1025-512))
                {
                    detectedEnemy.Add(enemyGroup[i].gameObject);
                    // Keeps the nearest visible enemy; on equal distance the earlier one is kept.
                    if (Vector3.Distance(shootRayOrigin.position, groupState.raycast.position) < distanceTemp)
                    {
                        distanceTemp = Vector3.Distance(shootRayOrigin.position, groupState.raycast.position);
                        // The index is into enemyGroup, not detectedEnemy, as the code below reads enemyGroup[targetIndex].
                        targetIndex = i;
                    }
                }
            }

            // If the sentinel is unchanged, no enemy is visible. The unit stops firing and lets
            // the agent turn (angularSpeed 360). It eases its look back to level and stops easing
            // after 2 seconds. If the magazine is not full and no reload is under way, it starts a
            // delayed reload.
            if (distanceTemp == 1000000f)
            {
                gunScript.AIFireStop();
                turnToEnemy = false;
                nav.angularSpeed = 360f;
                lookDir = 0f;
                StartCoroutine("LookDirLerpStop");
                isBacking = false;
                nav.stoppingDistance = 1.5f;

                if (isReloading == false && gunReloading == false && gunScript.ammo < ammoDefault)
                {
                    StartCoroutine("AIReload");
                    isReloading = true;
                }
            }
            else
            {
                // Seeing an enemy cancels any pending AI reload.
                StopCoroutine("AIReload");
                isReloading = false;

                //反人类战术攻击部分
                if (Vector3.Distance(enemyGroup[targetIndex].transform.position, selfTransform.position) < 15 && groupAIEnabled == true)
                {
                    for (int i = 0; i < detectedEnemy.Count; i++)
                    {
                        backDirectionTemp = (shootRayOrigin.position - detectedEnemy[i].GetComponent<EnemyState>().raycast.position);
                        backDirectionTemp.Normalize();
                        backDirectionFinal += backDirectionTemp;
                        backDirectionFinal.Normalize();
                    }

                    // A wall more than 3 units away along the retreat line becomes the target. If
                    // it is closer, the two sideways probes choose the farther hit. If either
                    // probe misses, the unit does not retreat.
                    if (Physics.Raycast(shootRayOrigin.position, backDirectionFinal, out hit, 100))
                    {
                        isBacking = true;
                        nav.stoppingDistance = 1.5f;
                        if (Vector3.Distance(shootRayOrigin.position, hit.point) > 3f)
                        {
                            targetPosition = hit.point;
                            Debug.DrawLine(shootRayOrigin.position, hit.point);
                        }
                        else
                        {
                            if (Physics.Raycast(shootRayOrigin.position, Quaternion.Euler(0, 90, 0) * backDirectionFinal, out hit, 100))             //±90°探测
                            {
                                secDetectPoint1 = hit.point;
                            }
                            if (Physics.Raycast(shootRayOrigin.position, Quaternion.Euler(0, -90, 0) * backDirectionFinal, out hit, 100))            //±90°探测
                            {
                                secDetectPoint2 = hit.point;
                            }
                            if (secDetectPoint1 != Vector3.zero && secDetectPoint2 != Vector3.zero)
                            {
                                if (Vector3.Distance(shootRayOrigin.position, secDetectPoint1) > Vector3.Distance(shootRayOrigin.position, secDetectPoint2))
                                {
                                    targetPosition = secDetectPoint1;
                                    Debug.DrawLine(shootRayOrigin.position, secDetectPoint1);
                                }
                                else
                                {
                                    targetPosition = secDetectPoint2;
                                    Debug.DrawLine(shootRayOrigin.position, secDetectPoint2);
                                }
                            }
                            else
                            {
                                isBacking = false;
                            }
                            secDetectPoint1 = Vector3.zero;
                            secDetectPoint2 = Vector3.zero;
                        }
                    }
                    else        //无物理碰撞就不后退
                    {
                        isBacking = false;
                    }
                }
                else
                {
                    isBacking = false;
                    nav.stoppingDistance = 1.5f;
                }

                // Cancels a pending look-easing stop so Update keeps easing while the target is
                // held.
                StopCoroutine("LookDirLerpStop");
                lerpLookDir = true;

                // With agent turning off, only Update's lerp toward finalRotation turns the body,
                // so the unit can walk or retreat while facing the enemy.
                nav.angularSpeed = 0f;
                finalRotation = Quaternion.LookRotation(enemyGroup[targetIndex].transform.position - selfTransform.position);

                // Pitch from eulerAngles lies between 0 and 360. Values from 0 to 60 (aiming down)
                // map lookDir to 0 through −1, and values from 330 to 360 map it to 1 through 0.
                // For example, 30 gives −0.5 and 345 gives 0.5. Other pitches keep the previous
                // lookDir.
                if (finalRotation.eulerAngles.x <= 60)
                {
                    lookDir = -finalRotation.eulerAngles.x / 60;
                }
                else
                {
                    if (finalRotation.eulerAngles.x >= 330)
                    {
                        lookDir = -(finalRotation.eulerAngles.x - 360) / 30;
                    }
                }

                // Pitch and roll are dropped so the body only turns around the vertical axis.
                finalRotation.eulerAngles = new Vector3(0, finalRotation.eulerAngles.y, 0);

                turnToEnemy = true;

                // Fires at the target's raycast point only once the body is within 15 degrees of
                // facing it.
                if (Quaternion.Angle(selfTransform.rotation, finalRotation) <= 15)      //用于检测是否已经朝向目标
                {
                    gunScript.AIFire(shootRayOrigin.position, enemyGroup[targetIndex].GetComponent<EnemyState>().raycast.position);
                }
                else
                {
                    gunScript.AIFireStop();
                }
            }

            // Per-tick state is reset so the next tick starts its search fresh.
            backDirectionFinal = Vector3.zero;
            detectedEnemy.Clear();
            distanceTemp = 1000000f;
        }
    }

    public void TurnToPlayerControl()
    {
        // The agent stops at once; EnemyDetect cancels its own repeat on its next tick, because
        // aiControlled is now false.
        aiControlled = false;
        GetComponent<NavMeshAgent>().enabled = false;
        this.tag = "Player";
    }

    public void TurnToAIControl()
    {
        // The hand-back runs after a short delay through NavEnable.
        StartCoroutine(NavEnable());
    }

    IEnumerator LookDirLerpStop()
    {
        yield return new WaitForSeconds(2f);
        lerpLookDir = false;
    }

    IEnumerator AIReload()
    {
        // Integer Random.Range excludes the maximum, so the delay is 3, 4 or 5 seconds.
        yield return new WaitForSeconds(Random.Range(3, 6));
        gunScript.AIReload();
        isReloading = false;
    }

    IEnumerator NavEnable()
    {
        yield return new WaitForSeconds(0.01f);
        GetComponent<NavMeshAgent>().enabled = true;
        this.tag = "AI";
        aiControlled = true;
        // This schedule ticks every 0.5 seconds, while ReInvoke uses 0.2.
        InvokeRepeating("EnemyDetect", 0.001f, 0.5f);
    }

    public void SetReloadF()
    {
        gunReloading = false;
    }

    public void SetReloadT()
    {
        gunReloading = true;
    }

    IEnumerator HuRecycle()
    {
        // Restores alive values and deactivates the unit. isServerCtrl is reset to false, so the
        // next reuse must set it again.
        yield return new WaitForSeconds(10f);

        GetComponent<CapsuleCollider>().enabled = true;
        GetComponent<NavMeshAgent>().enabled = true;
        animator.SetBool("huDead", false);
        hp = hpDefault;
        nav.speed = speedDefault;
        speedCurrent = speedDefault;
        this.tag = "AI";
        haveInvokeDead = false;
        isServerCtrl = false;
        groupAIEnabled = true;
        isDead = false;
        this.gameObject.SetActive(false);
    }

    IEnumerator SpeedRecover()
    {
        yield return new WaitForSeconds(1f);
        // Restores the base speed one second after the last SpeedDown and, for the local player's
        // unit, hides the slow UI.
        if (nav.enabled == true)
        {
            nav.speed = speedDefault;
        }
        speedCurrent = speedDefault;

        if (aiControlled == false && unitNetID == NetworkPlayerCtrl.networkCtrl.netID)
        {
            playerControl.MucusUIDisable();
        }
    }

    public void ReInvoke()
    {
        //单位场景复用
        animator = GetComponent<Animator>();
        // Refers to this same component; it is passed to the gun so the gun can reach back to this
        // unit.
        playerState = GetComponent<PlayerState>();
        // A gun is taken from the pool named by selectGunTemp and fixed to the hand. GunsIK then
        // lines it up.
        gun = GameObject.Find("ObjectPool/" + selectGunTemp).GetComponent<ObjectPool>().GetObject();
        gun.SetActive(true);
        gun.transform.parent = hand;

        gunIK = gun.transform.FindChild("IK");
        StartCoroutine("GunsIK");
        //开启枪口AI检测、攻击
        InvokeRepeating("EnemyDetect", 0.001f, 0.2f);

        gunScript = gun.GetComponent<Guns>();
        gunScript.isServerCtrl = true;
        gunScript.PlayerStateMessage(animator, playerState);
        gunScript.unitNetID = unitNetID;
        if(aiControlled == false)
        {
            gunScript.TurnToPlayerControl();
        }

        // ammoDefault follows the newly fetched gun, and groupPos anchors at the unit's current
        // position, so the unit must be placed before this call.
        ammoDefault = gunScript.ammo;

        groupPos = gameObject.transform.position;
        isDead = false;
    }

    public void ClientReInvoke()
    {
        //单位场景复用
        animator = GetComponent<Animator>();
        playerState = GetComponent<PlayerState>();
        // Client-side reuse: same gun setup as ReInvoke, but the gun is marked client-side and no
        // AI ticks start.
        gun = GameObject.Find("ObjectPool/" + selectGunTemp).GetComponent<ObjectPool>().GetObject();
        gun.SetActive(true);
        gun.transform.parent = hand;

        gunIK = gun.transform.FindChild("IK");
        StartCoroutine("GunsIK");

        gunScript = gun.GetComponent<Guns>();
        gunScript.isServerCtrl = false;
        gunScript.PlayerStateMessage(animator, playerState);
        gunScript.unitNetID = unitNetID;
        if (aiControlled == false)
        {
            gunScript.TurnToPlayerControl();
        }

        ammoDefault = gunScript.ammo;

        groupPos = gameObject.transform.position;
        isDead = false;
    }

    public void ClientDead()
    {
        // Client-side death: same pose and loss counting as Damaged, but the agent and controller
        // stay enabled and the ammo is not refilled.
        GetComponent<CapsuleCollider>().enabled = false;
        GetComponent<NavMeshObstacle>().enabled = false;

        animator.SetFloat("lookDirection", 0);
        animator.SetBool("walk", false);
        animator.SetBool("walkLeft", false);
        animator.SetBool("walkRight", false);
        animator.SetBool("walkBack", false);
        animator.SetBool("huWalkShake", false);
        animator.SetBool("huReload", false);
        animator.SetBool("huDead", true);

        gunScript.gunsFire.SetActive(false);
        gunScript.ForceStopFire();
        gunScript.TurnToAIControl();
        if (aiControlled == false && unitNetID == NetworkPlayerCtrl.networkCtrl.netID)
        {
            playerControl.DeadExitControl();
            aiControlled = true;
        }

        gun.SetActive(false);

        isDead = true;

        StartCoroutine(HuRecycle());

        if (unitNetID == NetworkPlayerCtrl.networkCtrl.netID)
        {
            if (this.gameObject == PlayerControl.player)
            {
                gunSelect.GunSelectRefresh();
                gunSelect.ShowGunSelect();
                PlayerControl.player = null;
                dataBase.mercenariesTemp -= 1;

                GameEnd.endScript.deadTimes += 1;
            }
            else
            {
                dataBase.mercenariesTemp -= 1;

                GameEnd.endScript.deadTimes += 1;
            }
        }
    }

    public void ServerSendHitMessage(string hitTag, Vector3 hitPos, Vector3 hitNor)
    {
        // The server forwards a hit through UnitSync's RPC; on clients ClientReciveHitMessage
        // replays it through the gun's ClientFireSim.
        unitSyncScript.RpcServerSendHitMsg(hitTag, hitPos, hitNor);
    }

    public void ClientReciveHitMessage(string hitTag, Vector3 hitPos, Vector3 hitNor)
    {
        gunScript.ClientFireSim(hitTag, hitPos, hitNor);
    }

    void OnDisable()
    {
        // Clears the schedule so the next ReInvoke or NavEnable sets up a single fresh one.
        CancelInvoke("EnemyDetect");
    }

    /// <summary>
    /// Recycles the unit at once rather than after 10 seconds. Unlike HuRecycle, it leaves isDead
    /// true when it deactivates the object.
    /// </summary>
    public void FirstUnitRecycle()
    {
        gunScript.gunsFire.SetActive(false);
        gunScript.ForceStopFire();
        gunScript.ammo = ammoDefault;
        gunScript.ReloadRefresh();
        gunScript.TurnToAIControl();
        gun.SetActive(false);
        GetComponent<NavMeshObstacle>().enabled = false;
        GetComponent<CapsuleCollider>().enabled = true;
        GetComponent<NavMeshAgent>().enabled = true;
        animator.SetBool("huDead", false);
        hp = hpDefault;
        nav.speed = speedDefault;
        speedCurrent = speedDefault;
        this.tag = "AI";
        haveInvokeDead = false;
        isServerCtrl = false;
        groupAIEnabled = true;
        isDead = true;
        this.gameObject.SetActive(false);
    }

    public void StartRoofCheck()
    {
        // The check starts after 15 seconds and then runs once a second until the unit is below
        // height 4.
        InvokeRepeating("RoofCheck", 15, 1);
    }

    void RoofCheck()
    {
        if (selfTransform.position.y < 4)
        {
            roof = false;
            CancelInvoke("RoofCheck");
        }
    }
}
