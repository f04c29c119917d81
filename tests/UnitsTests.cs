/*
 * Checks what comes out of the snow in the match scene by hosting through MatchTests.Host, writing
 * a unit type into the map's private unit array and opening that tile with OpenSnow. The tests
 * then step time with wait, move and press commands and assert on unit state, the player's state,
 * the rescan count and which objects still exist. Handlers added to static events are kept in
 * locals, so each test removes exactly what it added.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>What hides under the snow in the match: each unit comes out of a chosen tile near the player.</summary>
public class UnitsTests
{
    // Tile 0 is under the player's spawn point (-3.5, -3.5); tile 8 is the snow just north of it, tile 9 north-east.
    private static NetMapController Map => NetMapController.Instance;
    private static PlayerController Player => Object.FindObjectsByType<PlayerController>(FindObjectsSortMode.None).Single();

    /// <summary>Hosts the match with no mode and lets the unit of the given type out of the tile.</summary>
    private static GameObject Open<T>(UnitType type, int tile) where T : Component
    {
        // Each call hosts a new match, so each test starts from the freshly built map.
        MatchTests.Host();
        ((UnitType[])SceneKit.Get(Map, "mapUnits"))[tile] = type;
        Map.OpenSnow(tile);
        // Single checks that opening the tile created exactly one T.
        return Object.FindObjectsByType<T>(FindObjectsSortMode.None).Single().gameObject;
    }

    private static void Shoot(int times)
    {
        for (int i = 0; i < times; i++)
        {
            Program.Execute("press Shoot");
            // Each press is followed by 3.1 s, just past the 3 s reload, so every press fires.
            Program.Execute("wait 3.1");
        }
    }

    [Fact]
    public void ZombieWakesThenChasesThePlayerAndBlocksItsNode()
    {
        var zombie = Open<NetZombie>(UnitType.Zombie, 8);
        var start = zombie.transform.position;
        var walk = Animator.StringToHash("Walk");
        Program.Execute("wait 0.9");
        // For 0.9 s the woken zombie stays where it came out.
        Assert.Equal(start, zombie.transform.position);

        Program.Execute("wait 0.3");
        Assert.Equal(NetZombie.EnemyState.Chase, zombie.GetComponent<NetZombie>().State.Value);
        // By 1.2 s it is chasing and has moved south toward the player, with its walk flag set and
        // its node blocker registered.
        Assert.True(zombie.transform.position.z < start.z);
        Assert.True(zombie.GetComponentInChildren<Animator>().GetBool(walk));
        Assert.Contains(zombie.GetComponent<Pathfinding.SingleNodeBlocker>(), Map.blockManager.BlockedNodes.Values);
    }

    [Fact]
    public void ShotsFreezeTheZombieAndTheFifthKillsIt()
    {
        var zombie = Open<NetZombie>(UnitType.Zombie, 8).GetComponent<NetZombie>();
        var head = zombie.GetComponentInChildren<ZombieHead>(true);
        Program.Execute("wait 1.5");
        Program.Execute("press Shoot");
        Assert.Equal(NetZombie.EnemyState.Freeze, zombie.State.Value);
        Program.Execute("wait 1.1");
        // The freeze from one shot has ended within 1.1 s.
        Assert.NotEqual(NetZombie.EnemyState.Freeze, zombie.State.Value);

        // The 2 s wait brings the time since the first shot to 3.1 s, so the next four presses all
        // fire, five shots in all.
        Program.Execute("wait 2");
        Shoot(4);
        Assert.Equal(NetZombie.EnemyState.Dead, zombie.State.Value);
        // On death the head is detached from the body and the body starts to sink; 2 s later it is
        // destroyed.
        Assert.Null(head.transform.parent);
        Assert.True(zombie.transform.position.y < 0);
        Program.Execute("wait 2");
        Assert.True(zombie == null);
    }

    [Fact]
    public void MushroomOpensItsBoxKillsThePlayerAndGoes()
    {
        var mushroom = Open<NetMushroom>(UnitType.PlantExplosion, 9);
        var units = (UnitType[])SceneKit.Get(Map, "mapUnits");
        // The units around the mushroom are cleared and tile 17 gets a soft bonus before the
        // burst, so the only bonus afterwards comes from tile 17.
        foreach (int i in new[] { 8, 10, 16, 18 })
        {
            units[i] = UnitType.None;
        }
        units[17] = UnitType.BonusSoft;
        Program.Execute("wait 0.9");
        int scans = AstarPath.active.ScanCount;
        // The burst happens between 0.9 s and 1.1 s: the player dies and the graph is rescanned
        // once.
        Program.Execute("wait 0.2");
        Assert.Equal(PlayerState.Dead, Player.State);
        Assert.Equal(scans + 1, AstarPath.active.ScanCount);
        Assert.All(new[] { 8, 10, 16, 17, 18 }, i => Assert.False(Map.transform.GetChild(i).GetComponent<Collider>().enabled));
        // Tile 11 keeps its collider, so the burst stops short of it.
        Assert.True(Map.transform.GetChild(11).GetComponent<Collider>().enabled);
        Assert.NotNull(Object.FindObjectsByType<MapBonus>(FindObjectsSortMode.None).Single());
        Program.Execute("wait 2");
        Assert.True(mushroom == null);
    }

    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 0)]
    public void LivePlayerTakesABonusDeadOneLeavesIt(bool dead, int taken)
    {
        int items = 0, soft = 0;
        // Only BonusSoft pickups are counted.
        Action<UnitType, GameObject> onTake = (type, player) => items += type == UnitType.BonusSoft ? 1 : 0;
        Action onSoft = () => soft++;
        Events.TakeMapItem += onTake;
        Events.AddSoft += onSoft;
        MatchTests.Host();
        if (dead)
        {
            Player.Kill();
        }
        ((UnitType[])SceneKit.Get(Map, "mapUnits"))[0] = UnitType.BonusSoft;
        Map.OpenSnow(0);
        Engine.Step();
        Assert.Equal(taken, items);
        Assert.Equal(taken, soft);
        // A live player takes the bonus from tile 0 under it, leaving no MapBonus; a dead one
        // leaves it, so one MapBonus remains.
        Assert.Equal(1 - taken, Object.FindObjectsByType<MapBonus>(FindObjectsSortMode.None).Length);
        Events.TakeMapItem -= onTake;
        Events.AddSoft -= onSoft;
    }

    [Fact]
    public void ShovelSpeedsDiggingForAWhile()
    {
        Open<Showel>(UnitType.BonusShovelSpeedUp, 8);
        var interact = Player.GetComponent<NetInteract>();
        // Walking north for 0.3 s takes the shovel from tile 8 and sets the dig time to 0.3 s.
        Program.Execute("move 0 1 0.3");
        Assert.Equal(0.3f, interact.interactTime);
        Assert.Empty(Object.FindObjectsByType<Showel>(FindObjectsSortMode.None));
        Program.Execute("wait 10");
        // After 10 s the dig time is back to 1 s.
        Assert.Equal(1f, interact.interactTime);
    }

    [Fact]
    public void PlantShootsKillsThePlayerWhoStopsAndRespawnsAndThePlantSinks()
    {
        var dead = -1;
        Action<int> onDead = num => dead = num;
        Events.PlayerDead += onDead;
        var plant = Open<NetPlant>(UnitType.PlantShooter, 8);
        Program.Execute("wait 1.1");
        // Within 1.1 s player 0 is reported dead and three plant projectiles exist.
        Assert.Equal(0, dead);
        Assert.Equal(3, Object.FindObjectsByType<NetPlantProjectile>(FindObjectsSortMode.None).Length);
        var at = Player.transform.position;
        Program.Execute("move 1 0 1");
        // The dead player does not move on input: x is unchanged after a one-second walk east.
        Assert.Equal(at.x, Player.transform.position.x);
        Program.Execute("wait 1");
        Assert.True(plant.transform.position.y < -4);
        Program.Execute("wait 3.1");
        Assert.True(plant == null);
        Assert.Equal(PlayerState.Search, Player.State);
        // The plant sinks and is destroyed, and the player respawns at spawn point 0 in Search.
        Assert.Equal(SpawnManager.Instance.GetSpawnPoint(0).position, Player.transform.position);
        Events.PlayerDead -= onDead;
    }
}
