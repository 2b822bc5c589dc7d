/*
 * Shows either the commander or the soldier help panel, chosen by DataBase.Commander. On the host,
 * the first dismissal of either panel calls ServerReady.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpUI : MonoBehaviour
{
    public GameObject commanderHelp, soldierHelp;
    /// <summary>
    /// Shared by both OK handlers, so ServerReady is reached at most once, even after reopening
    /// help.
    /// </summary>
    private bool hasClick;

    private void Start () {
        if (DataBase.Commander) {
            soldierHelp.SetActive(false);
        }
        else commanderHelp.SetActive(false);
    }

    public void CommanderOK () {
        commanderHelp.SetActive(false);
        if (!hasClick) {
            if (NetworkPlayerCtrl.networkCtrl.isServer) 
                NetworkPlayerCtrl.networkCtrl.ServerReady ();
            hasClick = true;
        }  
    }

    public void SoldierOK () {
        soldierHelp.SetActive(false);
        if (!hasClick) {
            if (NetworkPlayerCtrl.networkCtrl.isServer)
                NetworkPlayerCtrl.networkCtrl.ServerReady ();
            hasClick = true;
        }        
    }

    public void CommanderHelpOpen () {
        commanderHelp.SetActive(true);
    }
}
