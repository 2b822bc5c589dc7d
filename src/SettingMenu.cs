/*
 * Keeps three pairs of toggles in step with saved settings; index 0 of each pair means on and
 * index 1 means off. Inital sets the toggles from DataBase.dataBaseScript 0.1 seconds after Start,
 * and only then lets the handlers act. Each handler treats its pair as an either-or choice and
 * saves only when the choice changes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SettingMenu : MonoBehaviour
{
    public Toggle[] autoFire;
    public Toggle[] sound;
    public Toggle[] showFps;

    /// <summary>
    /// False until Inital finishes and while a handler runs. During those periods the handlers
    /// return at once, including for calls raised by setting isOn from code.
    /// </summary>
    private bool isEnabled;

    private void Start()
    {
        StartCoroutine(Inital());
    }

    private IEnumerator Inital()
    {
        yield return new WaitForSeconds(0.1f);

        if (DataBase.dataBaseScript.autoFire == true)
        {
            autoFire[0].isOn = true;
        }
        else
        {
            autoFire[1].isOn = true;
        }

        if (DataBase.dataBaseScript.sound == true)
        {
            sound[0].isOn = true;
        }
        else
        {
            sound[1].isOn = true;
        }

        if (DataBase.dataBaseScript.showFps == true)
        {
            showFps[0].isOn = true;
        }
        else
        {
            showFps[1].isOn = true;
        }
        isEnabled = true;
    }

    public void AutoFire(int index)
    {
        if(isEnabled == false)
        {
            return;
        }
        isEnabled = false;

        // Example: with "on" selected, clicking "off" (index 1) turns the on toggle off and saves
        // autoFire = false.
        if(autoFire[index].isOn == true)
        {
            if(index == 0)
            {
                autoFire[1].isOn = false;
                DataBase.dataBaseScript.autoFire = true;
                DataBase.dataBaseScript.Save();
            }
            else
            {
                autoFire[0].isOn = false;
                DataBase.dataBaseScript.autoFire = false;
                DataBase.dataBaseScript.Save();
            }
        }
        else
        {
            // Unchecking the selected toggle is undone, so the pair never ends up with neither
            // option on, and nothing is saved.
            autoFire[index].isOn = true;
        }
        isEnabled = true;
    }

    /// <summary>
    /// Follows the same steps as AutoFire, for the sound pair.
    /// </summary>
    public void Sound(int index)
    {
        if (isEnabled == false)
        {
            return;
        }
        isEnabled = false;

        if (sound[index].isOn == true)
        {
            if (index == 0)
            {
                sound[1].isOn = false;
                DataBase.dataBaseScript.sound = true;
                DataBase.dataBaseScript.Save();
            }
            else
            {
                sound[0].isOn = false;
                DataBase.dataBaseScript.sound = false;
                DataBase.dataBaseScript.Save();
            }
        }
        else
        {
            sound[index].isOn = true;
        }
        isEnabled = true;
    }

    /// <summary>
    /// Follows the same steps as AutoFire, for the FPS display pair.
    /// </summary>
    public void ShowFps(int index)
    {
        if (isEnabled == false)
        {
            return;
        }
        isEnabled = false;

        if (showFps[index].isOn == true)
        {
            if (index == 0)
            {
                showFps[1].isOn = false;
                DataBase.dataBaseScript.showFps = true;
                DataBase.dataBaseScript.Save();
            }
            else
            {
                showFps[0].isOn = false;
                DataBase.dataBaseScript.showFps = false;
                DataBase.dataBaseScript.Save();
            }
        }
        else
        {
            showFps[index].isOn = true;
        }
        isEnabled = true;
    }
}
