/*
 * Plays whole matches from the menu. StartMatch hosts a lobby, moves the host to the mercenary
 * slot, picks a level and starts; each test then drives the Lab scene through World's Run commands
 * and the game's singletons (AISystem, GameEnd, CountDown, DataBase, NetworkPlayerCtrl). Units
 * placed at a BaseCheck are bare tagged objects with colliders, which is all the base needs to
 * count them. Units of the game's own kinds come from Unit and Mutant, which pair a spawned
 * UnitSync with an object taken from an ObjectPool. Percent reads capture progress back from the
 * base's capturing text. The tests cover the start, the clock and the saved result, capture and
 * its counting, the computer commanders' groups and builds by level, and mutant combat.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>
/// The match: started from the lobby as host on a mercenary slot, so the
/// computer commands the soldiers' side too.
/// </summary>
public class MatchTests : World
{
    static readonly Vector3 Far = new Vector3(150, 0, -100); // open ground away from tunnels and waypoints

    void StartMatch(int level)
    {
        // The slider refuses locked levels, so the unlocked maximum is raised first whenever the
        // requested level is above it.
        if (DataBase.dataBaseScript.mutantLvlMax < level) DataBase.dataBaseScript.mutantLvlMax = level;
        // Clicking Player2 moves the host out of the commander slot before the level is set and
        // the match starts.
        Run("click /Canvas/Buttons/Start", "click /Canvas/StartMenu1/CreateGame", "wait 1",
            "click /Canvas/StartMenu2/Player2", "wait 1", "slide /Canvas/StartMenu2/MutantLvl " + level,
            "click /Canvas/StartMenu2/StartButton", "wait 1");
    }

    static BaseCheck[] Bases { get { return AISystem.aiSystemSript.aiMain.baseCheck; } }
    static GameEnd End { get { return GameEnd.endScript; } }

    /// <summary>Colliders a base counts: tag AI / Player on layer 8, Enemy on layer 9.</summary>
    static GameObject[] Units(BaseCheck at, string tag, int count)
    {
        var units = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            var u = units[i] = new GameObject(tag) { tag = tag, layer = tag == "Enemy" ? 9 : 8 };
            // Units stand 2 units past the base in z and 1 apart in x, so four of them sit at x
            // offsets 0 to 3; each gets a CapsuleCollider so the base can find it.
            u.transform.position = at.transform.position + new Vector3(i, 0, 2);
            u.AddComponent<CapsuleCollider>();
        }
        return units;
    }

    static int Percent(BaseCheck b)
    {
        var t = b.capturingUI;
        // The number is the second space-separated word with its percent sign cut off, so a second
        // word of "42%" gives 42; a disabled text reads as 0.
        return t.enabled ? int.Parse(t.text.Split(' ')[1].TrimEnd('%')) : 0;
    }

    /// <summary>A unit as AIGroup makes one: a spawned UnitSync holding a pooled object placed at pos.</summary>
    static GameObject Unit(GameObject syncPrefab, string pool, Vector3 pos)
    {
        var sync = Object.Instantiate(syncPrefab);
        // The sync object is spawned on the server before the pooled object is tied to it.
        NetworkServer.Spawn(sync);
        var obj = Get<ObjectPool>("/ObjectPool/" + pool).GetObject();
        // Soldiers are marked as server-driven, as the checks on the computer's own squads expect.
        if (pool == "Soldiers") obj.GetComponent<PlayerState>().isServerCtrl = true;
        // The agent is off while the object is moved and activated and is turned back on
        // afterwards, so it starts at pos.
        obj.GetComponent<NavMeshAgent>().enabled = false;
        obj.transform.position = pos;
        obj.SetActive(true);
        obj.GetComponent<NavMeshAgent>().enabled = true;
        sync.GetComponent<UnitSync>().obj = obj;
        return obj;
    }

    static EnemyState Mutant(string pool, Vector3 pos)
    {
        var m = Unit(NetworkPlayerCtrl.networkCtrl.spawnAIGroup.GetComponent<AIGroup>().zombieSync, pool, pos).GetComponent<EnemyState>();
        // The group position is set to the spawn point, so the mutant starts at its own group's
        // place.
        m.groupPos = pos;
        return m;
    }

    [Fact]
    public void TheLobbyStartsTheMatchWithHostControlFirstUnitClockAndComputerCommanders()
    {
        StartMatch(1);
        var ctrl = NetworkPlayerCtrl.networkCtrl;
        // The host's network controller is both the local player and the server, and it has its
        // first unit.
        Assert.True(ctrl.isLocalPlayer && ctrl.isServer && ctrl.haveFirstUnit);
        Assert.True(Get<PlayerControl>("/Player").isServerCtrl);
        // Single also asserts that exactly one soldier is active at the start; that soldier stands
        // on the player's SpawnPos.
        var firstUnit = Get<ObjectPool>("/ObjectPool/Soldiers").pool.Single(s => s.activeSelf);
        Assert.Equal(Game.Find("/Player/SpawnPos").transform.position, firstUnit.transform.position);
        Assert.Contains("WaitServer hidden", Run("show /Canvas/WaitServer"));
        // At level 1 the clock reads 59:5x one second in.
        Assert.Contains("text=\"59:5", Run("show /Canvas/Clock/Text"));

        // Within 2 s each computer commander has claimed one base.
        Run("wait 2");
        Assert.Equal(1, Bases.Count(b => b.camp == "Human"));
        Assert.Equal(1, Bases.Count(b => b.camp == "Zombie"));
        var neutral = Bases.First(b => b.camp == "Neutral");
        ctrl.CmdSendFirstBaseMessage(neutral.transform.parent.name, "Zombie"); // a first claim counts for its side
        // The human total stays 1 and the zombie total goes from 1 to 2.
        Assert.Equal(("Zombie", 1, 2), (neutral.camp, End.humanBaseAmount, End.zombieBaseAmount));
        Assert.False(firstUnit.activeSelf); // the first unit goes back to the pool after 2 s
        // On the mercenary slot the commander help stays hidden; the soldier help closes with its
        // OK button, after which the controller reports the server ready.
        Assert.Contains("CommanderHelp hidden", Run("show /Canvas/Help/CommanderHelp"));
        Run("click /Canvas/Help/SoldierHelp/OK", "wait 0.2");
        Assert.Contains("SoldierHelp hidden", Run("show /Canvas/Help/SoldierHelp"));
        Assert.True(ctrl.isServerReady);
    }

    [Fact]
    public void TheClockCountsDownInTwoDigitsAndAtZeroTheMatchIsLostAndSaved()
    {
        StartMatch(2);
        // Level 2 starts the clock below 20 minutes.
        Assert.Contains("text=\"19:5", Run("show /Canvas/Clock/Text"));
        // 606 s minus the 1 s waited leaves 605 s, shown as 10:05; likewise 65 s drops to 64 s,
        // shown as 01:04 with its leading zero.
        CountDown.time = 606;
        Assert.Contains("text=\"10:05\"", Run("wait 1", "show /Canvas/Clock/Text"));
        CountDown.time = 65;
        Assert.Contains("text=\"01:04\"", Run("wait 1", "show /Canvas/Clock/Text"));

        DataBase.dataBaseScript.moneyTemp = 100;
        // With 1 s left, the 2 s wait runs the clock out and the match ends as a loss.
        CountDown.time = 1;
        var shown = Run("wait 2", "show /Canvas/EndUI", "show /Canvas/EndUI/Victory", "show /Canvas/EndUI/Player2/Name",
            "show /Canvas/EndUI/Player2/Money", "show /Canvas/EndUI/MoneyVictory");
        Assert.Contains("EndUI shown", shown);
        Assert.Contains("Mission Failed", shown);
        Assert.Contains("Name shown text=\"No Name\"", shown);
        Assert.Contains("Money shown text=\"100\"", shown);
        // A loss shows the match money unchanged at 100 and shows no victory bonus.
        Assert.Contains("MoneyVictory hidden", shown);

        Game.Boot(); // the next start reads the save
        // The menu shows 20100, the 100 earned added to the saved sum. The victory test's 20151
        // after a 151 match points to the same 20000 before.
        Assert.Contains("text=\"20100C\"", Run("show /Canvas/Money/Text"));
    }

    [Fact]
    public void RetakingTheFifthBaseMovesBothTotalsWinsAndSavesBonusAndUnlock()
    {
        StartMatch(1);
        Run("wait 3"); // the mutants' tunnel starts building
        var zombieBase = Bases.Single(b => b.camp == "Zombie");
        var tunnel = zombieBase.transform.parent.GetComponent<TunnelControl>();
        var lines = tunnel.GetComponent<BuildEffect>().lineOthers;
        Assert.True(tunnel.isBuilding && lines.activeSelf);
        // With the human total set to 4, this retake becomes the fifth human base, which ends the
        // match.
        End.humanBaseAmount = 4;
        DataBase.dataBaseScript.moneyTemp = 101;

        // Four AI units on the mutant base take it within 4 s.
        Units(zombieBase, "AI", 4);
        Run("wait 4");
        Assert.Equal("Human", zombieBase.camp);
        Assert.Equal(Color.green, zombieBase.baseUI_image.color);
        // Losing the base stops its tunnel and hides the lines.
        Assert.False(tunnel.isBuilding || lines.activeSelf);
        // The human total goes from 4 to 5, and the mutants' one base drops to 0.
        Assert.Equal((5, 0), (End.humanBaseAmount, End.zombieBaseAmount));
        // On victory the bonus panel shows and level 2 unlocks from level 1; the money becomes
        // 151, with half of 101 counted as 50.
        var shown = Run("show /Canvas/EndUI/Victory", "show /Canvas/EndUI/MoneyVictory", "show /Canvas/EndUI/Unlock", "show /Canvas/EndUI/Player2/Money");
        Assert.Contains("Congratulations", shown);
        Assert.Contains("MoneyVictory shown", shown);
        Assert.Contains("Unlock shown text=\"Level 2 has been unlocked!\"", shown);
        Assert.Contains("Money shown text=\"151\"", shown); // 101 plus half of it

        // Back returns to the menu, where the saved money is 20151 and the unlocked maximum is 2.
        Run("click /Canvas/EndUI/Back", "wait 1");
        Assert.Contains("text=\"20151C\"", Run("show /Canvas/Money/Text"));
        Assert.Equal(2, DataBase.dataBaseScript.mutantLvlMax);
    }

    [Fact]
    public void CaptureSpeedFollowsTheUnitCountAndATieStopsIt()
    {
        StartMatch(1);
        Run("wait 1"); // after the computer commanders' first claims
        var b = Bases.First(x => x.camp == "Neutral");
        Units(b, "AI", 1);
        Run("wait 2");
        // At 1% per 0.5 s, 2 s gives 4; the range 3 to 5 allows one step either way.
        int one = Percent(b);
        Assert.InRange(one, 3, 5);     // one unit: 1% each 0.5 s
        // Three Player units join the one AI unit, so the humans count four.
        Units(b, "Player", 3);
        Run("wait 1");
        int four = Percent(b);
        Assert.InRange(four - one, 25, 31); // four units: 1% a frame
        // Four Enemy units equal the four human ones.
        Units(b, "Enemy", 4);
        Run("wait 0.2"); // the next count sees the tie
        // The value read just after the tie must hold for the next second, and the base must stay
        // neutral.
        int tie = Percent(b);
        Run("wait 1");
        Assert.Equal(tie, Percent(b));
        Assert.Equal("Neutral", b.camp);
    }

    [Fact]
    public void OnANeutralBaseEachSideCapturesFromZeroAndALeadRegainedRestartsItsTimer()
    {
        StartMatch(1);
        Run("wait 1");
        var b = Bases.First(x => x.camp == "Neutral");
        Units(b, "AI", 1);
        Run("wait 2");
        Assert.InRange(Percent(b), 3, 5);
        var mutants = Units(b, "Enemy", 2); // the mutants lead, with no tie between
        Run("wait 0.5");
        // The mutants start their own capture from zero, so after 0.5 s the value is small.
        Assert.InRange(Percent(b), 1, 3);
        // Moving the mutants to Far takes them out of the count, leaving one human.
        foreach (var m in mutants) m.transform.position = Far;
        Run("wait 2"); // the human leads again with the same count: 1% each 0.5 s, from zero
        // A value of 3 to 5 after 2 s means the human capture restarted from zero rather than
        // continuing from its earlier 3 to 5.
        Assert.InRange(Percent(b), 3, 5);
    }

    [Fact]
    public void OnlyTheHostCountsBasesAndSendsTheEnd()
    {
        StartMatch(1);
        Run("wait 1");
        var host = NetworkPlayerCtrl.networkCtrl;
        NetworkPlayerCtrl.networkCtrl = Object.Instantiate(LabScene.GamePlayerPrefab()).GetComponent<NetworkPlayerCtrl>(); // a client's copy
        // With 4 human bases, one counted capture would reach 5 and end the match.
        End.humanBaseAmount = 4;
        var first = Bases.First(x => x.camp == "Neutral");
        Units(first, "AI", 4);
        Run("wait 4");
        // The base still changes side, but under a client's controller the total stays 4 and no
        // end is sent.
        Assert.Equal("Human", first.camp);
        Assert.Equal(4, End.humanBaseAmount);
        Assert.False(End.isEnded);

        // With the host's controller back, capturing a second neutral base is counted, going from
        // 4 to 5, and ends the match in victory.
        NetworkPlayerCtrl.networkCtrl = host;
        Units(Bases.First(x => x.camp == "Neutral"), "AI", 4);
        Run("wait 4");
        Assert.Equal(5, End.humanBaseAmount);
        Assert.True(End.isEnded && End.isVictory);
    }

    [Fact]
    public void AVictoryAtLevelTenAddsTheBonusButUnlocksNothing()
    {
        StartMatch(10);
        DataBase.dataBaseScript.moneyTemp = 101;
        // The end message is sent straight to the controller, without any capture.
        NetworkPlayerCtrl.networkCtrl.RpcServerSendEndMsg(true);
        Assert.Equal(151, DataBase.dataBaseScript.moneyTemp);
        // The bonus still turns 101 into 151, but the maximum stays 10 and the unlock text stays
        // hidden.
        Assert.Equal(10, DataBase.dataBaseScript.mutantLvlMax);
        Assert.Contains("Unlock hidden", Run("show /Canvas/EndUI/Unlock"));
    }

    [Fact]
    public void ComputerCommandersBuildSquadsAndPacksThatMoveAndDisbandWhenEmpty()
    {
        StartMatch(1);
        AIGroup squad = null, pack = null;
        // The loop waits at most 200 times 0.5 s, that is 100 s of match time, until both a squad
        // and a pack exist; the && tests use the objects' bool conversion, which is false for
        // null.
        for (int i = 0; i < 200 && !(squad && pack); i++)
        {
            Run("wait 0.5");
            squad = Groups().FirstOrDefault(g => g.isSoldier);
            pack = Groups().FirstOrDefault(g => !g.isSoldier);
        }
        var main = AISystem.aiSystemSript.aiMain;
        // A squad holds 1 to 8 soldiers, each active and server-controlled.
        Assert.InRange(squad.group.Count, 1, 8);
        Assert.All(squad.group, s => Assert.True(s.activeSelf && s.GetComponent<PlayerState>().isServerCtrl));
        // Pack members come from the ZombieNor2 pool.
        Assert.All(pack.group, m => Assert.Contains(m, Get<ObjectPool>("/ObjectPool/ZombieNor2").pool));
        var places = AISystem.aiSystemSript.aiWayPoint.wayPointTrans.Select(t => t.position)
            .Concat(Bases.Select(b => b.transform.position)).ToList();
        Run("wait 0.2");
        // After 0.2 s the pack's target equals a waypoint or base position exactly.
        Assert.Contains(pack.targetPos, places);
        Assert.All(pack.group, m => Assert.True(m.GetComponent<EnemyState>().hp > 0));

        // Damage of 1e6 kills each member where it stands; the group is copied with ToList before
        // the loop.
        foreach (var m in pack.group.ToList()) m.GetComponent<EnemyState>().ZbUnderAttack(m.transform.position, 0, 0.2f, 1e6f);
        Run("wait 9.5"); // dead members leave every 3 s; the list skips the one after each removed
        // Once empty, the pack object is gone, and the AI's group totals match the groups still in
        // the scene.
        Assert.False(pack);
        Assert.Equal(Groups().Count(g => !g.isSoldier), main.zbGroupAmount);
        Assert.Equal(Groups().Count(g => g.isSoldier), main.huGroupAmount);
    }

    static AIGroup[] Groups()
    {
        // Groups are found among Untagged objects that carry an AIGroup.
        return GameObject.FindGameObjectsWithTag("Untagged").Select(g => g.GetComponent<AIGroup>()).Where(g => g != null).ToArray();
    }

    /// <summary>
    /// Each row gives a level, the number of mutant bases after 4 s and the building slots, out of
    /// 10, where the human tunnel holds 1 or 2; levels 7 and 10 share a row's values.
    /// </summary>
    [Theory]
    [InlineData(1, 1, new[] { 0, 1, 2, 3 })]
    [InlineData(4, 2, new[] { 4, 5, 6, 7 })]
    [InlineData(7, 3, new[] { 5, 6, 8, 9 })]
    [InlineData(10, 4, new[] { 5, 6, 8, 9 })]
    public void TheComputerCommandersClaimAndStockByLevelBandAndStopAtTheGroupCaps(int level, int mutantBases, int[] guns)
    {
        StartMatch(level);
        Run("wait 4");
        var main = AISystem.aiSystemSript.aiMain;
        Assert.Equal(mutantBases, Bases.Count(b => b.camp == "Zombie"));
        // tunnelControl is indexed like baseCheck, so the human base's index picks its tunnel.
        var human = main.tunnelControl[System.Array.FindIndex(Bases, b => b.camp == "Human")];
        Assert.True(human.isBuilding);
        // Slot i holds 1 or 2 exactly when i is in the row's list.
        for (int i = 0; i < 10; i++) Assert.Equal(guns.Contains(i), human.buildings[i] >= 1 && human.buildings[i] <= 2);

        // Totals of 6 squads and 8 packs reach the caps, so within 3 s every tunnel stops
        // building.
        main.huGroupAmount = 6;
        main.zbGroupAmount = 8;
        Run("wait 3");
        Assert.All(main.tunnelControl, t => Assert.False(t.isBuilding));
    }

    [Fact]
    public void AHunterChasesSpitsAndHitsTheNearestPlayerAndEnemySpawnAddsCrushers()
    {
        StartMatch(1);
        // The soldier spawns at Far, and the hunter spawns 20 units along x from it.
        var soldier = Unit(NetworkPlayerCtrl.networkCtrl.unitSync, "Soldiers", Far);
        Run("wait 0.5");
        var player = soldier.GetComponent<PlayerState>();
        player.TurnToPlayerControl(); // stands still and does not shoot back
        var hunter = Mutant("ZombieGreen", Far + new Vector3(20, 0, 0));
        Run("wait 1");
        Assert.Equal(1, player.speedCurrent); // the spit's zone slows to 20%
        // Within 1 s the hunter has come at least 2 units closer.
        Assert.True(hunter.transform.position.x < Far.x + 18);
        Run("wait 5");
        // Within 5 s more it stands within 3 units of the soldier, and the soldier's hp is between
        // 0 and 95.
        Assert.True(Vector3.Distance(hunter.transform.position, soldier.transform.position) <= 3);
        Assert.InRange(player.hp, 0, 95); // 5 a hit at level 1

        var spawns = GameObject.FindGameObjectsWithTag("EnemySpawn").Select(s => s.transform.position).ToList();
        // The active crushers from ZombieNew each stand exactly on an EnemySpawn position.
        var crushers = Get<ObjectPool>("/ObjectPool/ZombieNew").pool.Where(c => c.activeSelf).ToList();
        Assert.NotEmpty(crushers);
        Assert.All(crushers, c => Assert.Contains(c.transform.position, spawns));
    }

    [Fact]
    public void AMutantKeepsTheLongerKnockbackFreezesAndReturnsToItsPoolAfterDeath()
    {
        StartMatch(1);
        var m = Mutant("ZombieNor2", Far);
        Run("wait 0.5");
        var body = m.GetComponent<Rigidbody>();
        // The two hits differ only in their second argument, 2 then 0.5; had the later 0.5
        // replaced the 2, the knockback would have ended before the check after 1 s.
        m.ZbUnderAttack(Far + new Vector3(-1, 0, 0), 2, 0.2f, 10);
        m.ZbUnderAttack(Far + new Vector3(-1, 0, 0), 0.5f, 0.2f, 10);
        Run("wait 1");
        Assert.True(m.animator.GetBool("zbKnockback") && !body.isKinematic);
        // The hit comes from one unit west, so the push carries the mutant more than 1 unit east.
        Assert.True(m.transform.position.x > Far.x + 1);
        // 3 s after the hits, the longer knockback has also ended.
        Run("wait 2");
        Assert.False(m.animator.GetBool("zbKnockback"));

        // A pooled lnGrenade marked as server-side lands 3 units from the mutant; after 3.1 s the
        // mutant is iced, its animator stopped and its model showing the Ice material.
        var freeze = Get<ObjectPool>("/ObjectPool/lnGrenade").GetObject();
        freeze.GetComponent<ObjectDestory>().isServer = true;
        freeze.transform.position = m.transform.position + new Vector3(0, 0, 3);
        freeze.SetActive(true);
        Run("wait 3.1");
        Assert.True(m.isIced && m.animator.speed == 0);
        Assert.Equal("Ice", m.model.GetComponent<SkinnedMeshRenderer>().material.name);

        // Damage of 1e6 kills at once: the mutant is flagged dead, the death animation starts and
        // its collider is turned off.
        m.ZbUnderAttack(m.transform.position, 0, 0.2f, 1e6f);
        Run("wait 0.1");
        Assert.True(m.isDead && m.animator.GetBool("zbDeath") && !m.GetComponent<CapsuleCollider>().enabled);
        // After 10 s the body is back in its pool, and it is the very object GetObject hands out
        // next.
        Run("wait 10");
        Assert.False(m.gameObject.activeSelf);
        Assert.Same(m.gameObject, Get<ObjectPool>("/ObjectPool/ZombieNor2").GetObject());
    }
}
