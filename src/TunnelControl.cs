/*
 * Runs a timed build at a spawn point. Building schedules BuildProgress, which adds 1 to percent
 * per call; at 100 it sends a network command to create a group at targetPos and clears the queue
 * and flags. Each queued unit adds 0.1 seconds to the interval, so 3 units tick every 0.3 seconds
 * and finish in about 30 seconds. CancelBuild and game end reset the same state.
 */
using UnityEngine;

public class TunnelControl : MonoBehaviour
{
    public Transform targetPos;
    //有序调换：
    //1：手枪
    //2：通用手雷
    //3：冲锋枪
    //4：步枪
    //标准1-5配置：25/5/15/3/2
    [HideInInspector]
    public int[] buildings;
    [HideInInspector]
    public bool isBuilding;
    [HideInInspector]
    public int percent;
    [HideInInspector]
    public bool isAIControl;
    [HideInInspector]
    public int buildAmount;
    [HideInInspector]
    public bool isAISoldier = true;     //如果false,则为自爆怪生成
    // Use this for initialization
    void Start()
    {
        // Ten per-type counts that Building sums into buildAmount and BuildProgress sends with the
        // create command.
        buildings = new int[10];
    }

    public void Building()
    {
        if (isAIControl == true)
        {
            //AI单位生成
            if (isAISoldier == true)
            {
                buildAmount = 0;
                for (int i = 0; i < buildings.Length; i++)
                {
                    buildAmount += buildings[i];
                }
                // An empty AI soldier queue resets the state instead of starting a build.
                if (buildAmount > 0)
                {
                    InvokeRepeating("BuildProgress", 0.001f, 0.1f * buildAmount);
                }
                else
                {
                    percent = 0;
                    isBuilding = false;
                    isAIControl = false;
                    isAISoldier = true;
                }
            }
            else
            {
                // Mutant builds use a buildAmount set by the caller; at mutantLvlCurrent 10 the
                // interval is halved, so the build takes half as long.
                if(DataBase.dataBaseScript.mutantLvlCurrent == 10)
                {
                    InvokeRepeating("BuildProgress", 0.001f, 0.05f * buildAmount);
                }
                else
                {
                    InvokeRepeating("BuildProgress", 0.001f, 0.1f * buildAmount);
                }
            }                      
            // Turns the build effect on for this spawn point, identified by its object name.
            NetworkPlayerCtrl.networkCtrl.CmdBaseBuildEffect(this.gameObject.name, true);
        }
        else
        {
            //计算生成数量
            buildAmount = 0;
            for (int i = 0; i < buildings.Length; i++)
            {
                buildAmount += buildings[i];
            }
            InvokeRepeating("BuildProgress", 0.001f, 0.1f * buildAmount);
            NetworkPlayerCtrl.networkCtrl.CmdBaseBuildEffect(this.gameObject.name, true);
        }
    }

    public void CancelBuild()
    {
        percent = 0;
        isBuilding = false;
        for (int i = 0; i < buildings.Length; i++)
        {
            buildings[i] = 0;
        }
        isAIControl = false;
        isAISoldier = true;
        NetworkPlayerCtrl.networkCtrl.CmdBaseBuildEffect(this.gameObject.name, false);
        CancelInvoke("BuildProgress");
    }

    void BuildProgress()
    {
        if (GameEnd.endScript.isEnded == true)
        {
            // Game end cancels the build and turns the effect off.
            CancelBuild();
        }
        else
        {
            percent += 1;
            if (percent >= 100)
            {
                if (isAIControl == true)
                {
                    if (isAISoldier == true)
                    {
                        // The build type picks the command: AI soldiers and player builds send the
                        // per-type counts, mutant groups send only the amount.
                        NetworkPlayerCtrl.networkCtrl.CmdAICreatGroup(targetPos.position, buildAmount, buildings);
                    }
                    else
                    {
                        NetworkPlayerCtrl.networkCtrl.CmdAICreatZbGroup(targetPos.position, buildAmount);
                    }
                }
                else
                {
                    NetworkPlayerCtrl.networkCtrl.CmdCreatGroup(targetPos.position, buildAmount, buildings);
                }
                // State is cleared and the repeat stopped here, so Building can be called again
                // for the next group.
                percent = 0;
                isBuilding = false;
                for (int i = 0; i < buildings.Length; i++)
                {
                    buildings[i] = 0;
                }
                isAIControl = false;
                isAISoldier = true;
                NetworkPlayerCtrl.networkCtrl.CmdBaseBuildEffect(this.gameObject.name, false);
                CancelInvoke("BuildProgress");
            }
        }
    }

}
