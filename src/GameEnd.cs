/*
 * Ends a match. SendPlayerInfo applies the victory bonus and any unlock, saves, and reports this
 * player to the server. ShowPlayersInfo then fills the end screen from the per-player arrays it is
 * given. The static endScript, set in Start, is how other code reaches the single instance, for
 * example EnemyState checking isEnded.
 */
using UnityEngine.Networking;
using UnityEngine;
using UnityEngine.UI;

public class GameEnd : MonoBehaviour
{
    public static GameEnd endScript;
    [HideInInspector] public int humanBaseAmount;
    [HideInInspector] public int zombieBaseAmount;
    [HideInInspector] public bool isEnded;
    [HideInInspector] public bool isVictory;
    [HideInInspector] public int deadTimes;
    int victoryExtraMoney;
    /// <summary>
    /// Set only by SendPlayerInfo, and read by ShowPlayersInfo, so the unlock line only appears if
    /// the first ran before the second.
    /// </summary>
    bool isUnlocked;
    public GameObject endUI;
    public GameObject moneyVictory;
    public Text victory;
    public Text[] player;
    public Text[] dead;
    public Text[] money;
    public Text unlock;
    void Start()
    {
        endScript = this;
        DataBase.dataBaseScript.selling = false;
    }
    public void SendPlayerInfo()
    {
        if (isVictory)
        {
            // A win adds half of the earned money, cut to an integer, so 333 earned becomes 333 +
            // 166 = 499.
            victoryExtraMoney = (int)(DataBase.dataBaseScript.moneyTemp * 0.5f);
            DataBase.dataBaseScript.moneyTemp += victoryExtraMoney;
            // A new level is unlocked only when the match was played at the highest unlocked
            // level, and never past 10.
            if (DataBase.dataBaseScript.mutantLvlMax < 10)
            {
                if (DataBase.dataBaseScript.mutantLvlCurrent == DataBase.dataBaseScript.mutantLvlMax)
                {
                    DataBase.dataBaseScript.mutantLvlMax++;
                    isUnlocked = true;
                    DataBase.dataBaseScript.selling = true;
                }
            }
        }
        DataBase.dataBaseScript.Save();
        NetworkPlayerCtrl.networkCtrl.CmdSendPlayerInfoToServer(DataBase.Commander, DataBase.playerName, deadTimes, DataBase.dataBaseScript.moneyTemp);
    }
    public void ShowPlayersInfo(string[] playerName, int[] deadTimes, int[] income)
    {
        endUI.SetActive(true);
        if (isVictory)
        {
            // Language 0 and 1 each get their own text; any other value leaves the text as it was.
            if (DataBase.dataBaseScript.language == 0)
            {
                victory.text = "<color=#00ff00ff>Congratulations</color>";
            }
            else if (DataBase.dataBaseScript.language == 1)
            {
                victory.text = "<color=#00ff00ff>祝贺你</color>";
            }
            moneyVictory.SetActive(true);
            if (isUnlocked)
            {
                unlock.gameObject.SetActive(true);
                if (DataBase.dataBaseScript.language == 0)
                {
                    unlock.text = "Level " + DataBase.dataBaseScript.mutantLvlMax + " has been unlocked!";
                }
                else if (DataBase.dataBaseScript.language == 1)
                {
                    unlock.text = "难度 " + DataBase.dataBaseScript.mutantLvlMax + " 已经被解锁!";
                }
            }
        }
        else
        {
            if (DataBase.dataBaseScript.language == 0)
            {
                victory.text = "<color=#ff0000ff>Mission Failed</color>";
            }
            else if (DataBase.dataBaseScript.language == 1)
            {
                victory.text = "<color=#ff0000ff>任务失败</color>";
            }
        }
        // The loop runs over player.Length, so each passed array must have at least that many
        // entries. Empty names and zero death or income counts leave their slots unchanged.
        for (int i = 0; i < player.Length; i++)
        {
            if (playerName[i] != string.Empty)
            {
                player[i].text = playerName[i];
            }
            if (deadTimes[i] > 0)
            {
                dead[i].text = deadTimes[i].ToString();
            }
            if (income[i] > 0)
            {
                money[i].text = income[i].ToString();
            }
        }
    }
}
