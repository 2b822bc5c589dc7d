/*
 * Runs a capture point. Ten times a second CampCheck counts tagged units near the base, and
 * whichever side has more units drives a repeating Capturing timer. That timer ticks faster the
 * more units the leading side has. Capturing raises percent toward a change of owner at 100, or
 * lowers it back to zero when the owning side is the one present. On the server each change of
 * owner updates the shared base tallies and ends the game at five bases. Every frame the marker
 * follows the base on screen and shows the capture percentage.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseCheck : MonoBehaviour
{

    public Transform cameraTrans;
    public Transform baseUI_trans;
    public Image baseUI_image;
    public Text baseUI_text;
    public Text capturingUI;

    Transform selfTransform;
    Collider[] units;
    /// <summary>
    /// huAmount and zbAmount are tallies for one scan and are reset at the end of each CampCheck.
    /// The last* fields hold the count the running timer was started for, so the timer is restarted
    /// only when that count changes.
    /// </summary>
    int huAmount = 0;
    int zbAmount = 0;
    int lastHuAmount = 0;
    int lastZbAmount = 0;
    /// <summary>
    /// Capture progress runs from 0 to 100. Both sides share it, so it is set back to 0 when the
    /// other side starts capturing a neutral base.
    /// </summary>
    int percent = 0;
    public string camp = "Neutral";
    /// <summary>
    /// The side whose lead last started the timer; Capturing counts down instead of up when this
    /// equals camp.
    /// </summary>
    string captureType;

    void Start()
    {
        selfTransform = transform;
        InvokeRepeating("CampCheck", 0.001f, 0.1f);
    }

    void Update()
    {
        BaseUIPos();
        CapturingUI();
    }

    void CampCheck()
    {
        // Only colliders on layers 8 and 9 within radius 6 are found. Their tags then sort them,
        // and any other tag counts for neither side.
        units = Physics.OverlapSphere(selfTransform.position, 6, (1 << 8) | (1 << 9));
        for(int i=0;i<units.Length;i++)
        {
            if(units[i].CompareTag("AI") || units[i].CompareTag("Player"))
            {
                huAmount++;
            }
            else if(units[i].CompareTag("Enemy"))
            {
                zbAmount++;
            }
        }

        // A strict majority is needed. A tie, including zero against zero, falls through to the
        // final else, which pauses progress at its current value.
        if(huAmount >= 1 && huAmount > zbAmount)
        {
            // The other side's count is cleared, so its next lead restarts its timer.
            lastZbAmount = 0;
            // Skipped when humans already own the base and percent is zero, so an owned,
            // uncontested base does not start a timer.
            if(camp != "Human" || percent != 0)
            {
                // The same count as last scan keeps the running timer. For example, two humans
                // give a 0.2 s tick, so 100 steps take about 20 s; one human takes 50 s and three
                // take 5 s.
                if (lastHuAmount != huAmount)
                {
                    lastHuAmount = huAmount;
                    // On a neutral base each side builds its own progress, from zero.
                    if (camp == "Neutral" && captureType == "Zombie") percent = 0;
                    captureType = "Human";
                    // Cancelling first leaves only one Capturing invocation running, at the new
                    // interval.
                    CancelInvoke("Capturing");
                    switch (huAmount)
                    {
                        case 1:
                            InvokeRepeating("Capturing", 0.001f, 0.5f);
                            break;
                        case 2:
                            InvokeRepeating("Capturing", 0.001f, 0.2f);
                            break;
                        case 3:
                            InvokeRepeating("Capturing", 0.001f, 0.05f);
                            break;
                    }

                    // Four or more units share the fastest interval of 0.01 s, which is nominally
                    // one second from 0 to 100.
                    if (huAmount >= 4) InvokeRepeating("Capturing", 0.001f, 0.01f);
                }
            }
        }
        else if(zbAmount >= 1 && zbAmount > huAmount)
        {
            lastHuAmount = 0;
            // Same logic as the human branch with the sides swapped.
            if(camp != "Zombie" || percent != 0)
            {
                if (lastZbAmount != zbAmount)
                {
                    lastZbAmount = zbAmount;
                    if (camp == "Neutral" && captureType == "Human") percent = 0;
                    captureType = "Zombie";
                    CancelInvoke("Capturing");
                    switch (zbAmount)
                    {
                        case 1:
                            InvokeRepeating("Capturing", 0.001f, 0.5f);
                            break;
                        case 2:
                            InvokeRepeating("Capturing", 0.001f, 0.2f);
                            break;
                        case 3:
                            InvokeRepeating("Capturing", 0.001f, 0.05f);
                            break;
                    }

                    if (zbAmount >= 4) InvokeRepeating("Capturing", 0.001f, 0.01f);
                }
            }
        }
        else
        {
            // With no majority the counters and the timer are dropped, but percent is kept, so the
            // label keeps showing its last value.
            lastHuAmount = 0;
            lastZbAmount = 0;
            CancelInvoke("Capturing");
        }
        // Cleared so the next scan counts from zero.
        huAmount = 0;
        zbAmount = 0;
    }

    void BaseUIPos()
    {
        // A negative dot product means the base is behind the camera, where WorldToScreenPoint
        // would give a mirrored position, so the marker is hidden instead.
        if(Vector3.Dot(cameraTrans.TransformDirection(Vector3.forward), selfTransform.position - cameraTrans.position) < 0)
        {
            baseUI_image.enabled = false;
            baseUI_text.enabled = false;
        }
        else
        {
            baseUI_image.enabled = true;
            baseUI_text.enabled = true;
            baseUI_trans.position = Camera.main.WorldToScreenPoint(selfTransform.position);
        }
    }

    void Capturing()
    {
        // The owner standing on its own base undoes a partial enemy capture one point per tick,
        // stopping at zero.
        if(camp == captureType)
        {
            percent--;
            if(percent <= 0)
            {
                percent = 0;
                CancelInvoke("Capturing");
            }
        }
        else
        {
            percent++;
            if(percent >= 100)
            {
                if(captureType == "Human")
                {
                    // Only the server changes the shared base tallies; every instance still
                    // updates camp and the colours locally.
                    if(NetworkPlayerCtrl.networkCtrl.isServer)
                    {
                        GameEnd.endScript.humanBaseAmount++;
                        // Taking a base from the other side removes one from that side's tally,
                        // while a neutral base only adds to this side's.
                        if (camp == "Zombie") GameEnd.endScript.zombieBaseAmount--;
                        // Reaching exactly five bases sends the end message, with true for the
                        // human side.
                        if(GameEnd.endScript.humanBaseAmount == 5)
                        {
                            NetworkPlayerCtrl.networkCtrl.RpcServerSendEndMsg(true);
                        }
                    }

                    camp = "Human";
                    baseUI_image.color = Color.green;
                    baseUI_text.color = Color.green;
                    // A completed capture cancels any build running on the parent's TunnelControl.
                    transform.parent.GetComponent<TunnelControl>().CancelBuild();
                }
                else if (captureType == "Zombie")
                {
                    if(NetworkPlayerCtrl.networkCtrl.isServer)
                    {
                        GameEnd.endScript.zombieBaseAmount++;
                        if (camp == "Human") GameEnd.endScript.humanBaseAmount--;
                        if(GameEnd.endScript.zombieBaseAmount == 5)
                        {
                            NetworkPlayerCtrl.networkCtrl.RpcServerSendEndMsg(false);
                        }
                    }

                    camp = "Zombie";
                    baseUI_image.color = Color.red;
                    baseUI_text.color = Color.red;
                    transform.parent.GetComponent<TunnelControl>().CancelBuild();
                }
                // Progress restarts at zero under the new owner, and the timer stops until the
                // next lead.
                percent = 0;
                CancelInvoke("Capturing");
            }
        }
    }

    void CapturingUI()
    {
        // Languages 0 and 1 each have their own label; any other value leaves the previous text in
        // place.
        if(percent > 0)
        {
            capturingUI.enabled = true;
            if(DataBase.dataBaseScript.language == 0)
            {
                capturingUI.text = "Capturing " + percent.ToString() + "%";
            }
            else if(DataBase.dataBaseScript.language == 1)
            {
                capturingUI.text = "正在占领 " + percent.ToString() + "%";
            }
        }
        else
        {
            capturingUI.enabled = false;
        }
    }

}
