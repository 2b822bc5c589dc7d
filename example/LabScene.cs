/*
 * Builds the "Lab" match scene. Build makes the event system, the ground, the player's camera rig,
 * the canvas, PlayerControl and GunSelect, then the tunnels, pools, radar, AI system and mutant
 * spawn huts, and finally calls BuildRoleUI. Steps depend on static fields filled by earlier ones:
 * BuildCanvas sets canvas, soldierUI, commanderUI, attention, exitPanel and endPanel before
 * PlayerControl reads them, and BuildTunnels fills tunnels before Radar and AIMain convert it.
 * GamePlayerPrefab builds the networked player prefab separately, reusing the sync, group and
 * grenade prefab builders. Prefabs come from Engine.CreatePrefab, scene objects from Obj.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using static SceneKit;

/// <summary>
/// The editor's scene "Lab": the match. Seven tunnels with their bases on the ground plane,
/// waypoints and mutant spawn points between them, the object pools, the match UI and the
/// player's camera. The role UI (gun choice, build and group panels, exit confirmation) is added
/// on top by BuildRoleUI in another file, through the shared fields below.
/// </summary>
public static partial class LabScene
{
    // Shared with BuildRoleUI: the containers and scripts the role UI is wired to.
    static Transform canvas, soldierUI, commanderUI, gunSelectPanel, exitPanel;
    /// <summary>
    /// Set in Build; the buttons and triggers that BuildRoleUI and the end screen add call methods
    /// on it.
    /// </summary>
    static PlayerControl playerControl;
    static GunSelect gunSelect;
    static CameraCollider cameraCollider;
    /// <summary>
    /// Made in BuildCanvas and handed to both PlayerControl and GunSelect.
    /// </summary>
    static GameObject attention;
    /// <summary>
    /// One entry per tunnelSpots entry, in the same order; Radar and AIMain both take their tunnel
    /// lists from it.
    /// </summary>
    static TunnelControl[] tunnels;
    /// <summary>
    /// Filled in BuildCanvas; its Back button is added in Build only once playerControl exists.
    /// </summary>
    static Transform endPanel;
    /// <summary>
    /// The RadarUnit pool that BuildPools creates and the Radar receives.
    /// </summary>
    static ObjectPool radarUnits;

    /// <summary>The role UI: buttons and their wiring, built inside the same scene build.</summary>
    static partial void BuildRoleUI();

    // Layers the scripts test: players 8, mutant bodies 9, mutant heads 10, ground 11, tap pads 12, base triggers 13.
    const int Players = 8, Mutants = 9, Heads = 10, Ground = 11, Pads = 12, BaseTriggers = 13;

    /// <summary>Tunnel spots: about 40 units apart, so a group at a waypoint sees the bases near it (35 units).</summary>
    static readonly Vector3[] tunnelSpots =
    {
        new Vector3(-40, 0, 20), new Vector3(0, 0, 20), new Vector3(40, 0, 20),
        new Vector3(-20, 0, 55), new Vector3(20, 0, 55),
        new Vector3(-40, 0, 90), new Vector3(40, 0, 90),
    };
    /// <summary>
    /// Nine waypoints, named WayPoint1 to WayPoint9 in this order; the last, (0, 0, 37), is where
    /// BuildElevator places the lift.
    /// </summary>
    static readonly Vector3[] wayPointSpots =
    {
        new Vector3(-20, 0, 20), new Vector3(20, 0, 20), new Vector3(-30, 0, 38), new Vector3(30, 0, 38),
        new Vector3(0, 0, 55), new Vector3(-30, 0, 72), new Vector3(30, 0, 72), new Vector3(0, 0, 90), new Vector3(0, 0, 37),
    };
    /// <summary>
    /// One hut-covered spawn point beyond the far row of tunnels and one on each side, at z 55.
    /// </summary>
    static readonly Vector3[] enemySpawnSpots = { new Vector3(0, 0, 115), new Vector3(-65, 0, 55), new Vector3(65, 0, 55) };

    public static void Build()
    {
        Add<EventSystem>(Obj("EventSystem"));
        // A single soldier sync prefab is shared by the group prefab and PlayerControl's unitSync.
        var soldierSync = SoldierSyncPrefab();
        var groupPrefab = GroupPrefab(soldierSync);
        var grenadeSync = GrenadeSyncPrefab();

        var environment = Obj("Environment");
        var ground = Obj("Ground", environment.transform);
        ground.layer = Ground; ground.tag = "Environment";
        // The box is one unit thick with its top face at y 0, and 400 by 400 around z 55, so it
        // spans every tunnel, waypoint and spawn spot.
        Add<BoxCollider>(ground, b => { b.center = new Vector3(0, -0.5f, 55); b.size = new Vector3(400, 1, 400); });

        // The player: its camera rig ("Main Camera" with the collider probe, and the probe's target).
        var player = Obj("Player");
        // The camera and its target share the 0.6 sideways offset, so the line from target to
        // camera runs straight back 1.3 units at rig height (2.3).
        var rig = Obj("Camera", player.transform, new Vector3(0, 2.3f, 0));
        var cam = Obj("Main Camera", rig.transform, new Vector3(0.6f, 0, -1.3f));
        cam.tag = "MainCamera";
        Add<Camera>(cam);
        var camTarget = Obj("Target", rig.transform, new Vector3(0.6f, 0, 0));
        cameraCollider = Add<CameraCollider>(cam, c => { c.cameraTransform = cam.transform; c.targetTransform = camTarget.transform; });
        // Five units ahead of the player; PlayerControl gets it as originalSpawnPos.
        var spawnPos = Obj("SpawnPos", player.transform, new Vector3(0, 0, 5));

        // Must run before PlayerControl is added: the setup below reads attention, exitPanel,
        // soldierUI and commanderUI, which BuildCanvas fills.
        BuildCanvas(out var bases, out var radarSoldier, out var radarCommander);

        playerControl = Add<PlayerControl>(player, p =>
        {
            p.cameraObj = rig; p.spawnGroup = groupPrefab; p.unitSync = soldierSync; p.grenadeSync = grenadeSync;
            p.originalSpawnPos = spawnPos.transform; p.attention = attention; p.exit = exitPanel.gameObject;
            p.redPoint = Panel("RedPoint", soldierUI, false);
            p.fire = Panel("Fire", soldierUI, false);
            p.aim = Panel("Aim", soldierUI, false);
            // BuildRoleUI later activates this Gun panel, gives it the reload button and points
            // p.gun at a new "Weapon" child instead.
            p.gun = Panel("Gun", soldierUI, false);
            // The ammo count lives under Gun, so it is found through Gun's path rather than
            // through a field.
            Label("Ammo", p.gun.transform, "0");
            p.enemyType = Label("EnemyType", soldierUI, "").gameObject;
            p.enemyType.SetActive(false);
            p.enemyHP = Label("EnemyHP", soldierUI, "").gameObject;
            Add<Image>(Obj("HPImageE", p.enemyHP.transform));
            p.playerHP = Label("PlayerHP", soldierUI, "100").gameObject;
            p.playerHP.SetActive(false);
            p.moveUI = Panel("Move", soldierUI);
            p.damagedUI = Panel("Damaged", soldierUI, false);
            p.mucusedUI = Panel("Mucused", soldierUI, false);
            p.consoleUI = Panel("Console", commanderUI);
            // BuildRoleUI adds a "Control" child under this panel and replaces groupCtrlUI with
            // it; the AI text below stays under Group.
            p.groupCtrlUI = Panel("Group", commanderUI);
            p.groupAIText = Label("Text", Panel("AI", p.groupCtrlUI.transform).transform, "AI:    <color=#00ff00ff>On</color>").gameObject;
            // GunSelect adds its Progress and Mercenaries labels here, and BuildRoleUI adds the
            // build buttons.
            p.baseCtrlUI = Panel("Base", commanderUI);
        });
        // Hangs off cameraCollider, which exists from the rig step, under the soldier UI.
        cameraCollider.sniperAimUI = Panel("SniperAim", soldierUI, false);
        // Added here rather than in BuildCanvas because it calls playerControl, which did not
        // exist then.
        Button("Back", endPanel, "Back", playerControl, "Exit");

        gunSelect = Add<GunSelect>(Obj("WeaponData"), g =>
        {
            g.playerControl = playerControl; g.uiDisplay = gunSelectPanel.gameObject; g.attention = attention;
            g.progressCheck = Label("Progress", playerControl.baseCtrlUI.transform, "Standby");
            g.mercenariesAmount = Label("Mercenaries", playerControl.baseCtrlUI.transform, "0");
            // Empty until BuildRoleUI fills them with the gun-choice and build buttons.
            g.gunSelectInital = new GameObject[0];
            g.commanderBuild = new GameObject[0];
        });
        // The two scripts point at each other; this is the second half of that link.
        playerControl.gunSelect = gunSelect;

        Add<CountDown>(Obj("CountDown"));
        Obj("Groups");
        var radio = Obj("RadioSound");
        Add<AudioSource>(radio);
        // Five radio clips in this order, each a half-second clip built by Clip.
        Add<RadioSound>(radio, r => r.radio = new[] { Clip("Report"), Clip("Move1"), Clip("Move2"), Clip("Move3"), Clip("Move4") });

        // Each base gets the camera for its BaseCheck and puts its marker in the canvas "Bases"
        // container.
        BuildTunnels(cam.transform, bases);
        BuildPools();

        Add<Radar>(Obj("Radar"), r =>
        {
            r.radar_Soldier = radarSoldier; r.radar_Commander = radarCommander; r.cameraTrans = rig.transform;
            r.radarObjectPool = radarUnits;
            // ConvertAll keeps tunnel order, so baseObj[i] is the "Base" child that BuildTunnels
            // gave tunnel i.
            r.baseObj = System.Array.ConvertAll(tunnels, t => t.transform.Find("Base").gameObject);
        });

        var ai = Obj("AISystem");
        // Gets the tunnel objects in the same order as the Radar's bases.
        var aiMain = Add<AIMain>(ai, m => m.tunnels = System.Array.ConvertAll(tunnels, t => t.gameObject));
        var wayPoints = Add<AIWayPoint>(ai);
        Add<AISystem>(ai, s => { s.aiMain = aiMain; s.aiWayPoint = wayPoints; });
        var wayPointRoot = Obj("WayPoints").transform;
        // Names count from 1, so wayPointSpots[0] becomes WayPoint1.
        for (int i = 0; i < wayPointSpots.Length; i++) Obj("WayPoint" + (i + 1), wayPointRoot, wayPointSpots[i]).tag = "AIWayPoint";
        var enemySpawn = Obj("EnemySpawn");
        Add<EnemySpawn>(enemySpawn);
        for (int i = 0; i < enemySpawnSpots.Length; i++)
        {
            // Each spawn point sits in a closed hut: what appears there cannot be shot before it wakes.
            var spot = Obj("Spawn" + (i + 1), enemySpawn.transform, enemySpawnSpots[i]);
            spot.tag = "EnemySpawn";
            var hut = Obj("Hut", spot.transform);
            hut.layer = Ground; hut.tag = "Environment";
            // An 8 by 8 box, 6 high, from the ground up, enclosing the spawn point; it is on the
            // Ground layer like the terrain.
            Add<BoxCollider>(hut, b => { b.center = new Vector3(0, 3, 0); b.size = new Vector3(8, 6, 8); });
        }

        // Last, because it wires into playerControl, gunSelect, cameraCollider and the panels
        // built above.
        BuildRoleUI();
    }

    /// <summary>The lobby manager's game player prefab (NetworkPlayerCtrl and the prefabs it spawns).</summary>
    public static GameObject GamePlayerPrefab()
    {
        var prefab = Engine.CreatePrefab("GamePlayer");
        Add<NetworkIdentity>(prefab);
        // This builder makes a separate soldier sync prefab from the one in Build; both player
        // groups and AI groups here use it.
        var soldierSync = SoldierSyncPrefab();
        Add<NetworkPlayerCtrl>(prefab, n =>
        {
            n.unitSync = soldierSync;
            n.spawnGroup = GroupPrefab(soldierSync);
            // AI groups get both unit kinds: the soldier sync and a zombie sync.
            n.spawnAIGroup = AIGroupPrefab(soldierSync, ZombieSyncPrefab());
            n.grenadeSync = GrenadeSyncPrefab();
        });
        return prefab;
    }

    // ---------------- the match UI ----------------

    static void BuildCanvas(out Transform bases, out Transform radarSoldier, out Transform radarCommander)
    {
        // The static canvas field is set here first; every panel below hangs off it.
        canvas = Obj("Canvas").transform;
        Label("Text", Panel("Clock", canvas).transform, "20:00");
        Label("Text", Panel("Score", canvas).transform, "0");
        Label("Text", Panel("WaitServer", canvas).transform, "Waiting for the server...");
        // Empty here; BuildTunnels adds one marker panel per tunnel.
        bases = Obj("Bases", canvas).transform;
        Obj("PlayerNames", canvas);

        attention = Label("Attention", canvas, "").gameObject;
        // Alpha 0, so the attention text starts invisible.
        Add<CanvasGroup>(attention, g => g.alpha = 0);
        Add<WordsAlpha>(attention);
        // Only the container is made here; BuildRoleUI adds its text and Yes / No buttons.
        exitPanel = Panel("Exit", canvas, false).transform;

        soldierUI = Panel("SoldierUI", canvas).transform;
        gunSelectPanel = Panel("GunSelect", soldierUI).transform;
        radarSoldier = Panel("Radar", soldierUI).transform;
        commanderUI = Panel("CommanderUI", canvas).transform;
        Obj("GroupUI", commanderUI);
        // Each role has its own Radar panel; Build hands both to the Radar component.
        radarCommander = Panel("Radar", commanderUI).transform;

        var help = Obj("Help", canvas);
        var helpUI = Add<HelpUI>(help);
        helpUI.commanderHelp = Panel("CommanderHelp", help.transform);
        Label("Text", helpUI.commanderHelp.transform, "Tap a white base to claim it, then tap it again to build mercenaries.");
        Button("OK", helpUI.commanderHelp.transform, "OK", helpUI, "CommanderOK");
        helpUI.soldierHelp = Panel("SoldierHelp", help.transform);
        Label("Text", helpUI.soldierHelp.transform, "Choose a gun, then move with the left half of the screen and turn with the right half.");
        Button("OK", helpUI.soldierHelp.transform, "OK", helpUI, "SoldierOK");

        // The end screen: result, bonus, unlock and the four players' rows; Back leaves the match.
        var end = Panel("EndUI", canvas, false);
        Add<GameEnd>(Obj("GameEnd"), g =>
        {
            g.endUI = end;
            g.victory = Label("Victory", end.transform, "");
            g.moneyVictory = Label("MoneyVictory", end.transform, "Victory bonus: +50%").gameObject;
            g.moneyVictory.SetActive(false);
            g.unlock = Label("Unlock", end.transform, "");
            g.unlock.gameObject.SetActive(false);
            // Four rows, one per lobby slot, each with name, death and money labels.
            g.player = new Text[4]; g.dead = new Text[4]; g.money = new Text[4];
            for (int i = 0; i < 4; i++)
            {
                var row = Obj("Player" + (i + 1), end.transform).transform;
                g.player[i] = Label("Name", row, "---");
                g.dead[i] = Label("Dead", row, "0");
                g.money[i] = Label("Money", row, "0");
            }
        });
        // Kept so Build can add the Back button once playerControl exists.
        endPanel = end.transform;
    }

    // ---------------- tunnels and bases ----------------

    /// <summary>
    /// A tunnel (tag Base): TunnelControl with its spawn point, BuildEffect with its lines, the
    /// "Base" child (BaseCheck, layer-13 trigger), a pad (layer 12) the commander taps, and an
    /// entrance (tag Tunnel) that sends a selected group to the spawn point.
    /// </summary>
    static void BuildTunnels(Transform cameraTrans, Transform bases)
    {
        // tunnels[i] belongs to tunnelSpots[i].
        tunnels = new TunnelControl[tunnelSpots.Length];
        for (int i = 0; i < tunnelSpots.Length; i++)
        {
            // Tunnel1 gets the letter "A", Tunnel7 the letter "G"; it is shown on the tunnel's
            // marker.
            string letter = ((char)('A' + i)).ToString();
            var tunnel = Obj("Tunnel" + (i + 1), null, tunnelSpots[i]);
            tunnel.tag = "Base";
            // The target sits 4 units toward -z, opposite the entrance at +4; the tunnel and
            // entrance TunnelControls both point at it.
            var target = Obj("Target", tunnel.transform, new Vector3(0, 0, -4));
            tunnels[i] = Add<TunnelControl>(tunnel, t => t.targetPos = target.transform);

            var lines = Obj("Lines", tunnel.transform);
            Add<BuildEffect>(tunnel, b =>
            {
                b.lineRenderer = Add<LineRenderer>(lines);
                b.lineMain = Obj("LineMain", lines.transform); b.lineMain.SetActive(false);
                b.lineOthers = Obj("LineOthers", lines.transform); b.lineOthers.SetActive(false);
                b.lineParticles = Obj("LineParticles", lines.transform); b.lineParticles.SetActive(false);
            });

            // Marker panels are named after their tunnel, such as "Tunnel3", under the canvas
            // "Bases" container.
            var marker = Panel(tunnel.name, bases);
            var baseObj = Obj("Base", tunnel.transform);
            baseObj.layer = BaseTriggers;
            // A trigger sphere of radius 0.5 on the base-trigger layer (13).
            Add<SphereCollider>(baseObj, c => { c.isTrigger = true; c.radius = 0.5f; });
            Add<BaseCheck>(baseObj, b =>
            {
                b.cameraTrans = cameraTrans; b.baseUI_trans = marker.transform; b.baseUI_image = marker.GetComponent<Image>();
                b.baseUI_text = Label("Text", marker.transform, letter);
                b.capturingUI = Label("Capturing", marker.transform, "");
            });

            var pad = Obj("Pad", tunnel.transform);
            pad.layer = Pads;
            // A 6 by 6 tap pad 0.05 thick, lying on the ground, on layer 12.
            Add<BoxCollider>(pad, c => { c.center = new Vector3(0, 0.025f, 0); c.size = new Vector3(6, 0.05f, 6); });

            var entrance = Obj("Entrance", tunnel.transform, new Vector3(0, 0, 4));
            entrance.tag = "Tunnel";
            // The entrance has its own TunnelControl sharing the tunnel's target.
            Add<TunnelControl>(entrance, t => t.targetPos = target.transform);
            var door = Obj("Door", entrance.transform);
            door.layer = Pads;
            // A 2 by 2 by 1 door box standing on the ground, also on the tap-pad layer.
            Add<BoxCollider>(door, c => { c.center = new Vector3(0, 1, 0); c.size = new Vector3(2, 2, 1); });
        }
    }

    // ---------------- pools ----------------

    static void BuildPools()
    {
        var root = Obj("ObjectPool").transform;
        // Only the Hunter mutant gets this mucus prefab.
        var mucus = Engine.CreatePrefab("Mucus");
        Add<NetworkIdentity>(mucus);
        Add<MucusSpeedDown>(mucus);

        Pool(root, "Soldiers", SoldierPrefab(), 8);
        Pool(root, "ZombieNor2", MutantPrefab("Mutant", EnemyState.EnemyType.Normal, null, 1), 8);
        Pool(root, "ZombieGreen", MutantPrefab("Hunter", EnemyState.EnemyType.Mucus, mucus, 1), 4);
        // The Crusher is built at 1.6 times size, so its body, head and mass scale with it.
        Pool(root, "ZombieNew", MutantPrefab("Crusher", EnemyState.EnemyType.Titan, null, 1.6f), 3);
        // Each GunValues entry gets a pool of two, named and built from its match string.
        foreach (var g in GunValues) Pool(root, g.match, GunPrefab(g.match), 2);

        var groupUI = UIPrefab("GroupUI");
        groupUI.tag = "GroupUI";
        Add<Button>(groupUI);
        Label("Text", groupUI.transform, "0");
        // GroupHu and ZbGroup pool the same prefab.
        Pool(root, "GroupHu", groupUI, 2);
        Pool(root, "ZbGroup", groupUI, 2);
        Pool(root, "GroupTargetUI", UIPrefab("GroupTargetUI"), 2);
        var nameUI = UIPrefab("PlayerNameUI", false);
        Add<PlayerNameUI>(nameUI, n => n.playerName = Label("Name", nameUI.transform, ""));
        Pool(root, "PlayerNameUI", nameUI, 3);
        var radarUnit = UIPrefab("RadarUnit");
        Add<RadarUnit>(radarUnit);
        radarUnits = Pool(root, "RadarUnit", radarUnit, 10);
        // One radar base a tunnel: seven.
        Pool(root, "RadarBase", UIPrefab("RadarBase"), tunnelSpots.Length);

        Pool(root, "Grenade", GrenadePrefab("Grenade", false), 2);
        // The freeze grenade; its name is kept as written for the pool.
        Pool(root, "lnGrenade", GrenadePrefab("lnGrenade", true), 2);
        Pool(root, "GrenadeBurst", EffectPrefab("GrenadeBurst", 2), 2);
        Pool(root, "InBurst", EffectPrefab("InBurst", 2), 2);
        Pool(root, "BurstEffect", EffectPrefab("BurstEffect", 0.5f), 5);
        Pool(root, "BulletHole", EffectPrefab("BulletHole", 2), 5);
        Pool(root, "BloodSplash", EffectPrefab("BloodSplash", 0.5f), 5);
        Pool(root, "RailGunEffect", EffectPrefab("RailGunEffect", 0.5f), 2);
    }

    static ObjectPool Pool(Transform root, string name, GameObject prefab, int amount)
    {
        // Every pool is given its prefab and starting amount and set to grow.
        return Add<ObjectPool>(Obj(name, root), p => { p.poolObject = prefab; p.amount = amount; p.willGrow = true; });
    }

    static GameObject UIPrefab(string name, bool image = true)
    {
        var prefab = Engine.CreatePrefab(name);
        // UI prefabs get an explicit RectTransform; the Image is optional.
        prefab.AddComponent<RectTransform>();
        if (image) Add<Image>(prefab);
        return prefab;
    }

    /// <summary>A short-lived effect: ObjectDestory switches it off after its life time.</summary>
    static GameObject EffectPrefab(string name, float lifeTime)
    {
        var prefab = Engine.CreatePrefab(name);
        // The same life time serves each effect; GrenadePrefab uses 3 seconds.
        Add<ObjectDestory>(prefab, d => d.lifeTime = lifeTime);
        return prefab;
    }

    static GameObject GrenadePrefab(string name, bool freeze)
    {
        var prefab = EffectPrefab(name, 3);
        var d = prefab.GetComponent<ObjectDestory>();
        // Exactly one of the two flags is set, chosen by freeze.
        d.grenade = !freeze; d.inGrenade = freeze;
        // A kinematic body with a 0.1-radius sphere.
        Add<Rigidbody>(prefab, r => r.isKinematic = true);
        Add<SphereCollider>(prefab, c => c.radius = 0.1f);
        return prefab;
    }

    /// <summary>
    /// Every clip is a half-second clip carrying the name of its use.
    /// </summary>
    static AudioClip Clip(string name) { return AudioClip.Create(name, 0.5f); }

    /// <summary>A pooled gun: the IK point the hand snaps to, the muzzle flash, and for rail guns the beam's start.</summary>
    static GameObject GunPrefab(string name)
    {
        var prefab = Engine.CreatePrefab(name);
        // The IK point sits 0.1 down and 0.2 back from the gun's origin.
        Obj("IK", prefab.transform, new Vector3(0, -0.1f, -0.2f));
        var flash = Obj("Fire", prefab.transform, new Vector3(0, 0, 0.6f));
        flash.SetActive(false);
        var audio = Add<AudioSource>(prefab, a => a.clip = Clip(name));
        Add<Guns>(prefab, s =>
        {
            s.gunsFire = flash; s.gunsAudio = audio;
            // Only names beginning "RailGun" (RailGun1, RailGun2) get a beam start, at the same
            // spot as the flash.
            if (name.StartsWith("RailGun")) s.railGunEffect = Obj("Muzzle", prefab.transform, new Vector3(0, 0, 0.6f)).transform;
            // GunStats fills the gun's values from its name.
            GunStats(s, name);
        });
        return prefab;
    }

    /// <summary>
    /// A soldier (layer 8, tag AI): agent, obstacle, character controller (off until a player
    /// drives it), kinematic body, capsule. Its eye (shootRayOrigin) sits above the capsule so its
    /// sight lines start outside it; the hand holds a placeholder gun until the pooled one arrives.
    /// </summary>
    static GameObject SoldierPrefab()
    {
        var s = Engine.CreatePrefab("Soldier");
        s.layer = Players; s.tag = "AI";
        // Moves at 5 units per second and stops 1.5 units short of its goal.
        Add<NavMeshAgent>(s, n => { n.speed = 5; n.angularSpeed = 360; n.stoppingDistance = 1.5f; });
        Add<NavMeshObstacle>(s, o => o.enabled = false);
        // Same shape as the capsule below: 2 high with its centre at 1, so it spans y 0 to 2.
        Add<CharacterController>(s, c => { c.center = new Vector3(0, 1, 0); c.height = 2; c.radius = 0.4f; c.enabled = false; });
        Add<Rigidbody>(s, r => r.isKinematic = true);
        Add<CapsuleCollider>(s, c => { c.center = new Vector3(0, 1, 0); c.height = 2; c.radius = 0.4f; });
        Add<Animator>(s);
        Add<AudioSource>(s);
        Add<PlayerWalkSound>(s, w => w.audioClip = new[] { Clip("Step1"), Clip("Step2") });
        var model = Obj("Model", s.transform);
        Add<SkinnedMeshRenderer>(model, r => r.material = new Material("Soldier"));
        var hand = Obj("Hand", s.transform, new Vector3(0.3f, 1.3f, 0.3f));
        var ik = Obj("IK", hand.transform);
        var placeholder = GunPrefab("UMP45");
        // Parented without keeping world position, so it sits at the hand's origin, inactive until
        // needed.
        placeholder.transform.SetParent(hand.transform, false);
        placeholder.SetActive(false);
        Add<PlayerState>(s, p =>
        {
            p.gun = placeholder; p.hand = hand.transform; p.iK = ik.transform;
            // The eye at 2.2 is above the capsule's top at 2, as is the name anchor at 2.6.
            p.shootRayOrigin = Obj("Eye", s.transform, new Vector3(0, 2.2f, 0)).transform;
            p.grenadePoint = Obj("GrenadePoint", s.transform, new Vector3(0.3f, 1.6f, 0.6f)).transform;
            p.playerName = Obj("NameAnchor", s.transform, new Vector3(0, 2.6f, 0)).transform;
            p.playerNameRender = Add<PlayerNameRender>(model);
        });
        return s;
    }

    /// <summary>
    /// A mutant (layer 9, tag Enemy): agent, body (mass for a short knockback), capsule, the
    /// sight point, the head (layer 10, tag HeadCollider, triple damage) and the model whose
    /// material turns to ice when frozen. The Crusher is the larger Titan.
    /// </summary>
    static GameObject MutantPrefab(string name, EnemyState.EnemyType type, GameObject mucus, float size)
    {
        var m = Engine.CreatePrefab(name);
        m.layer = Mutants; m.tag = "Enemy";
        Add<NavMeshAgent>(m, n => { n.angularSpeed = 360; n.stoppingDistance = 1.5f; });
        // Mass 10 at size 1, 16 for the Crusher.
        Add<Rigidbody>(m, r => { r.isKinematic = true; r.mass = 10 * size; });
        // Size 1.6 gives centre 1.28, height 2.56, radius 0.64.
        Add<CapsuleCollider>(m, c => { c.center = new Vector3(0, 0.8f * size, 0); c.height = 1.6f * size; c.radius = 0.4f * size; });
        Add<Animator>(m);
        // At size 1 the head capsule spans 1.45 to 2.05, overlapping the body's top at 1.6.
        var head = Obj("Head", m.transform, new Vector3(0, 1.75f * size, 0));
        head.layer = Heads; head.tag = "HeadCollider";
        Add<CapsuleCollider>(head, c => { c.radius = 0.3f * size; c.height = 0.6f * size; });
        var headCollider = Add<HeadCollider>(head, h => h.enemy = m);
        var model = Obj("Model", m.transform);
        // The normal material is kept in EnemyState next to the ice one, so each can be set back.
        var normal = new Material(name);
        Add<SkinnedMeshRenderer>(model, r => r.material = normal);
        Add<EnemyState>(m, e =>
        {
            // The sight point scales with size: 1.2 at size 1.
            e.raycast = Obj("Raycast", m.transform, new Vector3(0, 1.2f * size, 0)).transform;
            e.headCollider = headCollider; e.model = model; e.enemyType = type; e.mucus = mucus;
            e.normal = normal; e.ice = new Material("Ice");
        });
        return m;
    }

    // ---------------- networked prefabs ----------------

    static GameObject SoldierSyncPrefab() { return SyncPrefab("UnitSync", UnitSync.UnitTypy.Soldier); }
    /// <summary>
    /// Sync prefabs differ only in name and unit type.
    /// </summary>
    static GameObject ZombieSyncPrefab() { return SyncPrefab("ZombieSync", UnitSync.UnitTypy.Zombie); }

    static GameObject SyncPrefab(string name, UnitSync.UnitTypy type)
    {
        var prefab = Engine.CreatePrefab(name);
        Add<NetworkIdentity>(prefab);
        Add<UnitSync>(prefab, u => u.unitTypy = type);
        return prefab;
    }

    static GameObject GroupPrefab(GameObject soldierSync)
    {
        var prefab = Engine.CreatePrefab("Group");
        Add<NetworkIdentity>(prefab);
        // GroupData gets this UnitSim child's transform.
        var sim = Obj("UnitSim", prefab.transform);
        Add<GroupData>(prefab, g => { g.unitSync = soldierSync; g.unitSimTrans = sim.transform; });
        return prefab;
    }

    static GameObject AIGroupPrefab(GameObject soldierSync, GameObject zombieSync)
    {
        var prefab = Engine.CreatePrefab("AIGroup");
        Add<NetworkIdentity>(prefab);
        Add<AIGroup>(prefab, g => { g.unitSync = soldierSync; g.zombieSync = zombieSync; });
        return prefab;
    }

    static GameObject GrenadeSyncPrefab()
    {
        var prefab = Engine.CreatePrefab("GrenadeSync");
        Add<NetworkIdentity>(prefab);
        // GrenadeSync gets this CameraSim child's transform.
        var sim = Obj("CameraSim", prefab.transform);
        Add<GrenadeSync>(prefab, g => g.cameraSim = sim.transform);
        return prefab;
    }
}
