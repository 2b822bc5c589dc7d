/*
 * A name label that can be shown or hidden, and that deactivates itself once the unit it follows
 * is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerNameUI : MonoBehaviour
{
    public Text playerName;
    [HideInInspector]
    public GameObject unitSync;
    void Update ()
	{
		// Destroyed Unity objects compare equal to null, so this also fires once the unit is
		// destroyed.
		if (unitSync == null) {
            Recycle ();
		}
    }

    public void Show ()
    {
        playerName.enabled = true;
    }

    public void Hide ()
    {
        playerName.enabled = false;
    }

    public void Recycle ()
    {
        // Text is re-enabled before deactivating, so a reused label starts out visible.
        playerName.enabled = true;
        gameObject.SetActive(false);
    }
}
