/*
 * Keeps a pooled grenade in step between server and clients. Each side polls RecivedCheck every
 * 0.1 s until RpcReciveServerType delivers the grenade type, then takes a grenade from the
 * matching pool. Only the server places and throws it, then copies its transform into SyncVars,
 * and clients ease toward those values. Update does nothing until that setup is done, and the
 * server destroys this network object once the pooled grenade is deactivated.
 */
using UnityEngine.Networking;
using UnityEngine;

public class GrenadeSync : NetworkBehaviour
{
    public enum GrenadeType
    {
        Grenade, InGrenade
    }
    [SyncVar] private Vector3 posSync;
    [SyncVar] private Quaternion rotSync;
    [HideInInspector] public Vector3 startPos;
    [HideInInspector] public Vector3 startRot;
    /// <summary>
    /// Set on the server before the type arrives. cameraSim is moved to this pose so the throw
    /// direction follows the thrower's view.
    /// </summary>
    [HideInInspector] public Vector3 cameraPos;
    [HideInInspector] public Quaternion cameraRot;
    public Transform cameraSim;
    public GrenadeType grenadeType;
    GameObject grenade;
    Transform grenadeTrans;
    bool haveRecivedType;
    bool haveInital;
    void Start()
    {
        InvokeRepeating("RecivedCheck", 0.1f, 0.1f);
    }
    void Update()
    {
        if(!haveInital)
        {
            return;
        }
        if (isServer)
        {
            if (!grenade.activeInHierarchy)
            {
                NetworkServer.Destroy(gameObject);
            }
            // Position and rotation are only sent after a change of more than 0.1 units or 5
            // degrees, which keeps SyncVar updates infrequent.
            if (Vector3.Distance(grenadeTrans.position, posSync) > 0.1f)
            {
                posSync = grenadeTrans.position;
            }
            if (Quaternion.Angle(grenadeTrans.rotation, rotSync) > 5)
            {
                rotSync = grenadeTrans.rotation;
            }
        }
        else
        {
            // Within 5 units the client eases 15 * deltaTime of the gap per frame; farther off it
            // snaps straight to the synced position.
            if(Vector3.Distance(grenadeTrans.position,posSync)<5)
            {
                grenadeTrans.position = Vector3.Lerp(grenadeTrans.position, posSync, Time.deltaTime * 15);
            }
            else
            {
                grenadeTrans.position = posSync;
            }        
            grenadeTrans.rotation = Quaternion.Lerp(grenadeTrans.rotation,rotSync, Time.deltaTime*15);
        }
    }
    void RecivedCheck()
    {
        if(haveRecivedType)
        {
            if (isServer)
            {
                if (grenadeType == GrenadeType.Grenade)
                {
                    grenade = GameObject.Find("/ObjectPool/Grenade").GetComponent<ObjectPool>().GetObject();
                    grenade.SetActive(true);
                    grenadeTrans = grenade.transform;
                    grenade.transform.position = startPos;
                    grenade.transform.rotation = Quaternion.identity;
                    grenade.transform.Rotate(startRot);
                    grenade.GetComponent<Rigidbody>().isKinematic = false;
                    grenade.GetComponent<ObjectDestory>().isServer = true;
                    cameraSim.position = cameraPos;
                    cameraSim.rotation = cameraRot;
                    // Positive pitch in Unity tilts the view downward, so throws aimed 0 to 60
                    // degrees down lose 10 force per degree, for example 30 degrees gives 1000 -
                    // 300 = 700. Any other pitch gets the full 1000 forward plus 100 upward.
                    if (cameraSim.eulerAngles.x >= 0 && cameraSim.eulerAngles.x <= 60)
                    {
                        grenade.GetComponent<Rigidbody>().AddForce(cameraSim.TransformDirection(Vector3.forward) * (1000 - (cameraSim.eulerAngles.x * 10)));
                    }
                    else
                    {
                        grenade.GetComponent<Rigidbody>().AddForce(cameraSim.TransformDirection(Vector3.forward) * 1000);
                        grenade.GetComponent<Rigidbody>().AddForce(Vector3.up * 100);
                    }
                }
                else if (grenadeType == GrenadeType.InGrenade)
                {
                    grenade = GameObject.Find("/ObjectPool/lnGrenade").GetComponent<ObjectPool>().GetObject();
                    grenade.SetActive(true);
                    grenadeTrans = grenade.transform;
                    grenade.transform.position = startPos;
                    grenade.transform.rotation = Quaternion.identity;
                    grenade.transform.Rotate(startRot);
                    grenade.GetComponent<Rigidbody>().isKinematic = false;
                    grenade.GetComponent<ObjectDestory>().isServer = true;
                    cameraSim.position = cameraPos;
                    cameraSim.rotation = cameraRot;
                    if (cameraSim.eulerAngles.x >= 0 && cameraSim.eulerAngles.x <= 60)
                    {
                        grenade.GetComponent<Rigidbody>().AddForce(cameraSim.TransformDirection(Vector3.forward) * (1000 - (cameraSim.eulerAngles.x * 10)));
                    }
                    else
                    {
                        grenade.GetComponent<Rigidbody>().AddForce(cameraSim.TransformDirection(Vector3.forward) * 1000);
                        grenade.GetComponent<Rigidbody>().AddForce(Vector3.up * 100);
                    }
                }
            }
            else
            {
                // Clients only take and show a pooled grenade; they add no force and leave its
                // motion to the synced values.
                if (grenadeType == GrenadeType.Grenade)
                {
                    grenade = GameObject.Find("/ObjectPool/Grenade").GetComponent<ObjectPool>().GetObject();
                    grenade.SetActive(true);
                    grenadeTrans = grenade.transform;
                }
                else if (grenadeType == GrenadeType.InGrenade)
                {
                    grenade = GameObject.Find("/ObjectPool/lnGrenade").GetComponent<ObjectPool>().GetObject();
                    grenade.SetActive(true);
                    grenadeTrans = grenade.transform;
                }
            }
            haveInital = true;
            CancelInvoke("RecivedCheck");
        }
    }
    /// <summary>
    /// Sent by the server to give every copy the grenade type. RecivedCheck waits for this before
    /// it sets anything up.
    /// </summary>
    [ClientRpc]
    public void RpcReciveServerType(GrenadeType grenadTp)
    {
        grenadeType = grenadTp;
        haveRecivedType = true;
    }
}
