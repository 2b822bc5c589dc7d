/*
 * Holds the player's saved progress and settings in one persistent instance reached through
 * dataBaseScript, along with static match state. Inital resets the match state and the Temp
 * counters. Save writes each stored amount plus its Temp amount to PlayerInfo.dat in the
 * persistent data path using BinaryFormatter. Load reads the file back through a binder that
 * accepts only PlayerData, and copies the values into the stored fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class DataBase : MonoBehaviour
{

    /// <summary>
    /// Set by the first instance to wake up; any later copy destroys itself in Awake.
    /// </summary>
    public static DataBase dataBaseScript;
    public static GroupData groupData;
    /// <summary>
    /// These statics belong to the class rather than the instance, so they survive scene loads;
    /// Inital resets them for each match.
    /// </summary>
    public static int spawnAmount = 3;
    public static bool groupHuTargetOff;
    public static bool Soldier = true;
    public static bool Commander;
    public static bool CommanderZom;
    public static string selfCamp;
    public static string playerName = "No Name";

	public string version = "1.2.0";
    public float money = 0;
    public int mercenaries = 15;
    public int language = 0;
    [HideInInspector]
    public int ump45 = 15;
    [HideInInspector]
    public int scar = 0;
    [HideInInspector]
    public int awm = 0;
    [HideInInspector]
    public int m870 = 0;
    [HideInInspector]
    public int ak12 = 0;
    [HideInInspector]
    public int spas12 = 0;
    [HideInInspector]
    public int m249 = 0;
    [HideInInspector]
    public int m82a1 = 0;
    [HideInInspector]
    public int railGun1 = 0;
    [HideInInspector]
    public int railGun2 = 0;
    [HideInInspector]
    public int grenade = 0;
    [HideInInspector]
    public int inGrenade = 0;

    /// <summary>
    /// Temp fields hold what was gained in the current session. Save adds each one to its stored
    /// counterpart, and Inital sets them back to zero.
    /// </summary>
    [HideInInspector]
    public int moneyTemp = 0;
    [HideInInspector]
    public int mercenariesTemp = 0;
    [HideInInspector]
    public int ump45Temp = 0;
    [HideInInspector]
    public int scarTemp = 0;
    [HideInInspector]
    public int m870Temp = 0;
    [HideInInspector]
    public int awmTemp = 0;
    [HideInInspector]
    public int ak12Temp = 0;
    [HideInInspector]
    public int spas12Temp = 0;
    [HideInInspector]
    public int m82a1Temp = 0;
    [HideInInspector]
    public int m249Temp = 0;
    [HideInInspector]
    public int railGun1Temp = 0;
    [HideInInspector]
    public int railGun2Temp = 0;
    [HideInInspector]
    public int grenadeTemp = 0;
    [HideInInspector]
    public int inGrenadeTemp = 0;

    [HideInInspector]
    public string item01 = "Grenade";
    [HideInInspector]
    public string item02 = "lnGrenade";
    [HideInInspector]
    public bool autoFire = true;
    [HideInInspector]
    public bool sound = true;
    [HideInInspector]
    public bool showFps = false;
    [HideInInspector]
    public int mutantLvlMax = 1;
    [HideInInspector]
    public int mutantLvlCurrent = 1;
    [HideInInspector]
    public bool selling = false;

    void Awake()
    {
        // The first instance is carried across scene loads, and a later duplicate is destroyed.
        DontDestroyOnLoad(gameObject);
        if (dataBaseScript)
        {
            Destroy(gameObject);
        }
        else
        {
            dataBaseScript = this;
        }
    }

    /// <summary>
    /// Clears per-match state only; money, the stored weapon counts and the settings are left
    /// unchanged.
    /// </summary>
    public void Inital()
    {
        spawnAmount = 3;
        groupData = null;
        groupHuTargetOff = false;
        Soldier = true;
        Commander = false;
        CommanderZom = false;
        selfCamp = string.Empty;
        moneyTemp = 0;
        mercenariesTemp = 0;
        ump45Temp = 0;
        scarTemp = 0;
        m870Temp = 0;
        awmTemp = 0;
        ak12Temp = 0;
        spas12Temp = 0;
        m82a1Temp = 0;
        m249Temp = 0;
        railGun1Temp = 0;
        railGun2Temp = 0;
        grenadeTemp = 0;
        inGrenadeTemp = 0;
        item01 = "Grenade";
        item02 = "lnGrenade";
    }

    public void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/PlayerInfo.dat");
        PlayerData data = new PlayerData();
        data.moneyD = money;
        data.playerNameD = playerName;
        // At least 15 mercenaries are saved. For example, 10 stored plus 2 earned gives 12, which
        // is written as 15, while 14 plus 3 is written as 17.
        if(mercenaries + mercenariesTemp < 15)
        {
            data.mercenariesD = 15;
        }
        else
        {
            data.mercenariesD = mercenaries + mercenariesTemp;
        }
        // The saved money is the stored float plus the session's integer moneyTemp.
        data.moneyD = money + moneyTemp;
        data.ump45D = ump45 + ump45Temp;
        data.scarD = scar + scarTemp;
        data.awmD = awm + awmTemp;
        data.m870D = m870 + m870Temp;
        data.ak12D = ak12 + ak12Temp;
        data.spas12D = spas12 + spas12Temp;
        data.m249D = m249 + m249Temp;
        data.m82a1D = m82a1 + m82a1Temp;
        data.railGun1D = railGun1 + railGun1Temp;
        data.railGun2D = railGun2 + railGun2Temp;
        data.grenadeD = grenade + grenadeTemp;
        data.inGrenadeD = inGrenade + inGrenadeTemp;
        data.autoFireD = autoFire;
        data.soundD = sound;
        data.showFpsD = showFps;
        // mutantLvlCurrent, language and the item names are not part of PlayerData, so they are
        // not saved.
        data.mutantLvlMaxD = mutantLvlMax;
        bf.Serialize(file, data);
        file.Close();
    }

    public void Load()
    {
        // Without a save file nothing changes, and the current field values stay in effect.
        if(File.Exists(Application.persistentDataPath + "/PlayerInfo.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // With this binder, deserialization throws a SerializationException for any type other
            // than PlayerData.
            bf.Binder = new PlayerDataBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/PlayerInfo.dat", FileMode.Open);
            PlayerData data = (PlayerData)bf.Deserialize(file);
            file.Close();

            // Loaded values replace the stored fields, and the Temp fields are left as they are.
            money = data.moneyD;
            playerName = data.playerNameD;
            mercenaries = data.mercenariesD;
            ump45 = data.ump45D;
            scar = data.scarD;
            awm = data.awmD;
            m870 = data.m870D;
            ak12 = data.ak12D;
            spas12 = data.spas12D;
            m249 = data.m249D;
            m82a1 = data.m82a1D;
            railGun1 = data.railGun1D;
            railGun2 = data.railGun2D;
            grenade = data.grenadeD;
            inGrenade = data.inGrenadeD;
            autoFire = data.autoFireD;
            sound = data.soundD;
            showFps = data.showFpsD;
            mutantLvlMax = data.mutantLvlMaxD;
        }
    }

}

/// <summary>
/// Resolves each type name in the stream. Only PlayerData's full name maps to a type, and any other
/// name throws, which aborts Load. The assembly name is ignored.
/// </summary>
class PlayerDataBinder : SerializationBinder
{
    public override System.Type BindToType(string assemblyName, string typeName)
    {
        if (typeName == typeof(PlayerData).FullName) return typeof(PlayerData);
        throw new SerializationException("Unexpected type in save file: " + typeName);
    }
}

/// <summary>
/// The serialized form of the saved fields; Save builds it and Load reads it back.
/// </summary>
[System.Serializable]
class PlayerData
{
    public float moneyD;
    public string playerNameD = "No Name";
    public int mercenariesD = 15;
    public int ump45D = 15;
    public int scarD = 0;
    public int awmD = 0;
    public int m870D = 0;
    public int ak12D = 0;
    public int spas12D = 0;
    public int m249D = 0;
    public int m82a1D = 0;
    public int railGun1D = 0;
    public int railGun2D = 0;
    public int grenadeD = 0;
    public int inGrenadeD = 0;
    public bool autoFireD = true;
    public bool soundD = true;
    public bool showFpsD = false;
    public int mutantLvlMaxD = 1;
}
