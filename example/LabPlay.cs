using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The role UI of "Lab": the mercenary's gun choice, fire / aim / reload / grenade buttons and the
/// exit confirmation; the commander's group and base panels; plus the scene effects that belong to
/// the match (the elevator, the draggable radar).
/// </summary>
public static partial class LabScene
{
    /// <summary>The guns in the order GunSelect's build slots and GroupData's GiveGun number them.</summary>
    static readonly string[] gunOrder = { "UMP45", "Scar", "AWM", "M870", "AK12", "SPAS12", "M249", "M82A1", "RailGun1", "RailGun2" };

    static partial void BuildRoleUI()
    {
        // The mercenary's gun choice: a button a gun with its stock ("Amount"), the two grenade
        // stocks, and Complete. The UMP45 starts chosen (dark).
        var choice = new GameObject[gunOrder.Length + 2];
        for (int i = 0; i < gunOrder.Length; i++)
        {
            var b = AmountButton(gunOrder[i], gunSelectPanel);
            b.onClick.AddPersistentListener(gunSelect, "SelectGun", b.gameObject);
            choice[i] = b.gameObject;
        }
        choice[gunOrder.Length] = AmountPanel("Grenade", gunSelectPanel);
        choice[gunOrder.Length + 1] = AmountPanel("InGrenade", gunSelectPanel);
        Button("Complete", gunSelectPanel, "Complete", gunSelect, "CompleteSelect");
        gunSelect.gunSelectInital = choice;
        gunSelect.lastGun = choice[0];
        Dark(choice[0].GetComponent<Button>());

        // The mercenary's controls: fire while the finger is down, aim, reload by tapping the gun,
        // the two grenades.
        var fire = Add<EventTrigger>(playerControl.fire);
        fire.triggers.Add(Trigger(EventTriggerType.PointerDown, "Fire"));
        fire.triggers.Add(Trigger(EventTriggerType.PointerUp, "StopFire"));
        Add<Button>(playerControl.aim).onClick.AddPersistentListener(cameraCollider, "Aim");
        // "Gun" stays up with its "Ammo" count (a gun finds it by path when a mercenary takes it
        // over); the gun picture in it shows while a mercenary is played. Tapping it reloads.
        var gunBox = playerControl.gun;
        gunBox.SetActive(true);
        Add<Button>(gunBox).onClick.AddPersistentListener(playerControl, "Reload");
        playerControl.gun = Panel("Weapon", gunBox.transform, false);
        gunSelect.item01 = Button("Item01", soldierUI, "Grenade", playerControl, "Item01").gameObject;
        gunSelect.item02 = Button("Item02", soldierUI, "Freeze", playerControl, "Item02").gameObject;
        // The radar can be dragged where the player likes it.
        Add<NewBehaviourScript>(soldierUI.Find("Radar").gameObject);

        // The exit confirmation that the back key opens.
        Label("Text", exitPanel, "Leave the match?");
        Button("Yes", exitPanel, "Yes", playerControl, "Exit");
        Button("No", exitPanel, "No", playerControl, "ExitBack");

        // The commander's group panel: "Group" stays up with the selected group's AI state (GroupData
        // finds Group/AI/Text whenever a group appears); its "Control" part shows while a group is
        // selected: AI on / off, the detail camera, unselect.
        var group = Panel("Control", playerControl.groupCtrlUI.transform).transform;
        playerControl.groupCtrlUI = group.gameObject;
        Button("AIOn", group, "AI On", playerControl, "GroupAIOn");
        Button("AIOff", group, "AI Off", playerControl, "GroupAIOff");
        Button("Detail", group, "Detail", playerControl, "StartDetailControl");
        Button("Unselect", group, "Back", playerControl, "Unselected");

        // The commander's own base: a build button a gun (stock in "Amount"), Build and Cancel.
        var baseUI = playerControl.baseCtrlUI.transform;
        var build = new GameObject[gunOrder.Length];
        for (int i = 0; i < gunOrder.Length; i++)
        {
            var b = AmountButton(gunOrder[i], baseUI);
            b.onClick.AddPersistentListener(gunSelect, "BuildAdd", b.gameObject);
            build[i] = b.gameObject;
        }
        gunSelect.commanderBuild = build;
        Button("Build", baseUI, "Build", gunSelect, "CommanderBuild");
        Button("Cancel", baseUI, "Cancel", gunSelect, "CommanderCancel");

        BuildElevator();
    }

    /// <summary>A lift in the middle of the map, where squads pass: a unit that steps on it starts it, five seconds later it rises to the roof.</summary>
    static void BuildElevator()
    {
        var lift = Obj("Elevator", null, new Vector3(0, 0, 37));
        var platform = Obj("Platform", lift.transform);
        platform.layer = Ground; platform.tag = "Environment";
        Add<BoxCollider>(platform, b => { b.center = new Vector3(0, -0.1f, 0); b.size = new Vector3(4, 0.2f, 4); });
        // The pad's trigger is low and on layer 2 (Ignore Raycast), so shots and sight lines pass over it.
        var pad = Obj("Pad", platform.transform);
        pad.layer = 2;
        Add<BoxCollider>(pad, b => { b.isTrigger = true; b.center = new Vector3(0, 0.25f, 0); b.size = new Vector3(4, 0.5f, 4); });
        Add<Elevator>(pad, e => { e.elevatorObj = platform; e.heigh = 10; e.speed = 1; });
    }

    static Button AmountButton(string name, Transform parent)
    {
        var b = Button(name, parent, name);
        Label("Amount", b.transform, "X0");
        return b;
    }

    static GameObject AmountPanel(string name, Transform parent)
    {
        var p = Panel(name, parent);
        Label("Text", p.transform, name);
        Label("Amount", p.transform, "X0");
        return p;
    }

    static EventTrigger.Entry Trigger(EventTriggerType type, string method)
    {
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddPersistentListener(playerControl, method);
        return entry;
    }
}
