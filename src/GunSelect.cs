/*
 * Drives two panels from the stock counters held on the scene's DataBase object: a pre-battle
 * weapon picker and a commander panel that arms mercenaries with guns from stock. Start fills the
 * picker's "X n" labels. SelectGun and GunSelectRefresh move a grey highlight between buttons
 * through lastGun and selectedGun, and CompleteSelect spends one unit of the chosen gun and passes
 * its name to PlayerControl. On the commander side, CommanderGunRefresh must run first to bind a
 * TunnelControl. BuildAdd stages counts, CommanderBuild moves them from stock into the Temp
 * counters and starts the tunnel, and BuildProgressCheck polls until it finishes, while
 * CommanderCancel hands staged or committed amounts back.
 */
using UnityEngine;
using UnityEngine.UI;//UI!

//枪械选择设定脚本

public class GunSelect : MonoBehaviour
{
    //以下定义的应该是在ShowGunSelect时间（也就是点击出现战场后弹出的页面）就会出现的东西
    //数据库
    public DataBase dataBase;
    //角色控制
    public PlayerControl playerControl;
    //展示枪选界面
    public GameObject uiDisplay;
    //最后枪
    public GameObject lastGun;
    //记录选择枪的
    public string selectedGun;
    //所有装备
    public GameObject item01;
    //所有装备
    public GameObject item02;
    //attention
    public GameObject attention;
    //progress display
    public Text progressCheck;
    //mercenaries amount
    public Text mercenariesAmount;
    //展示枪选界面后出现的选择栏
    public GameObject[] gunSelectInital;
    //tunnel button
    public GameObject[] commanderBuild;
    //need to build
    private int[] willBuildAmount;
    //记录颜色
    ColorBlock colorBlock;
    //最后枪
    GameObject lastGunTemp;
    //地道脚本
    TunnelControl tunnelControl;
    //mer in building
    int merInBuilding;

    /// <summary>
    /// Runs once before the first frame and replaces any Inspector-assigned dataBase with the
    /// component on the scene object named "DataBase". GameObject.Find returns null when no active
    /// object has that name, and the GetComponent call on it would then throw, so that object must
    /// exist and be active when this runs.
    /// </summary>
    void Start()
    {
        //找到数据库
        dataBase = GameObject.Find("DataBase").GetComponent<DataBase>();
        //给予一个默认枪
        selectedGun = "UMP45";
        // Keeps the button that starts out highlighted, so GunSelectRefresh can move the highlight
        // back to it after SelectGun has moved lastGun elsewhere.
        lastGunTemp = lastGun;
        // Holds one staged count per commander button. CommanderBuild reads it by commanderBuild
        // position, but BuildAdd writes fixed slots 0 to 9 by gun name. For the two to agree,
        // commanderBuild must hold at least ten buttons in the order UMP45, Scar, AWM, M870, AK12,
        // SPAS12, M249, M82A1, RailGun1, RailGun2.
        willBuildAmount = new int[commanderBuild.Length];

        //注意这一块循环语句
        for (int i = 0; i < gunSelectInital.Length; i++)
        {
            // Entries are matched by GameObject name, so a renamed button silently drops out of
            // every case, and a name with no case is left untouched. Each entry needs a child
            // named "Amount" that carries a Text component, because the child lookup returns null
            // otherwise and the GetComponent call on it throws.
            switch (gunSelectInital[i].name)
            {
                //按照现在拥有的枪械数量刷新它们的数量
                case "UMP45":
                    // UMP45 is clamped to at least one before its label is written, so it always
                    // shows at least "X1" and is never hidden. The clamp changes the DataBase
                    // value itself: a stored 0 or -2 becomes 1 there, not only on screen.
                    if (dataBase.ump45 <= 0)
                    {
                        dataBase.ump45 = 1;
                    }
                    // The label is "X" followed by the count, for example "X3". Every method here
                    // that rewrites an Amount label keeps this prefix.
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ump45;
                    break;
                case "Scar":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.scar;
                    // Every other gun writes its label first and then hides the entry when its
                    // count is zero or negative. Start never sets an entry active, so an entry
                    // that is inactive in the scene stays hidden even when it has stock.
                    if (dataBase.scar <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                    }
                    break;
                case "AWM":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.awm;
                    if (dataBase.awm <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                    }
                    break;
                case "M870":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m870;
                    if (dataBase.m870 <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                    }
                    break;
                case "AK12":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ak12;
                    if (dataBase.ak12 <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                    }
                    break;
                case "SPAS12":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.spas12;
                    if (dataBase.spas12 <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                    }
                    break;
                case "M249":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m249;
                    if (dataBase.m249 <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                    }
                    break;
                case "M82A1":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m82a1;
                    if (dataBase.m82a1 <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                    }
                    break;
                case "RailGun1":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun1;
                    if (dataBase.railGun1 <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                    }
                    break;
                case "RailGun2":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun2;
                    if (dataBase.railGun2 <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                    }
                    break;
                case "Grenade":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.grenade;
                    if (dataBase.grenade <= 0)
                    {
                        // The two throwable entries also hide their separate item objects, item01
                        // for Grenade and item02 for InGrenade, when the count runs out.
                        // ItemRefresh repeats exactly this check later.
                        gunSelectInital[i].SetActive(false);
                        item01.SetActive(false);
                    }
                    break;
                case "InGrenade":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.inGrenade;
                    if (dataBase.inGrenade <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                        item02.SetActive(false);
                    }
                    break;
            }
        }

    }

    //提供所有枪选择的工具，原理就是选择枪后更改枪背景颜色作判定，跟另一个函数結合在一起完成工作
    //this choose gun to next panel
    public void SelectGun(GameObject gun)
    {
        // Takes the clicked entry itself. The comparison is by name, so clicking the button that
        // is already highlighted, or any other button with the same name, changes nothing.
        // Otherwise the clicked button is darkened to grey 0.3, the previous one is lightened to
        // 0.8, and lastGun moves along. This keeps lastGun and selectedGun pointing at the same
        // button, which CompleteSelect relies on.
        if (gun.name != lastGun.name)
        {
            selectedGun = gun.name;
            // Button.colors returns a ColorBlock struct by value, so the edited copy must be
            // assigned back to the button for the new colours to take effect. colorBlock is only a
            // scratch variable, reused for both buttons in turn.
            colorBlock = gun.GetComponent<Button>().colors;
            colorBlock.normalColor = new Color(0.3f, 0.3f, 0.3f, 1);
            colorBlock.highlightedColor = new Color(0.3f, 0.3f, 0.3f, 1);
            gun.GetComponent<Button>().colors = colorBlock;
            colorBlock = lastGun.GetComponent<Button>().colors;
            colorBlock.normalColor = new Color(0.8f, 0.8f, 0.8f, 1);
            colorBlock.highlightedColor = new Color(0.8f, 0.8f, 0.8f, 1);
            lastGun.GetComponent<Button>().colors = colorBlock;
            // lastGun is overwritten last because the lines above still need it to find the
            // previously highlighted button to lighten.
            lastGun = gun;
        }
    }

    //设定完枪后按下的Complete，开启了战斗状态
    public void CompleteSelect()
    {
        //this choose  gun to battle and change amount
        switch (selectedGun)
        {
            // Spends one unit of the chosen gun. The stock counter drops by one and the matching
            // Temp counter rises by one, then the label on lastGun is rewritten. lastGun is the
            // button whose name selectedGun holds. Grenade, InGrenade and any unmatched name
            // change no stock, but they still reach SoldierControl and close the panel after the
            // switch.
            case "UMP45":
                dataBase.ump45--;
                dataBase.ump45Temp++;
                // UMP45 can never run out. When the decrement reaches zero, the stock is put back
                // to 1 and the Temp increment is undone. With ump45 = 1, the count goes to 0 and
                // Temp to +1, then back to 1 and Temp to -1, a net change of nothing. With ump45 =
                // 3, it simply becomes 2 and Temp rises by one.
                if (dataBase.ump45 <= 0)
                {
                    dataBase.ump45 = 1;
                    dataBase.ump45Temp--;
                }
                // The label is written after the clamp, so UMP45 shows at least "X1" here as well.
                lastGun.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ump45;
                break;
            case "Scar":
                dataBase.scar--;
                dataBase.scarTemp++;
                // The label is written before the zero check, so a gun that has just run out
                // briefly shows "X0" and is then hidden. For example, scar = 1 becomes 0 and its
                // button is deactivated, so the picker no longer offers a gun with no stock.
                lastGun.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.scar;
                if (dataBase.scar <= 0)
                {
                    lastGun.SetActive(false);
                }
                break;
            case "AWM":
                dataBase.awm--;
                dataBase.awmTemp++;
                lastGun.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.awm;
                if (dataBase.awm <= 0)
                {
                    lastGun.SetActive(false);
                }
                // Only AWM, M82A1 and RailGun2 set the static PlayerControl.isSniper flag.
                // RailGun1 and the other guns leave it as it was, and this method never sets it
                // back to false.
                PlayerControl.isSniper = true;//狙击枪更改摄像机范围设定
                break;
            case "M870":
                dataBase.m870--;
                dataBase.m870Temp++;
                lastGun.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m870;
                if (dataBase.m870 <= 0)
                {
                    lastGun.SetActive(false);
                }
                break;
            case "AK12":
                dataBase.ak12--;
                dataBase.ak12Temp++;
                lastGun.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ak12;
                if (dataBase.ak12 <= 0)
                {
                    lastGun.SetActive(false);
                }
                break;
            case "SPAS12":
                dataBase.spas12--;
                dataBase.spas12Temp++;
                lastGun.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.spas12;
                if (dataBase.spas12 <= 0)
                {
                    lastGun.SetActive(false);
                }
                break;
            case "M249":
                dataBase.m249--;
                dataBase.m249Temp++;
                lastGun.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m249;
                if (dataBase.m249 <= 0)
                {
                    lastGun.SetActive(false);
                }
                break;
            case "M82A1":
                dataBase.m82a1--;
                dataBase.m82a1Temp++;
                lastGun.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m82a1;
                if (dataBase.m82a1 <= 0)
                {
                    lastGun.SetActive(false);
                }
                PlayerControl.isSniper = true;//狙击枪更改摄像机范围设定
                break;
            case "RailGun1":
                dataBase.railGun1--;
                dataBase.railGun1Temp++;
                lastGun.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun1;
                if (dataBase.railGun1 <= 0)
                {
                    lastGun.SetActive(false);
                }
                break;
            case "RailGun2":
                dataBase.railGun2--;
                dataBase.railGun2Temp++;
                lastGun.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun2;
                if (dataBase.railGun2 <= 0)
                {
                    lastGun.SetActive(false);
                }
                PlayerControl.isSniper = true;//狙击枪更改摄像机范围设定
                break;
        }
        //更改枪械Prefab
        playerControl.SoldierControl(selectedGun);
        //关闭UI画面
        uiDisplay.SetActive(false);
    }
    //弹出枪械选择面板
    public void ShowGunSelect()
    {
        // Only activates the panel object. It neither resets the highlight nor rewrites any
        // labels; GunSelectRefresh and ItemRefresh do those things separately.
        uiDisplay.SetActive(true);
    }
    //枪械选择面板刷新
    public void GunSelectRefresh()
    {
        // Returns the picker to its default. The current highlight is painted plain white (1, 1,
        // 1), lastGun goes back to the button saved in Start, selectedGun becomes "UMP45", and
        // that button is greyed to 0.3. The white step must come before lastGun is reassigned, or
        // the old button would keep its grey. The saved button needs to be the UMP45 entry,
        // because CompleteSelect takes stock by selectedGun but writes the label on lastGun.
        // SelectGun uses 0.8 rather than white for an unselected button, so the two paths leave
        // different shades.
        colorBlock = lastGun.GetComponent<Button>().colors;
        colorBlock.normalColor = new Color(1f, 1f, 1f, 1);
        colorBlock.highlightedColor = new Color(1f, 1f, 1f, 1);
        lastGun.GetComponent<Button>().colors = colorBlock;
        lastGun = lastGunTemp;
        selectedGun = "UMP45";
        colorBlock = lastGun.GetComponent<Button>().colors;
        colorBlock.normalColor = new Color(0.3f, 0.3f, 0.3f, 1);
        colorBlock.highlightedColor = new Color(0.3f, 0.3f, 0.3f, 1);
        lastGun.GetComponent<Button>().colors = colorBlock;
    }
    //道具刷新
    public void ItemRefresh()
    {

        //注意这一块循环语句
        for (int i = 0; i < gunSelectInital.Length; i++)
        {
            // Re-reads only the Grenade and InGrenade counts. This class never changes either
            // count, so any new value shown comes from outside it. The method can hide an entry
            // and its item object when the count reaches zero, but it never shows them again if
            // the count later rises.
            switch (gunSelectInital[i].name)
            {
                case "Grenade":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.grenade;
                    if (dataBase.grenade <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                        item01.SetActive(false);
                    }
                    break;
                case "InGrenade":
                    gunSelectInital[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.inGrenade;
                    if (dataBase.inGrenade <= 0)
                    {
                        gunSelectInital[i].SetActive(false);
                        item02.SetActive(false);
                    }
                    break;
            }
        }
    }

    //commander gun
    public void CommanderGunRefresh(TunnelControl tunnelCtrl)
    {
        // Binds the panel to a tunnel and redraws it. This is the only place tunnelControl is
        // assigned. If BuildAdd, CommanderBuild, CommanderCancel or BuildProgressCheck run before
        // it, dereferencing the null field throws a NullReferenceException.
        tunnelControl = tunnelCtrl;
        if (!tunnelCtrl.isBuilding)
        {
            // With no build running, any selections staged by BuildAdd are dropped: merInBuilding
            // is cleared here and willBuildAmount at the end of the method. The mercenary label
            // then shows the plain stock.
            merInBuilding = 0;
            mercenariesAmount.text = dataBase.mercenaries.ToString();
        }
        else
        {
            // Restarts the progress poll for a build that is already under way. Calling
            // CancelInvoke first stops repeated calls from stacking extra repeating invokes. Both
            // calls find the method by its string name, so renaming BuildProgressCheck breaks them
            // without a compile error.
            CancelInvoke("BuildProgressCheck");
            InvokeRepeating("BuildProgressCheck", 0.001f, 0.1f);
            merInBuilding = 0;
            // merInBuilding is rebuilt as the sum of buildings, one mercenary per gun, so
            // CommanderCancel can later return the right number of mercenaries.
            for (int i = 0; i < tunnelCtrl.buildings.Length; i++)
            {
                merInBuilding += tunnelCtrl.buildings[i];
            }
            // CommanderBuild has already taken the committed mercenaries out of
            // dataBase.mercenaries. The label therefore adds them back and shows the deduction in
            // red rich text, so 2 left with 3 committed reads "5 (-3)".
            mercenariesAmount.text = (dataBase.mercenaries + merInBuilding).ToString() + "<color=#ff0000ff> (-" + merInBuilding + ")</color>";
        }

        //注意这一块循环语句
        for (int i = 0; i < commanderBuild.Length; i++)
        {
            // buildings is read with the same index as commanderBuild, so the two arrays must line
            // up and buildings must be at least as long. A slot with guns in the tunnel shows
            // stock plus committed, with the committed part in red: ump45 = 1 and buildings[0] = 2
            // reads "X3 (-2)". A slot with none in the tunnel shows plain stock.
            switch (commanderBuild[i].name)
            {

                case "UMP45":
                    if (tunnelCtrl.buildings[i] > 0)
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + (dataBase.ump45 + tunnelCtrl.buildings[i]).ToString() + "<color=#ff0000ff> (-" + tunnelCtrl.buildings[i] + ")</color>";
                    }
                    else
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ump45;
                    }

                    // Unlike Start, this both hides and re-shows buttons. A button stays visible
                    // while stock plus committed is above zero. A gun whose whole stock is in the
                    // tunnel therefore still appears, and a gun restocked after being hidden comes
                    // back.
                    if (dataBase.ump45 + tunnelCtrl.buildings[i] <= 0)
                    {
                        commanderBuild[i].SetActive(false);
                    }
                    else
                    {
                        commanderBuild[i].SetActive(true);
                    }
                    break;

                case "Scar":
                    if (tunnelCtrl.buildings[i] > 0)
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + (dataBase.scar + tunnelCtrl.buildings[i]).ToString() + "<color=#ff0000ff> (-" + tunnelCtrl.buildings[i] + ")</color>";
                    }
                    else
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.scar;
                    }

                    if (dataBase.scar + tunnelCtrl.buildings[i] <= 0)
                    {
                        commanderBuild[i].SetActive(false);
                    }
                    else
                    {
                        commanderBuild[i].SetActive(true);
                    }
                    break;

                case "AWM":
                    if (tunnelCtrl.buildings[i] > 0)
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + (dataBase.awm + tunnelCtrl.buildings[i]).ToString() + "<color=#ff0000ff> (-" + tunnelCtrl.buildings[i] + ")</color>";
                    }
                    else
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.awm;
                    }

                    if (dataBase.awm + tunnelCtrl.buildings[i] <= 0)
                    {
                        commanderBuild[i].SetActive(false);
                    }
                    else
                    {
                        commanderBuild[i].SetActive(true);
                    }
                    break;

                case "M870":
                    if (tunnelCtrl.buildings[i] > 0)
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + (dataBase.m870 + tunnelCtrl.buildings[i]).ToString() + "<color=#ff0000ff> (-" + tunnelCtrl.buildings[i] + ")</color>";
                    }
                    else
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m870;
                    }

                    if (dataBase.m870 + tunnelCtrl.buildings[i] <= 0)
                    {
                        commanderBuild[i].SetActive(false);
                    }
                    else
                    {
                        commanderBuild[i].SetActive(true);
                    }
                    break;

                case "AK12":
                    if (tunnelCtrl.buildings[i] > 0)
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + (dataBase.ak12 + tunnelCtrl.buildings[i]).ToString() + "<color=#ff0000ff> (-" + tunnelCtrl.buildings[i] + ")</color>";
                    }
                    else
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ak12;
                    }

                    if (dataBase.ak12 + tunnelCtrl.buildings[i] <= 0)
                    {
                        commanderBuild[i].SetActive(false);
                    }
                    else
                    {
                        commanderBuild[i].SetActive(true);
                    }
                    break;

                case "SPAS12":
                    if (tunnelCtrl.buildings[i] > 0)
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + (dataBase.spas12 + tunnelCtrl.buildings[i]).ToString() + "<color=#ff0000ff> (-" + tunnelCtrl.buildings[i] + ")</color>";
                    }
                    else
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.spas12;
                    }

                    if (dataBase.spas12 + tunnelCtrl.buildings[i] <= 0)
                    {
                        commanderBuild[i].SetActive(false);
                    }
                    else
                    {
                        commanderBuild[i].SetActive(true);
                    }
                    break;

                case "M249":
                    if (tunnelCtrl.buildings[i] > 0)
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + (dataBase.m249 + tunnelCtrl.buildings[i]).ToString() + "<color=#ff0000ff> (-" + tunnelCtrl.buildings[i] + ")</color>";
                    }
                    else
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m249;
                    }

                    if (dataBase.m249 + tunnelCtrl.buildings[i] <= 0)
                    {
                        commanderBuild[i].SetActive(false);
                    }
                    else
                    {
                        commanderBuild[i].SetActive(true);
                    }
                    break;

                case "M82A1":
                    if (tunnelCtrl.buildings[i] > 0)
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + (dataBase.m82a1 + tunnelCtrl.buildings[i]).ToString() + "<color=#ff0000ff> (-" + tunnelCtrl.buildings[i] + ")</color>";
                    }
                    else
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m82a1;
                    }

                    if (dataBase.m82a1 + tunnelCtrl.buildings[i] <= 0)
                    {
                        commanderBuild[i].SetActive(false);
                    }
                    else
                    {
                        commanderBuild[i].SetActive(true);
                    }
                    break;

                case "RailGun1":
                    if (tunnelCtrl.buildings[i] > 0)
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + (dataBase.railGun1 + tunnelCtrl.buildings[i]).ToString() + "<color=#ff0000ff> (-" + tunnelCtrl.buildings[i] + ")</color>";
                    }
                    else
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun1;
                    }

                    if (dataBase.railGun1 + tunnelCtrl.buildings[i] <= 0)
                    {
                        commanderBuild[i].SetActive(false);
                    }
                    else
                    {
                        commanderBuild[i].SetActive(true);
                    }
                    break;

                case "RailGun2":
                    if (tunnelCtrl.buildings[i] > 0)
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + (dataBase.railGun2 + tunnelCtrl.buildings[i]).ToString() + "<color=#ff0000ff> (-" + tunnelCtrl.buildings[i] + ")</color>";
                    }
                    else
                    {
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun2;
                    }

                    if (dataBase.railGun2 + tunnelCtrl.buildings[i] <= 0)
                    {
                        commanderBuild[i].SetActive(false);
                    }
                    else
                    {
                        commanderBuild[i].SetActive(true);
                    }
                    break;
            }
        }
        // Staged counts are cleared on every refresh, whether or not a build is running, so
        // selections from BuildAdd never carry over to another tunnel.
        for (int i = 0; i < willBuildAmount.Length; i++)
        {
            willBuildAmount[i] = 0;
        }
    }

    /// <summary>
    /// Stages one more gun of the clicked type without touching DataBase. Each accepted click adds
    /// one to that gun's fixed willBuildAmount slot and one to merInBuilding, so each gun costs one
    /// mercenary. The check compares the staged count with the gun stock only; whether there are
    /// enough mercenaries is checked later, in CommanderBuild.
    /// </summary>
    public void BuildAdd(GameObject gunObj)
    {
        if (!tunnelControl.isBuilding)
        {
            switch (gunObj.name)
            {

                case "UMP45":
                    // Refuses the click once staging would go past the stock. With ump45 = 2, the
                    // first two clicks show "X2 (-1)" and then "X2 (-2)", and a third shows the
                    // not-enough message instead. Unlike the picker, UMP45 has no minimum here, so
                    // zero stock refuses every click.
                    if (willBuildAmount[0] + 1 > dataBase.ump45)
                    {
                        // The message is picked by DataBase.dataBaseScript.language: 0 for
                        // English, 1 for Chinese. Any other value leaves the attention text as it
                        // was, but WordsAlpha.Run is still called on the attention object, which
                        // must carry both components.
                        if (DataBase.dataBaseScript.language == 0)
                        {
                            attention.GetComponent<Text>().text = "No enough Guns!";
                        }
                        else if (DataBase.dataBaseScript.language == 1)
                        {
                            attention.GetComponent<Text>().text = "没有足够的枪!";
                        }
                        attention.GetComponent<WordsAlpha>().Run();//没有足够的枪!
                    }
                    else
                    {
                        willBuildAmount[0]++;
                        // The stock number on screen stays the same because nothing is spent yet;
                        // only the red suffix grows. The mercenary label likewise shows the
                        // current stock with the pending total in red. CommanderGunRefresh's
                        // building view differs: it adds the committed mercenaries back in.
                        gunObj.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ump45 + "<color=#ff0000ff> (-" + willBuildAmount[0] + ")</color>";
                        merInBuilding++;
                        mercenariesAmount.text = dataBase.mercenaries.ToString() + "<color=#ff0000ff> (-" + merInBuilding + ")</color>";
                    }
                    break;

                // Slots 1 to 9 follow the same pattern. The fixed index in each case is what ties
                // a gun name to its position in commanderBuild.
                case "Scar":
                    if (willBuildAmount[1] + 1 > dataBase.scar)
                    {
                        if (DataBase.dataBaseScript.language == 0)
                        {
                            attention.GetComponent<Text>().text = "No enough Guns!";
                        }
                        else if (DataBase.dataBaseScript.language == 1)
                        {
                            attention.GetComponent<Text>().text = "没有足够的枪!";
                        }
                        attention.GetComponent<WordsAlpha>().Run();//没有足够的枪!
                    }
                    else
                    {
                        willBuildAmount[1]++;
                        gunObj.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.scar + "<color=#ff0000ff> (-" + willBuildAmount[1] + ")</color>";
                        merInBuilding++;
                        mercenariesAmount.text = dataBase.mercenaries.ToString() + "<color=#ff0000ff> (-" + merInBuilding + ")</color>";
                    }
                    break;

                case "AWM":
                    if (willBuildAmount[2] + 1 > dataBase.awm)
                    {
                        if (DataBase.dataBaseScript.language == 0)
                        {
                            attention.GetComponent<Text>().text = "No enough Guns!";
                        }
                        else if (DataBase.dataBaseScript.language == 1)
                        {
                            attention.GetComponent<Text>().text = "没有足够的枪!";
                        }
                        attention.GetComponent<WordsAlpha>().Run();//没有足够的枪!
                    }
                    else
                    {
                        willBuildAmount[2]++;
                        gunObj.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.awm + "<color=#ff0000ff> (-" + willBuildAmount[2] + ")</color>";
                        merInBuilding++;
                        mercenariesAmount.text = dataBase.mercenaries.ToString() + "<color=#ff0000ff> (-" + merInBuilding + ")</color>";
                    }
                    break;

                case "M870":
                    if (willBuildAmount[3] + 1 > dataBase.m870)
                    {
                        if (DataBase.dataBaseScript.language == 0)
                        {
                            attention.GetComponent<Text>().text = "No enough Guns!";
                        }
                        else if (DataBase.dataBaseScript.language == 1)
                        {
                            attention.GetComponent<Text>().text = "没有足够的枪!";
                        }
                        attention.GetComponent<WordsAlpha>().Run();//没有足够的枪!
                    }
                    else
                    {
                        willBuildAmount[3]++;
                        gunObj.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m870 + "<color=#ff0000ff> (-" + willBuildAmount[3] + ")</color>";
                        merInBuilding++;
                        mercenariesAmount.text = dataBase.mercenaries.ToString() + "<color=#ff0000ff> (-" + merInBuilding + ")</color>";
                    }
                    break;

                case "AK12":
                    if (willBuildAmount[4] + 1 > dataBase.ak12)
                    {
                        if (DataBase.dataBaseScript.language == 0)
                        {
                            attention.GetComponent<Text>().text = "No enough Guns!";
                        }
                        else if (DataBase.dataBaseScript.language == 1)
                        {
                            attention.GetComponent<Text>().text = "没有足够的枪!";
                        }
                        attention.GetComponent<WordsAlpha>().Run();//没有足够的枪!
                    }
                    else
                    {
                        willBuildAmount[4]++;
                        gunObj.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ak12 + "<color=#ff0000ff> (-" + willBuildAmount[4] + ")</color>";
                        merInBuilding++;
                        mercenariesAmount.text = dataBase.mercenaries.ToString() + "<color=#ff0000ff> (-" + merInBuilding + ")</color>";
                    }
                    break;

                case "SPAS12":
                    if (willBuildAmount[5] + 1 > dataBase.spas12)
                    {
                        if (DataBase.dataBaseScript.language == 0)
                        {
                            attention.GetComponent<Text>().text = "No enough Guns!";
                        }
                        else if (DataBase.dataBaseScript.language == 1)
                        {
                            attention.GetComponent<Text>().text = "没有足够的枪!";
                        }
                        attention.GetComponent<WordsAlpha>().Run();//没有足够的枪!
                    }
                    else
                    {
                        willBuildAmount[5]++;
                        gunObj.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.spas12 + "<color=#ff0000ff> (-" + willBuildAmount[5] + ")</color>";
                        merInBuilding++;
                        mercenariesAmount.text = dataBase.mercenaries.ToString() + "<color=#ff0000ff> (-" + merInBuilding + ")</color>";
                    }
                    break;

                case "M249":
                    if (willBuildAmount[6] + 1 > dataBase.m249)
                    {
                        if (DataBase.dataBaseScript.language == 0)
                        {
                            attention.GetComponent<Text>().text = "No enough Guns!";
                        }
                        else if (DataBase.dataBaseScript.language == 1)
                        {
                            attention.GetComponent<Text>().text = "没有足够的枪!";
                        }
                        attention.GetComponent<WordsAlpha>().Run();//没有足够的枪!
                    }
                    else
                    {
                        willBuildAmount[6]++;
                        gunObj.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m249 + "<color=#ff0000ff> (-" + willBuildAmount[6] + ")</color>";
                        merInBuilding++;
                        mercenariesAmount.text = dataBase.mercenaries.ToString() + "<color=#ff0000ff> (-" + merInBuilding + ")</color>";
                    }
                    break;

                case "M82A1":
                    if (willBuildAmount[7] + 1 > dataBase.m82a1)
                    {
                        if (DataBase.dataBaseScript.language == 0)
                        {
                            attention.GetComponent<Text>().text = "No enough Guns!";
                        }
                        else if (DataBase.dataBaseScript.language == 1)
                        {
                            attention.GetComponent<Text>().text = "没有足够的枪!";
                        }
                        attention.GetComponent<WordsAlpha>().Run();//没有足够的枪!
                    }
                    else
                    {
                        willBuildAmount[7]++;
                        gunObj.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m82a1 + "<color=#ff0000ff> (-" + willBuildAmount[7] + ")</color>";
                        merInBuilding++;
                        mercenariesAmount.text = dataBase.mercenaries.ToString() + "<color=#ff0000ff> (-" + merInBuilding + ")</color>";
                    }
                    break;

                case "RailGun1":
                    if (willBuildAmount[8] + 1 > dataBase.railGun1)
                    {
                        if (DataBase.dataBaseScript.language == 0)
                        {
                            attention.GetComponent<Text>().text = "No enough Guns!";
                        }
                        else if (DataBase.dataBaseScript.language == 1)
                        {
                            attention.GetComponent<Text>().text = "没有足够的枪!";
                        }
                        attention.GetComponent<WordsAlpha>().Run();//没有足够的枪!
                    }
                    else
                    {
                        willBuildAmount[8]++;
                        gunObj.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun1 + "<color=#ff0000ff> (-" + willBuildAmount[8] + ")</color>";
                        merInBuilding++;
                        mercenariesAmount.text = dataBase.mercenaries.ToString() + "<color=#ff0000ff> (-" + merInBuilding + ")</color>";
                    }
                    break;

                case "RailGun2":
                    if (willBuildAmount[9] + 1 > dataBase.railGun2)
                    {
                        if (DataBase.dataBaseScript.language == 0)
                        {
                            attention.GetComponent<Text>().text = "No enough Guns!";
                        }
                        else if (DataBase.dataBaseScript.language == 1)
                        {
                            attention.GetComponent<Text>().text = "没有足够的枪!";
                        }
                        attention.GetComponent<WordsAlpha>().Run();//没有足够的枪!
                    }
                    else
                    {
                        willBuildAmount[9]++;
                        gunObj.transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun2 + "<color=#ff0000ff> (-" + willBuildAmount[9] + ")</color>";
                        merInBuilding++;
                        mercenariesAmount.text = dataBase.mercenaries.ToString() + "<color=#ff0000ff> (-" + merInBuilding + ")</color>";
                    }
                    break;
            }
        }
        else
        {
            // While a build is running, staging is refused outright. This keeps merInBuilding
            // equal to the committed total that CommanderCancel later returns.
            if (DataBase.dataBaseScript.language == 0)
            {
                attention.GetComponent<Text>().text = "Can not operate it when in the building state!";
            }
            else if (DataBase.dataBaseScript.language == 1)
            {
                attention.GetComponent<Text>().text = "在建造过程中无法操作它!";
            }
            attention.GetComponent<WordsAlpha>().Run();
        }
    }

    /// <summary>
    /// Commits the staged selection. It needs at least one staged gun and no more staged guns than
    /// mercenaries in stock. If either check fails, it only shows a message and leaves every
    /// counter as it was.
    /// </summary>
    public void CommanderBuild()
    {
        if (!tunnelControl.isBuilding)
        {

            // For example, with mercenaries = 2, staging two UMP45 and one Scar gives
            // merInBuilding = 3, which is refused as not enough mercenaries. With mercenaries = 3,
            // the same selection goes through.
            if (merInBuilding == 0)
            {
                if (DataBase.dataBaseScript.language == 0)
                {
                    attention.GetComponent<Text>().text = "You need select some guns above to arm your mercenaries!";
                }
                else if (DataBase.dataBaseScript.language == 1)
                {
                    attention.GetComponent<Text>().text = "你需要在上面选择一些枪械来武装你的雇佣兵!";
                }
                attention.GetComponent<WordsAlpha>().Run();
            }
            else if (merInBuilding > dataBase.mercenaries)
            {
                if (DataBase.dataBaseScript.language == 0)
                {
                    attention.GetComponent<Text>().text = "No enough mercenaries!";
                }
                else if (DataBase.dataBaseScript.language == 1)
                {
                    attention.GetComponent<Text>().text = "没有足够的雇佣兵!";
                }
                attention.GetComponent<WordsAlpha>().Run();
            }
            else
            {
                //注意这一块循环语句
                for (int i = 0; i < commanderBuild.Length; i++)
                {
                    // Each button's staged count moves from stock to its Temp counter: ump45 = 5
                    // with willBuildAmount[0] = 2 becomes ump45 = 3 and ump45Temp + 2. BuildAdd
                    // capped each staged count at the stock it saw when the button was clicked.
                    switch (commanderBuild[i].name)
                    {
                        case "UMP45":
                            dataBase.ump45 -= willBuildAmount[i];
                            dataBase.ump45Temp += willBuildAmount[i];
                            break;
                        case "Scar":
                            dataBase.scar -= willBuildAmount[i];
                            dataBase.scarTemp += willBuildAmount[i];
                            break;
                        case "AWM":
                            dataBase.awm -= willBuildAmount[i];
                            dataBase.awmTemp += willBuildAmount[i];
                            break;
                        case "M870":
                            dataBase.m870 -= willBuildAmount[i];
                            dataBase.m870Temp += willBuildAmount[i];
                            break;
                        case "AK12":
                            dataBase.ak12 -= willBuildAmount[i];
                            dataBase.ak12Temp += willBuildAmount[i];
                            break;
                        case "SPAS12":
                            dataBase.spas12 -= willBuildAmount[i];
                            dataBase.spas12Temp += willBuildAmount[i];
                            break;
                        case "M249":
                            dataBase.m249 -= willBuildAmount[i];
                            dataBase.m249Temp += willBuildAmount[i];
                            break;
                        case "M82A1":
                            dataBase.m82a1 -= willBuildAmount[i];
                            dataBase.m82a1Temp += willBuildAmount[i];
                            break;
                        case "RailGun1":
                            dataBase.railGun1 -= willBuildAmount[i];
                            dataBase.railGun1Temp += willBuildAmount[i];
                            break;
                        case "RailGun2":
                            dataBase.railGun2 -= willBuildAmount[i];
                            dataBase.railGun2Temp += willBuildAmount[i];
                            break;

                    }
                }

                //雇佣兵
                dataBase.mercenaries -= merInBuilding;
                // Mercenaries move the same way, one per staged gun, so for guns and mercenaries
                // alike, stock plus Temp is unchanged by this step.
                dataBase.mercenariesTemp += merInBuilding;

                // Copies the staged counts into the tunnel by position. The loop runs over
                // buildings.Length, so willBuildAmount, which is sized to commanderBuild, must be
                // at least that long. willBuildAmount is not cleared here; BuildAdd refuses clicks
                // while a build runs, and CommanderGunRefresh or CommanderCancel clears it.
                for (int i = 0; i < tunnelControl.buildings.Length; i++)
                {
                    tunnelControl.buildings[i] = willBuildAmount[i];
                }
                // isBuilding is set before the poll starts. BuildProgressCheck treats a false
                // isBuilding as a finished build, so without this the first poll, 0.001 s later,
                // would end the build at once.
                tunnelControl.isBuilding = true;
                // Polls every 0.1 s. No CancelInvoke comes before this call, and the isBuilding
                // guard above means this point is reached only when isBuilding was false.
                InvokeRepeating("BuildProgressCheck", 0.001f, 0.1f);
                // Building runs last, after stock, mercenaries and the buildings array are
                // committed and isBuilding is true.
                tunnelControl.Building();
            }
        }
        else
        {
            if (DataBase.dataBaseScript.language == 0)
            {
                attention.GetComponent<Text>().text = "Can not operate it when in the building state!";
            }
            else if (DataBase.dataBaseScript.language == 1)
            {
                attention.GetComponent<Text>().text = "在建造过程中无法操作它!";
            }
            attention.GetComponent<WordsAlpha>().Run();
        }
    }

    /// <summary>
    /// Does one of two things, depending on tunnelControl.isBuilding. During a build it undoes
    /// CommanderBuild: each committed count goes from the Temp counter back to stock, mercenaries
    /// go back the same way, polling stops and the tunnel is told to cancel. With no build running,
    /// it only discards BuildAdd's staged counts and redraws the labels, because staging never
    /// touched DataBase.
    /// </summary>
    public void CommanderCancel()
    {
        if (tunnelControl.isBuilding)
        {
            //注意这一块循环语句
            for (int i = 0; i < commanderBuild.Length; i++)
            {
                switch (commanderBuild[i].name)
                {
                    case "UMP45":
                        // For example, ump45 = 3, ump45Temp = 2 and buildings[0] = 2 become ump45
                        // = 5 and ump45Temp = 0, and the label is redrawn without the red suffix.
                        // Buttons hidden earlier are not shown again by this method.
                        dataBase.ump45 += tunnelControl.buildings[i];
                        dataBase.ump45Temp -= tunnelControl.buildings[i];
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ump45;
                        break;
                    case "Scar":
                        dataBase.scar += tunnelControl.buildings[i];
                        dataBase.scarTemp -= tunnelControl.buildings[i];
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.scar;
                        break;
                    case "AWM":
                        dataBase.awm += tunnelControl.buildings[i];
                        dataBase.awmTemp -= tunnelControl.buildings[i];
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.awm;
                        break;
                    case "M870":
                        dataBase.m870 += tunnelControl.buildings[i];
                        dataBase.m870Temp -= tunnelControl.buildings[i];
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m870;
                        break;
                    case "AK12":
                        dataBase.ak12 += tunnelControl.buildings[i];
                        dataBase.ak12Temp -= tunnelControl.buildings[i];
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ak12;
                        break;
                    case "SPAS12":
                        dataBase.spas12 += tunnelControl.buildings[i];
                        dataBase.spas12Temp -= tunnelControl.buildings[i];
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.spas12;
                        break;
                    case "M249":
                        dataBase.m249 += tunnelControl.buildings[i];
                        dataBase.m249Temp -= tunnelControl.buildings[i];
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m249;
                        break;
                    case "M82A1":
                        dataBase.m82a1 += tunnelControl.buildings[i];
                        dataBase.m82a1Temp -= tunnelControl.buildings[i];
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m82a1;
                        break;
                    case "RailGun1":
                        dataBase.railGun1 += tunnelControl.buildings[i];
                        dataBase.railGun1Temp -= tunnelControl.buildings[i];
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun1;
                        break;
                    case "RailGun2":
                        dataBase.railGun2 += tunnelControl.buildings[i];
                        dataBase.railGun2Temp -= tunnelControl.buildings[i];
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun2;
                        break;

                }
            }
            // Standby is written directly because the poll that would otherwise write it is
            // cancelled below.
            progressCheck.text = "Standby";
            // Relies on merInBuilding still equalling the committed mercenaries. CommanderBuild
            // sets it, or CommanderGunRefresh rebuilds it by summing buildings, and BuildAdd
            // cannot change it while a build runs.
            dataBase.mercenaries += merInBuilding;
            dataBase.mercenariesTemp -= merInBuilding;
            merInBuilding = 0;
            mercenariesAmount.text = dataBase.mercenaries.ToString();
            for (int i = 0; i < willBuildAmount.Length; i++)
            {
                willBuildAmount[i] = 0;
            }
            // The progress poll is stopped here before the tunnel is told to cancel. This method
            // does not clear tunnelControl.isBuilding itself.
            CancelInvoke("BuildProgressCheck");
            tunnelControl.CancelBuild();
        }
        else
        {
            //注意这一块循环语句
            for (int i = 0; i < commanderBuild.Length; i++)
            {
                // With no build running, labels return to plain stock and staged counts are
                // cleared. DataBase is left untouched because BuildAdd only changed
                // willBuildAmount and merInBuilding.
                switch (commanderBuild[i].name)
                {
                    case "UMP45":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ump45;
                        break;
                    case "Scar":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.scar;
                        break;
                    case "AWM":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.awm;
                        break;
                    case "M870":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m870;
                        break;
                    case "AK12":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ak12;
                        break;
                    case "SPAS12":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.spas12;
                        break;
                    case "M249":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m249;
                        break;
                    case "M82A1":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m82a1;
                        break;
                    case "RailGun1":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun1;
                        break;
                    case "RailGun2":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun2;
                        break;

                }
            }
            merInBuilding = 0;
            // Shows the plain mercenary stock again, since nothing is staged any more.
            mercenariesAmount.text = dataBase.mercenaries.ToString();
            for (int i = 0; i < willBuildAmount.Length; i++)
            {
                willBuildAmount[i] = 0;
            }
        }
    }

    /// <summary>
    /// Called by name through InvokeRepeating every 0.1 s while a build runs. It writes the
    /// tunnel's percent first. Once tunnelControl.isBuilding reads false, it treats the build as
    /// finished: it redraws labels from current stock, hides buttons at zero, clears staged state,
    /// shows Standby and cancels its own repeating invoke.
    /// </summary>
    void BuildProgressCheck()
    {
        // The percent is inserted as the tunnel reports it, inside a red rich-text tag. A value of
        // 40 reads "Building(40%)", with the bracketed part in red.
        progressCheck.text = "Building<color=#ff0000ff>(" + tunnelControl.percent + "%)</color>";
        if (!tunnelControl.isBuilding)
        {
            //注意这一块循环语句
            for (int i = 0; i < commanderBuild.Length; i++)
            {
                switch (commanderBuild[i].name)
                {
                    case "UMP45":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ump45;
                        // Stock was already reduced at commit time, so a gun whose whole stock
                        // went into the tunnel is hidden now. Unlike CommanderGunRefresh, this
                        // branch never shows a button again, and it does not touch the Temp
                        // counters.
                        if (dataBase.ump45 <= 0)
                        {
                            commanderBuild[i].SetActive(false);
                        }
                        break;
                    case "Scar":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.scar;
                        if (dataBase.scar <= 0)
                        {
                            commanderBuild[i].SetActive(false);
                        }
                        break;
                    case "AWM":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.awm;
                        if (dataBase.awm <= 0)
                        {
                            commanderBuild[i].SetActive(false);
                        }
                        break;
                    case "M870":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m870;
                        if (dataBase.m870 <= 0)
                        {
                            commanderBuild[i].SetActive(false);
                        }
                        break;
                    case "AK12":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.ak12;
                        if (dataBase.ak12 <= 0)
                        {
                            commanderBuild[i].SetActive(false);
                        }
                        break;
                    case "SPAS12":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.spas12;
                        if (dataBase.spas12 <= 0)
                        {
                            commanderBuild[i].SetActive(false);
                        }
                        break;
                    case "M249":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m249;
                        if (dataBase.m249 <= 0)
                        {
                            commanderBuild[i].SetActive(false);
                        }
                        break;
                    case "M82A1":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.m82a1;
                        if (dataBase.m82a1 <= 0)
                        {
                            commanderBuild[i].SetActive(false);
                        }
                        break;
                    case "RailGun1":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun1;
                        if (dataBase.railGun1 <= 0)
                        {
                            commanderBuild[i].SetActive(false);
                        }
                        break;
                    case "RailGun2":
                        commanderBuild[i].transform.FindChild("Amount").GetComponent<Text>().text = "X" + dataBase.railGun2;
                        if (dataBase.railGun2 <= 0)
                        {
                            commanderBuild[i].SetActive(false);
                        }
                        break;

                }
            }
            // Clears the same staged state as CommanderCancel, so the next BuildAdd starts from
            // zero. Unlike CommanderCancel, this branch does not add merInBuilding back to
            // dataBase.mercenaries.
            merInBuilding = 0;
            mercenariesAmount.text = dataBase.mercenaries.ToString();
            for (int i = 0; i < willBuildAmount.Length; i++)
            {
                willBuildAmount[i] = 0;
            }
            // Overwrites the percent text written at the top of this same call, so a finished
            // build shows Standby rather than its last percentage.
            progressCheck.text = "Standby";
            // Stopping the repeat from inside the invoked method ends future calls. Without it,
            // the next call would put the Building text back and run this branch again every 0.1
            // s.
            CancelInvoke("BuildProgressCheck");
        }
    }

}
