/*
 * Hosts matches from the menu, as commander in slot 1 or as mercenary in slots 2-4, and checks
 * building, squad control, shooting, grenades, earnings, radar and name tags. Further cases cover
 * client-side copies and the network array serialisers. Helpers turn world points into screen taps
 * and spawn one mutant through the game's own command, picking the active pooled copy nearest the
 * spawn point. Send copies SyncVar fields by reflection each frame to play the part of network
 * sync. Stock writes a save and reboots, so the menu loads it before Match hosts.
 */
using System.Linq;
using System.Reflection;
using Unity;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>The player's own roles in a match and what goes with them.</summary>
public class PlayTests : World
{
    /// <summary>
    /// Path prefixes for the commander panel, the soldier panel and the commander's base panel.
    /// </summary>
    const string CU = "/Canvas/CommanderUI/", SU = "/Canvas/SoldierUI/", Base = CU + "Base/";

    /// <summary>Hosts a game from the menu in the given lobby slot (1 commander, 2-4 mercenary) and starts the match.</summary>
    void Match(int slot)
    {
        Run("wait 0.5", "click /Canvas/Buttons/Start", "click /Canvas/StartMenu1/CreateGame", "wait 1");
        // Slot 1 needs no seat click; other slots take their lobby seat before starting.
        if (slot > 1) Run("click /Canvas/StartMenu2/Player" + slot, "wait 1");
        // Each role dismisses its own help dialog once the match starts.
        Run("click /Canvas/StartMenu2/StartButton", "wait 1.5", slot == 1 ? "click /Canvas/Help/CommanderHelp/OK" : "click /Canvas/Help/SoldierHelp/OK");
    }

    /// <summary>A finger taps the screen where the world point shows, or on a UI object.</summary>
    void Tap(Vector3 world, string ui = "")
    {
        // UI targets use their transform position as is; world points go through the main camera.
        var p = ui == "" ? Camera.main.WorldToScreenPoint(world) : Game.Find(ui).transform.position;
        // Coordinates are truncated to whole pixels, and the UI path is appended to the touch
        // command.
        string at = (int)p.x + " " + (int)p.y + " " + ui;
        // Finger 0 goes down and up at one spot in consecutive commands, which makes a tap.
        Run("touch 0 began " + at, "touch 0 ended " + at);
    }

    static BaseCheck BaseOf(int tunnel) { return Get<BaseCheck>("/Tunnel" + tunnel + "/Base"); }
    static string Shown(string path) { return Game.Show(Game.Find(path)); }

    /// <summary>Stock for the next match, as a save file the menu loads: two AWMs and one grenade of each kind.</summary>
    void Stock(bool autoFire)
    {
        var db = DataBase.dataBaseScript;
        db.awm = 2; db.grenade = 1; db.inGrenade = 1; db.autoFire = autoFire;
        db.Save();
        Game.Boot();
    }

    /// <summary>A mutant pack of one, sent by the game's own command, standing at the point.</summary>
    static EnemyState Mutant(Vector3 at)
    {
        NetworkPlayerCtrl.networkCtrl.CmdAICreatZbGroup(at, 1);
        Engine.Frame();
        // The pool may already hold active mutants, so the one nearest the spawn point is taken;
        // one frame lets the command activate it.
        return Get<ObjectPool>("/ObjectPool/ZombieNor2").pool.Where(m => m.activeSelf).OrderBy(m => Vector3.Distance(m.transform.position, at)).First().GetComponent<EnemyState>();
    }

    /// <summary>Where the centre of the screen looks at the given height: the crosshair's point.</summary>
    static Vector3 Crosshair(float height)
    {
        // (640, 360) is the centre of a 1280x720 screen.
        var ray = Camera.main.ScreenPointToRay(new Vector3(640, 360, 0));
        // Solves origin.y + t * direction.y = height for t, then drops the hit point by height to
        // ground level. A mutant standing there has the crosshair at that height on its body; e.g.
        // origin y 30, direction y -0.5 and height 1.75 give t = 56.5.
        return ray.origin + ray.direction * ((height - ray.origin.y) / ray.direction.y) - Vector3.up * height;
    }

    [Fact]
    public void CommanderClaimsBuildsSelectsMovesAndDetailsAGroup()
    {
        Match(1);
        Tap(Vector3.zero, "/Canvas/Score"); // a UI object that is no button: nothing is selected
        // The first neutral tunnel of the seven is claimed by tapping it.
        int n = Enumerable.Range(1, 7).First(i => BaseOf(i).camp == "Neutral");
        Tap(Game.Find("/Tunnel" + n).transform.position);
        Assert.Equal("Human", BaseOf(n).camp);
        Assert.Contains("Base shown", Shown(CU + "Base"));
        Assert.Contains("text=\"15\"", Shown(Base + "Mercenaries"));
        // Clicking UMP45 twice queues two guns. Build then takes one mercenary for each, 15 to 13,
        // and shows 5% after one second, so waiting 20 s reaches Standby.
        Run("click " + Base + "UMP45", "click " + Base + "UMP45", "click " + Base + "Build", "wait 1");
        Assert.Contains("Building<color=#ff0000ff>(5%)", Shown(Base + "Progress"));
        Assert.Equal(13, DataBase.dataBaseScript.mercenaries);
        Assert.True(Game.Find("/Tunnel" + n + "/Lines/LineOthers").activeSelf);
        Run("wait 20");
        Assert.Contains("Standby", Shown(Base + "Progress"));
        // The built squad is the first child of /Groups and holds the two queued units.
        var group = Game.Find("/Groups").transform.GetChild(0).GetComponent<GroupData>();
        Assert.Equal(2, group.group.Count);
        const string marker = CU + "GroupUI/GroupUI(Clone)";
        Assert.Contains("shown text=\"2\"", Shown(marker));

        // Tapping the squad's screen marker makes it DataBase.groupData and opens its control
        // panel. A later ground tap must set its target within 1 m and play the radio sound.
        Tap(Vector3.zero, marker);
        Run("wait 0.1");
        Assert.Same(group, DataBase.groupData);
        Assert.Contains("Control shown", Shown(CU + "Group/Control"));
        Tap(new Vector3(0, 0, 30));
        Assert.True(Vector3.Distance(new Vector3(0, 0, 30), group.targetPos) < 1, group.targetPos.ToString());
        Assert.True(Get<AudioSource>("/RadioSound").isPlaying);
        // Turning AI off must reach each unit's PlayerState, checked here through the first unit.
        Run("click " + CU + "Group/Control/AIOff");
        Assert.Contains("Off", Shown(CU + "Group/AI/Text"));
        Assert.False(group.group[0].GetComponent<PlayerState>().groupAIEnabled);
        Run("click " + CU + "Group/Control/AIOn");
        Assert.True(group.groupAI && group.group[0].GetComponent<PlayerState>().groupAIEnabled);

        // Detail lowers the camera below 5 m; a second click raises it above 30 m again.
        Run("click " + CU + "Group/Control/Detail", "wait 3");
        Assert.True(Camera.main.transform.position.y < 5);
        Run("click " + CU + "Group/Control/Detail", "wait 3");
        Assert.True(Camera.main.transform.position.y > 30);
    }

    [Fact]
    public void BuildingIsRefusedWithNothingQueuedOrTooFewMercenariesAndCancelReturnsStock()
    {
        Match(1);
        int n = Enumerable.Range(1, 7).First(i => BaseOf(i).camp == "Neutral");
        Tap(Game.Find("/Tunnel" + n).transform.position);
        // Build with nothing queued shows an attention message at full alpha.
        Run("click " + Base + "Build");
        Assert.Contains("You need select some guns", Shown("/Canvas/Attention"));
        Assert.Equal(1f, Get<CanvasGroup>("/Canvas/Attention").alpha);
        DataBase.dataBaseScript.mercenaries = 1;
        // One mercenary cannot man two queued guns, so the build is refused and the tunnel stays
        // idle.
        Run("click " + Base + "UMP45", "click " + Base + "UMP45", "click " + Base + "Build");
        Assert.Contains("No enough mercenaries!", Shown("/Canvas/Attention"));
        Assert.False(Get<TunnelControl>("/Tunnel" + n).isBuilding);

        DataBase.dataBaseScript.mercenaries = 15;
        // Cancel during a build gives back the queued UMP45 and its mercenary: stock returns to
        // X15 and mercenaries to 15.
        Run("click " + Base + "UMP45", "click " + Base + "Build", "wait 1", "click " + Base + "Cancel");
        Assert.Contains("text=\"X15\"", Shown(Base + "UMP45/Amount"));
        Assert.Contains("text=\"15\"", Shown(Base + "Mercenaries"));
        Assert.Contains("Standby", Shown(Base + "Progress"));
        Assert.False(Get<TunnelControl>("/Tunnel" + n).isBuilding);
        // About six seconds later the attention message has faded to alpha 0.
        Run("wait 6");
        Assert.Equal(0f, Get<CanvasGroup>("/Canvas/Attention").alpha);
    }

    [Fact]
    public void MercenaryChoosesAGunMovesFiresReloadsAimsDiesChoosesAgainAndExits()
    {
        // Autofire is off, so only the Fire button shoots; it is switched on later to check
        // autofire.
        Stock(false);
        Match(2);
        Assert.Contains("text=\"X2\"", Shown(SU + "GunSelect/AWM/Amount"));
        // Choosing an AWM takes one from stock (2 to 1) and places the player on the Target of a
        // Human-held tunnel.
        Run("click " + SU + "GunSelect/AWM", "click " + SU + "GunSelect/Complete", "wait 0.5");
        Assert.Contains("GunSelect hidden", Shown(SU + "GunSelect"));
        Assert.Equal(1, DataBase.dataBaseScript.awm);
        var me = PlayerControl.player.GetComponent<PlayerState>();
        Assert.Contains(Enumerable.Range(1, 7).Where(i => BaseOf(i).camp == "Human"), i => Game.Find("/Tunnel" + i + "/Target").transform.position == me.transform.position);

        Vector3 start = me.transform.position;
        // A left-side drag held for a second walks 4-6 m forward. A right-side drag of (50, -30)
        // pixels turns the body to 25° and tilts the camera to 10°.
        Run("touch 0 began 200 200", "touch 0 moved 200 300", "wait 1", "touch 0 ended 200 300");
        Assert.InRange(me.transform.position.z - start.z, 4, 6);
        Run("touch 1 began 900 300", "touch 1 moved 950 270", "touch 1 ended 950 270");
        Assert.Equal(25, me.transform.eulerAngles.y, 1);
        Assert.Equal(10, Camera.main.transform.eulerAngles.x, 1);

        var mutant = Mutant(Crosshair(1.75f));
        // One Fire press is expected to leave hp at 1200 - 3 * 300 = 300 and the score at 120.
        // After the Gun click the ammo label reads 4, then 5 three seconds later.
        Run("touch 2 began 1100 200 " + SU + "Fire", "touch 2 ended 1100 200", "wait 0.2");
        Assert.Equal(1200 - 3 * 300, mutant.hp);
        Assert.Contains("text=\"120\"", Shown("/Canvas/Score/Text"));
        Assert.Contains("text=\"4\"", Run("click " + SU + "Gun", "wait 0.1", "show " + SU + "Gun/Ammo"));
        Assert.Contains("text=\"5\"", Run("wait 3", "show " + SU + "Gun/Ammo"));
        // 300 damage removes the 300 hp left. With autofire on, the next mutant at the crosshair
        // is hit without a press, down to 900, which the later 900 damage removes.
        mutant.ZbUnderAttack(start, 0, 0, 300);
        DataBase.dataBaseScript.autoFire = true;
        mutant = Mutant(Crosshair(0.8f));
        Run("wait 0.5");
        Assert.Equal(1200 - 300, mutant.hp);
        mutant.ZbUnderAttack(start, 0, 0, 900);

        Run("click " + SU + "Aim");
        Assert.Contains("SniperAim shown", Shown(SU + "SniperAim"));
        // Aim shows the sniper overlay and narrows the field of view to 30; a second click hides
        // the overlay.
        Assert.Equal(30, Camera.main.fieldOfView);
        Run("click " + SU + "Aim");
        Assert.Contains("SniperAim hidden", Shown(SU + "SniperAim"));

        float hp = me.hp;
        // A hit of 10 updates the HP label and shows the Damaged overlay. Damage equal to the
        // remaining hp kills: GunSelect reopens, HP hides and one death is counted.
        me.Damaged(10);
        Assert.Contains("PlayerHP shown text=\"" + (hp - 10) + "\"", Run("wait 0.1", "show " + SU + "PlayerHP"));
        Assert.Contains("Damaged shown", Shown(SU + "Damaged"));
        me.Damaged(hp - 10);
        Assert.Contains("GunSelect shown", Run("wait 0.1", "show " + SU + "GunSelect"));
        Assert.Contains("PlayerHP hidden", Shown(SU + "PlayerHP"));
        Assert.Equal(1, GameEnd.endScript.deadTimes);
        Run("click " + SU + "GunSelect/Complete", "wait 0.5");
        // Completing GunSelect after death spawns a new player object.
        Assert.NotSame(me.gameObject, PlayerControl.player);

        // In a match Escape offers exit; No closes it, and Yes returns to the Menu scene.
        Assert.Contains("Exit shown", Run("key Escape", "show /Canvas/Exit"));
        Assert.Contains("Exit hidden", Run("click /Canvas/Exit/No", "show /Canvas/Exit"));
        Run("key Escape", "click /Canvas/Exit/Yes", "wait 0.5");
        Assert.Equal("Menu", Engine.ActiveScene);
    }

    [Fact]
    public void GrenadeBlastHurtsOnlyMutantsInRangeAndTheFreezeGrenadeFreezes()
    {
        Stock(false);
        Match(2);
        // Item01 throws the frag grenade. After 2.8 s the single active pooled grenade marks the
        // blast point: a mutant 3 m away dies, one 14 m away keeps its full 1200 hp.
        Run("click " + SU + "GunSelect/Complete", "wait 0.5", "click " + SU + "Item01", "wait 2.8");
        Assert.Contains("Item01 hidden", Shown(SU + "Item01"));
        var blast = Get<ObjectPool>("/ObjectPool/Grenade").pool.Single(g => g.activeSelf).transform.position;
        EnemyState near = Mutant(blast + new Vector3(3, 0, 0)), far = Mutant(blast + new Vector3(14, 0, 0));
        Run("wait 0.3");
        Assert.True(near.hp <= 0);
        Assert.Equal(1200, far.hp);

        // Item02 throws the freeze grenade. A mutant 3 m from it is iced with its animator stopped
        // at speed 0 and hp untouched, and inGrenadeTemp is expected at 1.
        Run("click " + SU + "Item02", "wait 2.8");
        blast = Get<ObjectPool>("/ObjectPool/lnGrenade").pool.Single(g => g.activeSelf).transform.position;
        near = Mutant(blast + new Vector3(0, 0, 3));
        Run("wait 0.3");
        Assert.True(near.isIced);
        Assert.Equal(0, near.GetComponent<Animator>().speed);
        Assert.Equal(1200, near.hp);
        Assert.Equal(1, DataBase.dataBaseScript.inGrenadeTemp);
    }

    [Fact]
    public void ComputerSoldiersShootVisibleMutantsFallBackReloadAndDie()
    {
        Match(1);
        // One unit of the first kind at z 45; the mutant stands 10 m south of it at z 35.
        NetworkPlayerCtrl.networkCtrl.CmdCreatGroup(new Vector3(-65, 0, 45), 1, new[] { 1, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
        Run("wait 0.5");
        var soldier = Game.Find("/Groups").transform.GetChild(0).GetComponent<GroupData>().group[0].GetComponent<PlayerState>();
        var mutant = Mutant(new Vector3(-65, 0, 35));
        Run("wait 1");
        Assert.True(mutant.hp < 1200);
        Assert.True(soldier.gunScript.ammo < 30);
        // Under fire the soldier is expected to fall back: its nav destination moves north past z
        // 48, away from the mutant.
        Assert.True(soldier.GetComponent<NavMeshAgent>().destination.z > 48, soldier.GetComponent<NavMeshAgent>().destination.ToString());
        // 5000 damage kills the mutant; nine quiet seconds let the soldier reload to a full 30.
        mutant.ZbUnderAttack(mutant.transform.position, 0, 0, 5000);
        Run("wait 9");
        Assert.Equal(30, soldier.gunScript.ammo);
        Mutant(new Vector3(-65, 0, 35));
        Run("wait 1");
        soldier.Damaged(100); // shot while firing
        Assert.True(soldier.isDead);
        Assert.Equal(1, GameEnd.endScript.deadTimes);

        Run("wait 10.5"); // back in its pool, then the next squad takes it (and the host's first unit) and shoots
        Mutant(new Vector3(-65, 0, 35));
        // A two-unit squad is expected to reuse the dead soldier's object, which comes back active
        // and starts shooting.
        NetworkPlayerCtrl.networkCtrl.CmdCreatGroup(new Vector3(-65, 0, 45), 2, new[] { 2, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
        Run("wait 1");
        Assert.True(soldier.gameObject.activeSelf);
        Assert.True(soldier.gunScript.ammo < 30);
    }

    [Fact]
    public void DamageEarnsMoneyInThreeTiers()
    {
        Match(2);
        var n = NetworkPlayerCtrl.networkCtrl;
        var db = DataBase.dataBaseScript;
        // Only damage sent with the player's own netID counts; the call with id 999 leaves the
        // score at 45.
        n.RpcServerSendDamageMsg(n.netID, 45f);
        n.RpcServerSendDamageMsg(new NetworkInstanceId(999), 45f);
        Assert.Contains("text=\"45\"", Shown("/Canvas/Score/Text"));
        // From 30000, damages of 45 and 5 together raise moneyTemp by only 5. From 60000 a damage
        // of 99 adds nothing, while 100 brings the shown total to 60001.
        db.moneyTemp = 30000;
        n.RpcServerSendDamageMsg(n.netID, 45f);
        n.RpcServerSendDamageMsg(n.netID, 5f);
        Assert.Equal(30005, db.moneyTemp);
        db.moneyTemp = 60000;
        n.RpcServerSendDamageMsg(n.netID, 99f);
        Assert.Equal(60000, db.moneyTemp);
        n.RpcServerSendDamageMsg(n.netID, 100f);
        Assert.Contains("text=\"60001\"", Shown("/Canvas/Score/Text"));
    }

    [Fact]
    public void RadarMarkersNameTagsAndTheAimedEnemy()
    {
        Match(2);
        Run("click " + SU + "GunSelect/Complete", "wait 0.5");
        var me = PlayerControl.player.transform;
        // another player's mercenary, 8 m ahead: its client sends its position to the host
        var other = Object.Instantiate(LobbyManager.s_Singleton.gamePlayerPrefab).GetComponent<NetworkPlayerCtrl>();
        NetworkServer.Spawn(other.gameObject);
        other.CmdStartTpsPlayer("Scar", me.position + new Vector3(0, 0, 8), "Bob");
        other.CmdClientPlayerSyncPos(me.position + new Vector3(0, 0, 8));
        Run("wait 0.5");
        // Bob's name tag shows while he is in view; turning 180 px to the right hides it.
        var tag = Game.Find("/Canvas/PlayerNames/PlayerNameUI(Clone)/Name").GetComponent<Text>();
        Assert.Equal("Bob", tag.text);
        Assert.True(tag.enabled);
        Run("touch 1 began 900 300", "touch 1 moved 1080 270", "touch 1 ended 1080 270", "wait 0.1");
        Assert.False(tag.enabled);

        Run("wait 2");
        var radar = Game.Find(SU + "Radar").transform;
        // Bob's radar marker is found by the netId of the object spawned above.
        var bob = radar.GetComponentsInChildren<RadarUnit>().Single(u => u.playerState && u.playerState.unitNetID == other.GetComponent<NetworkIdentity>().netId);
        Assert.True(bob.GetComponent<Image>().enabled);
        // Seven tunnel base markers sit on the radar.
        Assert.Equal(7, radar.Cast<Transform>().Count(t => t.name == "RadarBase(Clone)"));
        // A player 8 m away maps to 45 * 8 / 100 = 3.6 radar units from the centre.
        Assert.Equal(45f * 8 / 100, bob.transform.localPosition.magnitude, 1);
        Assert.Equal(90, radar.eulerAngles.z, 1);

        // A mutant under the crosshair fills EnemyHP with its hp and EnemyType with "Mutant";
        // looking 100 px away hides the type.
        var mutant = Mutant(Crosshair(1f));
        Run("wait 0.2");
        Assert.Equal(mutant.hp.ToString(), Get<Text>(SU + "EnemyHP").text);
        Assert.Equal("Mutant", Get<Text>(SU + "EnemyType").text);
        Assert.True(Get<Text>(SU + "EnemyType").enabled);
        Run("touch 1 began 900 300", "touch 1 moved 1000 300", "touch 1 ended 1000 300", "wait 0.2");
        Assert.False(Get<Text>(SU + "EnemyType").enabled);
    }

    /// <summary>What the network carries to a client's copy of an object: its [SyncVar] fields.</summary>
    static void Send(Component host, Component client)
    {
        // Private fields are scanned too, since SyncVar fields need not be public; reference
        // values are assigned, not cloned.
        foreach (var f in host.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (f.IsDefined(typeof(SyncVarAttribute))) f.SetValue(client, f.GetValue(host));
    }

    [Fact]
    public void ClientCopiesFollowTheHostsUnitsGroupsAndGrenades()
    {
        Match(2);
        var n = NetworkPlayerCtrl.networkCtrl;
        // The host spawns a two-unit squad, a mutant and a grenade. Copies are then instantiated
        // from the same prefabs and given the RPCs a client would receive.
        n.CmdCreatGroup(new Vector3(10, 0, 0), 2, new[] { 1, 1, 0, 0, 0, 0, 0, 0, 0, 0 });
        var host = Mutant(new Vector3(-60, 0, -20));
        n.CmdClientThrowGrenade(new Vector3(0, 2, 0), Vector3.zero, new Vector3(0, 2, 0), Quaternion.identity, false);
        Run("wait 0.2");
        // the copies a client makes of what the host spawned, and the RPCs it receives
        var group = Game.Find("/Groups").transform.GetChild(0).GetComponent<GroupData>();
        var groupCopy = Object.Instantiate(Get<PlayerControl>("/Player").spawnGroup).GetComponent<GroupData>();
        var unitCopy = Object.Instantiate(n.spawnAIGroup.GetComponent<AIGroup>().zombieSync).GetComponent<UnitSync>();
        unitCopy.RpcSetMutantType("Normal");
        var grenade = Game.Find("/GrenadeSync(Clone)").GetComponent<GrenadeSync>();
        var grenadeCopy = Object.Instantiate(Get<PlayerControl>("/Player").grenadeSync).GetComponent<GrenadeSync>();
        grenadeCopy.RpcReciveServerType(GrenadeSync.GrenadeType.Grenade);
        // The host mutant takes 100 damage and is iced; its copy must end at 1100 hp, iced and
        // within 0.2 m of it.
        host.ZbUnderAttack(host.transform.position, 0, 10, 100);
        host.Ice();
        // Thirty frames of copying SyncVars and stepping give the copies time to follow the host.
        for (int i = 0; i < 30; i++)
        {
            Send(group, groupCopy); Send(host.unitSyncScript, unitCopy); Send(grenade, grenadeCopy);
            Engine.Frame();
        }
        Assert.Equal(2, groupCopy.gCount);
        var copy = unitCopy.obj.GetComponent<EnemyState>();
        Assert.NotSame(host, copy);
        Assert.Equal(1100, copy.hp);
        Assert.True(copy.isIced);
        Assert.True(Vector3.Distance(host.transform.position, copy.transform.position) < 0.2f);
        // The host grenade and its copy both draw from the Grenade pool, so two are active, past z
        // 5 and within 0.5 m of each other.
        var flying = Get<ObjectPool>("/ObjectPool/Grenade").pool.Where(g => g.activeSelf).Select(g => g.transform.position).ToList();
        Assert.Equal(2, flying.Count);
        Assert.True(flying[0].z > 5 && Vector3.Distance(flying[0], flying[1]) < 0.5f, flying[0] + " " + flying[1]);
    }

    [Fact]
    public void BackgroundCameraWalkSoundRadarDragElevatorAndPoolGrowth()
    {
        var strip = Get<RectTransform>("/Canvas/Background/Mask1");
        float x = strip.offsetMin.x;
        Run("wait 1");
        // In one second the menu background strip moves 30 units left and the camera yaw reaches
        // 1°.
        Assert.Equal(x - 30, strip.offsetMin.x, 1);
        Assert.Equal(1, Game.Find("/Main Camera").transform.eulerAngles.y, 1);

        Match(2);
        Run("click " + SU + "GunSelect/Complete", "wait 0.5");
        var me = PlayerControl.player;
        Run("touch 0 began 200 200", "touch 0 moved 200 300", "wait 0.6");
        // Walking plays the player's footstep source.
        Assert.True(me.GetComponent<AudioSource>().isPlaying);
        // Finger 3 drags the radar, which follows it to (300, 500) while finger 0 is still held.
        Run("touch 3 began 100 600 " + SU + "Radar", "touch 3 moved 300 500", "touch 3 ended 300 500", "touch 0 ended 200 300");
        Assert.Equal(new Vector3(300, 500, 0), Game.Find(SU + "Radar").transform.position);

        var lift = Game.Find("/Elevator/Platform").transform;
        float floor = lift.position.y;
        me.transform.position = lift.position;
        // On the platform the player counts as on the roof after 4 s while the platform has not
        // moved; 12 s later it has risen 10 m.
        Run("wait 4");
        Assert.True(me.GetComponent<PlayerState>().roof);
        Assert.Equal(floor, lift.position.y);
        Run("wait 12");
        Assert.Equal(floor + 10, lift.position.y, 2);

        // After a 12-unit squad the soldier pool must hold at least 13 objects, none listed twice.
        NetworkPlayerCtrl.networkCtrl.CmdCreatGroup(new Vector3(60, 0, 0), 12, new[] { 12, 0, 0, 0, 0, 0, 0, 0, 0, 0 });
        Run("wait 0.1");
        var soldiers = Get<ObjectPool>("/ObjectPool/Soldiers").pool;
        Assert.True(soldiers.Count >= 13 && soldiers.Distinct().Count() == soldiers.Count);
    }

    [Fact]
    public void IntAndStringArraysRoundTripWithPackedNegativesAndEmptyOrNull()
    {
        // Each write variant, including null and empty input, is read back in order through the
        // _None readers of one reader.
        var w = new NetworkWriter();
        int[] ints = { -1, 0, 127, 128, int.MinValue, int.MaxValue };
        GeneratedNetworkCode._WriteArrayInt32_None(w, new[] { -1 });
        GeneratedNetworkCode._WriteArrayInt32_Second(w, ints);
        // Null and empty arrays both read back as empty.
        GeneratedNetworkCode._WriteArrayInt32_Third(w, null);
        GeneratedNetworkCode._WriteArrayInt32_Fourth(w, new int[0]);
        // The strings include an empty one and non-ASCII text.
        GeneratedNetworkCode._WriteArrayString_None(w, new[] { "Group 7", "", "雇佣兵" });
        GeneratedNetworkCode._WriteArrayString_None(w, null);
        // UInt16 count 1, then -1 as a packed UInt32: five bytes, seven bits each.
        Assert.Equal(new byte[] { 1, 0, 0xFF, 0xFF, 0xFF, 0xFF, 0x0F }, w.ToArray()[..7]);

        var r = new NetworkReader(w.ToArray());
        Assert.Equal(new[] { -1 }, GeneratedNetworkCode._ReadArrayInt32_None(r));
        Assert.Equal(ints, GeneratedNetworkCode._ReadArrayInt32_None(r));
        Assert.Empty(GeneratedNetworkCode._ReadArrayInt32_None(r));
        Assert.Empty(GeneratedNetworkCode._ReadArrayInt32_None(r));
        Assert.Equal(new[] { "Group 7", "", "雇佣兵" }, GeneratedNetworkCode._ReadArrayString_None(r));
        Assert.Empty(GeneratedNetworkCode._ReadArrayString_None(r));

        // Over 65535 items the count is cut to 16 bits and only that many items follow.
        w = new NetworkWriter();
        GeneratedNetworkCode._WriteArrayInt32_None(w, Enumerable.Range(0, 65538).ToArray());
        GeneratedNetworkCode._WriteArrayString_None(w, Enumerable.Repeat("s", 65537).ToArray());
        GeneratedNetworkCode._WriteArrayInt32_None(w, new[] { 9 });
        r = new NetworkReader(w.ToArray());
        // 65538 cut to 16 bits is 2, so only items 0 and 1 come back, and 65537 gives 1. The
        // trailing {9} still reads correctly, so no extra items were written.
        Assert.Equal(new[] { 0, 1 }, GeneratedNetworkCode._ReadArrayInt32_None(r));
        Assert.Equal(new[] { "s" }, GeneratedNetworkCode._ReadArrayString_None(r));
        Assert.Equal(new[] { 9 }, GeneratedNetworkCode._ReadArrayInt32_None(r));
    }
}
