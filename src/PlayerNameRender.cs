/*
 * Shows or hides a unit's floating name label as this object's renderer enters or leaves any
 * camera's view, working through the assigned UnitSync.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerNameRender : MonoBehaviour {
	[HideInInspector]
	public UnitSync unitSyncScript;
	void OnBecameVisible ()
	{
		if (unitSyncScript!=null &&unitSyncScript.playerNameUI!=null) {
            unitSyncScript.playerNameScript.Show();
		}
	}
	
	void OnBecameInvisible ()
	{
        if (unitSyncScript!=null && unitSyncScript.playerNameUI!=null) {
            unitSyncScript.playerNameScript.Hide ();
        }
	}
}
