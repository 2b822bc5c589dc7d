/*
 * Shows one radar blip for a player or enemy on a UI radar. Inital caches the target, camera and
 * Image, picks the target's PlayerState or EnemyState, and starts UnitDeadCheck every 2 seconds.
 * Each check stops itself and deactivates the blip once the target is the local player, is dead or
 * has no live state component. Otherwise it calls RadarUnitSync, so the blip's position refreshes
 * only at that 2-second rate.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadarUnit : MonoBehaviour {

    [HideInInspector]
    public bool isHuman;
    [HideInInspector]
    public PlayerState playerState;
    [HideInInspector]
    public EnemyState enemyState;

    [HideInInspector]
    public Transform targetTrans;
    [HideInInspector]
    public Transform cameraTrans;

    private Transform selfTrans;
    private Vector3 radarUnitDir;
    private Image unitImage;

    /// <summary>
    /// Inital this Radar Unit.
    /// </summary>
    public void Inital(GameObject obj, bool isHumanObj, Transform cameraTransform)
    {
        selfTrans = transform;
        targetTrans = obj.transform;
        cameraTrans = cameraTransform;
        isHuman = isHumanObj;
        unitImage = GetComponent<Image>();

        if(isHuman)
        {
            playerState = obj.GetComponent<PlayerState>();
        }
        else
        {
            enemyState = obj.GetComponent<EnemyState>();
        }
        InvokeRepeating("UnitDeadCheck", 2f, 2f);
    }

    /// <summary>
    /// Radar Unit for each players or enemies dead checking.
    /// </summary>
    private void UnitDeadCheck()
    {
        if(isHuman)
        {
            // The Unity null check on playerState also fails once the target object is destroyed,
            // and the last else branch handles that case.
            if(playerState && PlayerControl.player == playerState.gameObject)
            {
                // Cancelling before deactivating ends the checks, so the blip stays hidden unless
                // Inital is called again.
                CancelInvoke("UnitDeadCheck");
                gameObject.SetActive(false);
            }
            else if(playerState)
            {
                if (playerState.isDead)
                {
                    CancelInvoke("UnitDeadCheck");
                    gameObject.SetActive(false);
                }
                else
                {
                    RadarUnitSync();
                }
            }
            else
            {
                CancelInvoke("UnitDeadCheck");
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (enemyState)
            {
                if (enemyState.isDead)
                {
                    CancelInvoke("UnitDeadCheck");
                    gameObject.SetActive(false);
                }
                else
                {
                    RadarUnitSync();
                }
            }
            else
            {
                CancelInvoke("UnitDeadCheck");
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sync Radar Unit position every time.
    /// </summary>
    private void RadarUnitSync()
    {
        // Only the X and Z of both positions are used, so height differences are ignored. The
        // camera's rotation is not used either, so the radar follows the world axes.
        radarUnitDir = new Vector3(targetTrans.position.x, 0, targetTrans.position.z) - new Vector3(cameraTrans.position.x, 0, cameraTrans.position.z);
        // The distance is truncated to a whole number, e.g. 49.9 becomes 49.
        int distance = (int)Vector3.Distance(new Vector3(targetTrans.position.x, 0, targetTrans.position.z), new Vector3(cameraTrans.position.x, 0, cameraTrans.position.z));

        // When target and camera share X and Z, Normalize leaves a zero vector, which puts the
        // blip at the centre.
        radarUnitDir.Normalize();

         if(DataBase.Soldier == true)
         {
             // Targets inside 100 units map linearly onto a 45-unit radius: at distance 50 the
             // blip sits 22.5 local units from the centre along radarUnitDir.
             if(distance < 100)
             {
                unitImage.enabled = true;
                Vector3 radarUnitPos = radarUnitDir * 45f * distance / 100;
                // World X and Z become the blip's local X and Y.
                selfTrans.localPosition = new Vector2(radarUnitPos.x, radarUnitPos.z);
            }
            else
            {
                // Out-of-range targets keep their last position but are not drawn.
                unitImage.enabled = false;
            }
         }
         else
         {
             // Outside soldier mode the range is 150 and the radius 90: distance 75 gives 90 * 75
             // / 150 = 45 local units.
             if(distance < 150)
             {
                unitImage.enabled = true;
                Vector3 radarUnitPos = radarUnitDir * 90f * distance / 150;
                selfTrans.localPosition = new Vector2(radarUnitPos.x, radarUnitPos.z);
            }
            else
            {
                unitImage.enabled = false;
            }
        }
     }
 }
