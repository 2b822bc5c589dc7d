/*
 * Runs one pooled enemy, with movement, hit reactions and death driven only where isServerCtrl is
 * set. Start scales health, damage and speed from the current mutant level. Update steers the
 * NavMeshAgent, pushes the body during knockback and runs down the two hit timers. ZbUnderAttack
 * feeds those timers and restarts the Lag coroutine. Attack must be started through ReInvoke and
 * then runs once a second to pick a target and deal damage. Death waits ten seconds in Recycle,
 * which restores the defaults and deactivates the object for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyState : MonoBehaviour
{
    public Transform raycast;
    public HeadCollider headCollider;
    /// <summary>
    /// Overwritten in Start by the level-based default, so the value set here does not survive into
    /// play.
    /// </summary>
    public float hp=3000;
    public float damage=20;
    public GameObject mucus;
    public GameObject model;
    public Material ice;
    public Material normal;
    public EnemyType enemyType;
    public enum EnemyType
    {
        Normal,Mucus,Titan
    }
    [HideInInspector] public bool isServerCtrl;
    [HideInInspector] public UnitSync unitSyncScript;
    [HideInInspector] public bool haveInvokeDead;
    [HideInInspector] public bool isIced;
    /// <summary>
    /// Cached own transform, set in Start.
    /// </summary>
    Transform self;
    Transform targetObject;
    [HideInInspector] public Animator animator;
    NavMeshAgent nav;
    Rigidbody rigid;
    bool backing;
    bool attacking;
    bool isDroping;
    bool reFindPath;
    /// <summary>
    /// True for the whole of a non-Titan Lag run, and keeps Attack from restarting the run
    /// animation or starting a new strike.
    /// </summary>
    bool laging;
    [HideInInspector] public bool attackBase;
    bool chaseEnemy;
    bool mucusCD;
    /// <summary>
    /// Index into enemyGroup for the current target; it stays valid because enemyGroup is only
    /// rescanned when chaseEnemy is false.
    /// </summary>
    int targetIndex;
    float lagTime2 = 0.5f;
    /// <summary>
    /// Seconds of knockback left; ZbUnderAttack raises it to the largest value seen, and Update
    /// counts it down.
    /// </summary>
    float knockBack2;
    [HideInInspector] public bool isDead;
    /// <summary>
    /// Sentinel for "no target seen"; Attack compares against it after a scan, then resets it.
    /// </summary>
    float distanceTemp =1000000;
    float hpDefault;
    float speedDefault;
    Vector3 knockBackDir2;
    Vector3 dropPosition;
    public Vector3 groupPos;
    Collider[] enemyGroup;
    RaycastHit hit;
    PlayerState targetState;
    PlayerState groupState;
    GameObject mucusObj;
    void Start()
    {
        animator = GetComponent<Animator>();
        animator.SetBool("zbRun", true);
        animator.speed = 1;
        nav = GetComponent<NavMeshAgent>();
        rigid = GetComponent<Rigidbody>();
        self = gameObject.transform;
        // Titan health is 50000 up to level 7, then 10000 more per level, so level 9 gives 50000 +
        // 2 * 10000 = 70000.
        if(enemyType==EnemyType.Titan)
        {
            if(DataBase.dataBaseScript.mutantLvlCurrent<=7)
            {
                hpDefault = 50000;
            }
            else
            {
                hpDefault = 50000 + (DataBase.dataBaseScript.mutantLvlCurrent-7) * 10000;
            }
            damage = 100;
        }
        else
        {
            // Other types get 1200 health per level, so level 5 gives 6000.
            hpDefault = 1200 * DataBase.dataBaseScript.mutantLvlCurrent;
            if(DataBase.dataBaseScript.mutantLvlCurrent<10)
            {
                // The division is done in whole numbers before it reaches the float field, so
                // level 3 gives 100/14 = 7 and the rounding leaves it as it is.
                damage = 100/(20-DataBase.dataBaseScript.mutantLvlCurrent*2);
                damage = Mathf.Round(damage);
            }
            else
            {
                damage = 100;
            }
        }
        hp = hpDefault;
        // Speed grows by 0.2 per level, so level 10 gives 5 + 2 = 7; Lag and Recycle restore
        // nav.speed from this value.
        speedDefault = 5 + 0.2f * DataBase.dataBaseScript.mutantLvlCurrent;
        nav.speed = speedDefault;
    }
    void Update()
    {
        // On a client the enemy is only shown; once its UnitSync reference reads as missing,
        // ClientDead runs a single time, with haveInvokeDead as the guard.
        if(!isServerCtrl)
        {
            if(!unitSyncScript&&!haveInvokeDead)
            {
                ClientDead();
                haveInvokeDead = true;
            }
            return;
        }
        if(nav.enabled)
        {
            // While knocked back the agent does not drive position (updatePosition is off in Lag),
            // so the body is pushed away from the hit source on the XZ plane each frame, with a
            // force of 200.
            if(backing)
            {
                rigid.AddForce(new Vector3((transform.position - knockBackDir2).normalized.x * 200, 0, (transform.position - knockBackDir2).normalized.z * 200));
            }
            else
            {
                // While attackBase is set the agent heads for groupPos even with a target. With no
                // target it stops 1.5 units short of groupPos.
                if(targetObject)
                {
                    nav.stoppingDistance = 0;
                    if (attackBase)
                    {
                        nav.destination = groupPos;
                    }
                    else
                    {
                        nav.destination = targetObject.position;
                    }
                }
                else
                {
                    nav.stoppingDistance = 1.5f;
                    nav.destination = groupPos;
                }
            }
            // Eases 5% of the remaining distance toward the link end each frame. The first frame
            // on a link starts OffmeshlinkComplete, and isDroping keeps it from starting again.
            if (nav.isOnOffMeshLink)
            {
                self.position = Vector3.Lerp(self.position, nav.currentOffMeshLinkData.endPos, 0.05f);
                if (!isDroping)
                {
                    animator.SetBool("zbRun", false);
                    StartCoroutine(OffmeshlinkComplete());
                    isDroping = true;
                }
            }
            // Set at the end of a non-Titan Lag. Once the ground below the raycast point is closer
            // than 4 units, the body goes kinematic again and the agent is warped to where physics
            // left it, then resumed.
            if (reFindPath)
            {
                if (Physics.Raycast(raycast.position, -self.up, out hit, 1000, -1537))
                {
                    if (Vector3.Distance(raycast.position, hit.point) < 4)
                    {
                        rigid.isKinematic = true;
                        dropPosition = self.position;
                        nav.updatePosition = true;
                        nav.Warp(dropPosition);
                        nav.Resume();
                        reFindPath = false;
                    }
                }
            }
        }
        // Each timer may go slightly negative for one frame before it is clamped to 0.
        if (knockBack2 > 0)
        {
            knockBack2 -= Time.deltaTime;
        }
        else
        {
            knockBack2 = 0;
        }
        if (lagTime2 > 0)
        {
            lagTime2 -= Time.deltaTime;
        }
        else
        {
            lagTime2 = 0;
        }
    }
    /// <summary>
    /// Keeps the larger of the remaining and the new knockback and lag times, so a weak hit never
    /// shortens a running stun. Every call restarts Lag from its start.
    /// </summary>
    public void ZbUnderAttack(Vector3 knockBackDir,float knockBack,float lagTime,float damage)
    {
        knockBackDir2 = knockBackDir;

        if(knockBack2<knockBack)
        {
            knockBack2 = knockBack;
        }
        if (lagTime2 < lagTime)
        {
            lagTime2 = lagTime;
        }
        if(enemyType!=EnemyType.Titan)
        {
            animator.SetBool("zbRun", false);
            animator.SetBool("zbAttack", false);
        }        
        // knockBack2 has already been raised to at least knockBack, so this only holds when both
        // are 0 or less, for example a damaging hit with knockBack 0 on an enemy that is not being
        // knocked back.
        if(knockBack2<=0&&damage>0&&animator.speed!=0)
        {
            if (enemyType != EnemyType.Titan)
            {
                animator.SetBool("zbAttacked", true);
            }
        }
        StopCoroutine("Lag");
        StartCoroutine("Lag");
        hp -= damage;
        // Death turns off the agent and both colliders so the body stops moving and takes no more
        // hits, and stops the repeating Attack before Recycle starts.
        if (hp <= 0)
        {
            animator.SetBool("zbRun", false);
            animator.SetBool("zbAttack", false);
            animator.SetBool("zbKnockback", false);
            animator.SetBool("zbAttacked", false);
            animator.SetBool("zbDeath", true);
            rigid.isKinematic = true;
            reFindPath = false;
            nav.CompleteOffMeshLink();
            nav.updatePosition = true;
            nav.enabled = false;
            GetComponent<CapsuleCollider>().enabled = false;
            headCollider.GetComponent<CapsuleCollider>().enabled = false;
            attacking = false;
            isDead = true;
            CancelInvoke("Attack");
            StartCoroutine(Recycle());
        }
    }
    /// <summary>
    /// Non-Titan enemies are pushed off the agent for knockBack2 seconds (Update applies the
    /// force), then stay stopped for lagTime2 more seconds, then reset their animation and
    /// material. Each wait reads the timer at the moment it begins. Titans are never stopped and
    /// are only slowed to 30% of agent and animation speed for lagTime2 seconds.
    /// </summary>
    IEnumerator Lag()
    {
        if(nav.enabled)
        {
            if (enemyType != EnemyType.Titan)
            {
                reFindPath = false;
                laging = true;
                if (knockBack2 > 0)
                {
                    rigid.isKinematic = false;
                    backing = true;
                    nav.updatePosition = false;
                    animator.SetBool("zbKnockback", true);
                }
                nav.Stop();
                yield return new WaitForSeconds(knockBack2);
                backing = false;
                animator.SetBool("zbKnockback", false);
                yield return new WaitForSeconds(lagTime2);
                laging = false;
                animator.speed = 1;
                model.GetComponent<SkinnedMeshRenderer>().material = normal;
                isIced = false;
                animator.SetBool("zbAttacked", false);
                // Only a living enemy sets reFindPath, which hands it back to the NavMesh through
                // the ground check in Update.
                if (hp > 0)
                {
                    reFindPath = true;
                    if (targetObject)
                    {
                        if (Vector3.Distance(targetObject.position, self.position) <= 2)
                        {
                            animator.SetBool("zbRun", false);
                        }
                        else
                        {
                            animator.SetBool("zbRun", true);
                        }
                    }
                }
            }
            else
            {
                nav.speed = speedDefault * 0.3f;
                animator.speed = 0.3f;
                yield return new WaitForSeconds(lagTime2);
                model.GetComponent<SkinnedMeshRenderer>().material = normal;
                isIced = false;
                nav.speed = speedDefault;
                animator.speed = 1;
            }
        }       
    }
    /// <summary>
    /// After 10 seconds every per-life flag, the health and the speed go back to their defaults.
    /// The object is then deactivated, which also runs OnDisable.
    /// </summary>
    IEnumerator Recycle() 
    {
        yield return new WaitForSeconds(10f);
        GetComponent<CapsuleCollider>().enabled = true;
        headCollider.GetComponent<CapsuleCollider>().enabled = true;
        animator.SetBool("zbDeath", false);
        hp = hpDefault;
        animator.speed = 1;
        nav.speed = speedDefault;
        model.GetComponent<SkinnedMeshRenderer>().material = normal;
        isIced = false;
        attackBase = false;
        chaseEnemy = false;
        mucusCD = false;
        isDead = false;
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Runs once a second through ReInvoke. Unless already chasing, it scans a 50-unit sphere on
    /// the 1 &lt;&lt; 8 layer mask. It skips any PlayerState whose roof is set and any whose
    /// shootRayOrigin is blocked by the linecast, and keeps the nearest of the rest.
    /// </summary>
    void Attack()
    {
        // When the game has ended, the enemy stops moving and animating and ends its own repeating
        // call.
        if(GameEnd.endScript.isEnded)
        {
            nav.enabled = false;
            animator.SetBool("zbRun", false);
            animator.SetBool("zbAttack", false);
            animator.SetBool("zbKnockback", false);
            animator.SetBool("zbAttacked", false);
            CancelInvoke("Attack");
            return;
        }
        if(!chaseEnemy)
        {
            enemyGroup = Physics.OverlapSphere(raycast.position, 50, 1 << 8);
            for(int z=0; z<enemyGroup.Length; z++)
            {          
                groupState = enemyGroup[z].GetComponent<PlayerState>();  
                if (!groupState.roof)
                {
                    if (!Physics.Linecast(raycast.position, groupState.shootRayOrigin.position, -1793))
                    {
                        if (Vector3.Distance(raycast.position, groupState.shootRayOrigin.position) < distanceTemp)
                        {
                            distanceTemp = Vector3.Distance(raycast.position, groupState.shootRayOrigin.position);
                            targetIndex = z;
                        }
                    }
                }
            }
            if (distanceTemp == 1000000)
            {
                if (nav.velocity.x == 0)
                {
                    if (nav.velocity.z == 0)
                    {
                        animator.SetBool("zbRun", false);
                        animator.SetBool("zbAttack", false);
                    }
                    else
                    {
                        animator.SetBool("zbRun", true);
                    }
                }
                else
                {
                    animator.SetBool("zbRun", true);
                }
                targetObject = null;
                attacking = false;
            }
            else
            {
                // Running is only restarted if no knockback, stun, strike or ground check is in
                // progress.
                if (!reFindPath && !attacking && !backing && !laging)
                {
                    animator.SetBool("zbRun", true);
                }
                targetObject = enemyGroup[targetIndex].transform;
                targetState = enemyGroup[targetIndex].GetComponent<PlayerState>();
                chaseEnemy = true;
                // Mucus enemies drop a networked mucus object at the target's feet, then wait out
                // MucusCD before they can drop another.
                if(enemyType==EnemyType.Mucus)
                {
                    if(!mucusCD)
                    {
                        mucusCD = true;
                        StopCoroutine("MucusCD");
                        StartCoroutine("MucusCD");
                        mucusObj = Instantiate(mucus);
                        mucusObj.transform.position = targetObject.position;
                        UnityEngine.Networking.NetworkServer.Spawn(mucusObj);
                    }
                }
                // Sets chaseEnemy back to false after 15 seconds, so a chasing enemy scans for a
                // closer target only that often.
                StartCoroutine("StopChase");
            }
        }
        else
        {
            if (!reFindPath && !attacking && !backing && !laging)
            {
                animator.SetBool("zbRun", true);
            }
        }
        distanceTemp =1000000;
        // A target whose health has dropped to 0 or below is let go at once, and the next tick
        // rescans.
        if(targetObject&&targetState.hp<=0)
        {
            StopCoroutine("StopChase");
            chaseEnemy = false;
            targetObject = null;
            attacking = false;
        }
        if (targetObject)
        {
            // Strikes start within 3 units and stop beyond 3, and a stunned enemy does not start
            // one.
            if (Vector3.Distance(targetObject.position, self.position) <= 3)
            {
                if (hp > 0)
                {
                    if (!attacking && !laging)
                    {
                        animator.SetBool("zbRun", false);
                        attacking = true;
                    }
                }
            }
            else
            {
                if (hp > 0)
                {
                    if (attacking)
                    {
                        animator.SetBool("zbRun", true);
                        animator.SetBool("zbAttack", false);
                        attacking = false;
                    }
                }
            }
        }
        // Since Attack runs once a second, damage here is dealt once a second for as long as the
        // target stays in range and alive.
        if (attacking)
        {
            if (targetState.hp > 0)
            {
                enemyGroup[targetIndex].GetComponent<PlayerState>().Damaged(damage);
                self.LookAt(targetObject);
                animator.SetBool("zbAttack", true);
            }
        }
    }
    IEnumerator OffmeshlinkComplete() 
    {
        yield return new WaitForSeconds(0.6f);
        animator.SetBool("zbRun", true);
        if (nav.enabled)
        {
            nav.CompleteOffMeshLink();
        }
        isDroping = false;
    }
    /// <summary>
    /// The small delay makes the first Attack run almost at once. It has to be called again after
    /// each reactivation, because OnDisable cancels the repeating call.
    /// </summary>
    public void ReInvoke()
    {
        InvokeRepeating("Attack", 0.001f, 1);
    }
    void OnDisable()
    {
        CancelInvoke("Attack");
    }
    /// <summary>
    /// isIced keeps a second call from reapplying the same material. The next Lag ending or Recycle
    /// also sets the normal material back.
    /// </summary>
    public void Ice()
    {
        if(!isIced)
        {
            model.GetComponent<SkinnedMeshRenderer>().material = ice;
            isIced = true;
        }        
    }
    public void Thaw()
    {
        if(isIced)
        {
            model.GetComponent<SkinnedMeshRenderer>().material = normal;
            isIced = false;
        }       
    }
    IEnumerator AttackedAnimStop()
    {
        yield return new WaitForSeconds(0.3f);
        animator.SetBool("zbAttacked", false);
    }
    /// <summary>
    /// Mirrors the server death on a client, except that the agent is left enabled there.
    /// </summary>
    void ClientDead()
    {
        animator.SetBool("zbRun", false);
        animator.SetBool("zbAttack", false);
        animator.SetBool("zbAttacked", false);
        animator.SetBool("zbKnockback", false);
        animator.SetBool("zbDeath", true);
        animator.speed = 1;
        nav.speed = speedDefault;
        rigid.isKinematic = true;
        reFindPath = false;
        GetComponent<CapsuleCollider>().enabled = false;
        headCollider.GetComponent<CapsuleCollider>().enabled = false;
        attacking = false;
        isDead = true;
        CancelInvoke("Attack");
        StartCoroutine(Recycle());
    }
    IEnumerator StopChase()
    {
        yield return new WaitForSeconds(15);
        chaseEnemy = false;
    }
    /// <summary>
    /// The cooldown is 30 seconds up to level 4 and 4 seconds shorter per level above, so level 7
    /// gives 30 - 3 * 4 = 18 and level 10 gives 6.
    /// </summary>
    IEnumerator MucusCD()
    {
        if(DataBase.dataBaseScript.mutantLvlCurrent<=4)
        {
            yield return new WaitForSeconds(30);
        }
        else
        {
            yield return new WaitForSeconds(30- (DataBase.dataBaseScript.mutantLvlCurrent - 4)*4);
        }      
        mucusCD = false;
    }
}
