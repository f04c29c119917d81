/*
 * Drives the solo scene through start commands and direct event calls, checking movement, the UI
 * pause, respawns, the zombie, the knight, the bot, the plants and the camera. Units come out of
 * chosen tiles through Reveal, which writes the map's private unit array and then opens the tile.
 * One returns the first object of a type without checking that it is the only one, so tests that
 * create a second zombie pick it with Last.
 */
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>The solo scene, driven as the start drives it.</summary>
public class SoloTests
{
    /// <summary>
    /// First throws if no object of the type exists, but it does not check that only one exists.
    /// </summary>
    private static T One<T>() where T : Object => Object.FindObjectsByType<T>(FindObjectsSortMode.None).First();
    private static PlayerController3D Player => One<PlayerController3D>();

    private static void Host()
    {
        GameController.Mode = GameMode.None;
        Scenes.Build("solo");
        Program.Execute("click Host");
    }

    /// <summary>Reveals what the map hides at tile index as the given unit.</summary>
    private static GameObject Reveal(int index, UnitType type)
    {
        ((UnitType[])SceneKit.Get(NetMapController.Instance, "mapUnits"))[index] = type;
        // The unit is written before OpenSnow, so the tile lets out the chosen type.
        NetMapController.Instance.OpenSnow(index);
        return NetMapController.Instance.transform.GetChild(index).gameObject;
    }

    [Fact]
    public void PlayerMovesTurnsStopsAndRespawns()
    {
        Host();
        Object.Destroy(One<Zombie>().gameObject);
        int respawned = -1;
        Events.PlayerRespawned += n => respawned = n;
        Program.Execute("move 0 1 0.5");
        Program.Execute("move 0.05 0 0.5");
        // Half a second north moves the player one unit, from z -3 to -2; the 0.05 s east input
        // neither moves nor turns it.
        Assert.Equal(new Vector3(-8, 0, -2), Player.transform.position);
        Assert.Equal(Vector3.forward, Player.transform.forward);
        Events.OnShowUI(true);
        Program.Execute("move 1 0 0.5");
        // While the UI is shown, movement input is ignored and x stays at -8.
        Assert.Equal(-8f, Player.transform.position.x);
        Events.OnShowUI(false);
        Events.StartGame();
        // StartGame puts the player back at (-8, 0, -3).
        Assert.Equal(new Vector3(-8, 0, -3), Player.transform.position);
        Player.Kill();
        // Dead it stays, when the UI is shown and hidden again.
        Events.OnShowUI(true);
        Events.OnShowUI(false);
        Assert.Equal(PlayerState.Dead, Player.State);
        Program.Execute("wait 5.2");
        // 5.2 s after the death the player has respawned as number 0 and is searching again.
        Assert.Equal((0, PlayerState.Search), (respawned, Player.State));
        Events.PlayerRespawned = null;
    }

    [Fact]
    public void ZombieChasesScaresCatchesAndSinks()
    {
        Host();
        var chases = new System.Collections.Generic.List<bool>();
        Events.ChasePlayer += (z, on) => chases.Add(on);
        var face = (SkinnedMeshRenderer)SceneKit.Get(One<PlayerEmotions>(), "meshRenderer");
        Program.Execute("wait 1.5");
        // After 1.5 s the player's face material is Scared.
        Assert.Equal("Scared", face.material.name);
        Program.Execute("wait 6");
        // Within 6 s the zombie starts the chase, kills the player and ends the chase, then sinks
        // below y -4.
        Assert.Equal((true, false), (chases.First(), chases.Last()));
        Assert.Equal(PlayerState.Dead, Player.State);
        Assert.True(One<Zombie>().transform.position.y < -4);
        Events.ChasePlayer = null;
    }

    [Fact]
    public void SwingsStunKnightAndKillZombieWhoLosesItsHead()
    {
        Host();
        var knight = One<Knight>();
        Program.Execute("wait 1");
        // The knight is placed 1.4 units east of the player's start, and a 0.02 s east input turns
        // the player to face it before the swing.
        knight.transform.position = new Vector3(-6.6f, 0, -3);
        Program.Execute("move 1 0 0.02");
        Program.Execute("press Click");
        Assert.Equal(Knight.EnemyState.Freeze, knight.State);
        // The UI shown and hidden again does not cut the stun short.
        Events.OnShowUI(true);
        Events.OnShowUI(false);
        Assert.Equal(Knight.EnemyState.Freeze, knight.State);
        Program.Execute("wait 0.5");
        // The stun lasts no more than 0.5 s; afterwards the knight is Idle.
        Assert.Equal(Knight.EnemyState.Idle, knight.State);
        // The knight is moved far away so it does not reach the player during the zombie swings.
        knight.transform.position = new Vector3(-8, 0, 6);
        var zombie = One<Zombie>();
        var chases = new System.Collections.Generic.List<bool>();
        Events.ChasePlayer += (z, on) => chases.Add(on);
        // The zombie is put back in front of the player before each of the five swings, which are
        // 0.5 s apart.
        for (int i = 0; i < 5; i++)
        {
            zombie.transform.position = new Vector3(-6.6f, 0, -3);
            Program.Execute("press Click");
            // A stun ends the chase.
            Assert.False(chases.Last());
            Program.Execute("wait 0.5");
        }
        Assert.Equal(Zombie.EnemyState.Dead, zombie.State);
        // The dead zombie loses its tag and its head becomes active.
        Assert.Equal("Untagged", zombie.gameObject.tag);
        Assert.True(One<ZombieHead>().gameObject.activeSelf);
        Program.Execute("wait 3");
        Assert.True(zombie.transform.position.y < -4);
        // Three seconds later the body has sunk below y -4 and the player is searching.
        Assert.Equal(PlayerState.Search, Player.State);
        // A shot at the body freezes it no more.
        zombie.Freeze();
        Assert.Equal(Zombie.EnemyState.Dead, zombie.State);
        Events.ChasePlayer = null;
    }

    [Fact]
    public void KnightKillsWhatItTouchesAndPausesWithUI()
    {
        Host();
        var knight = One<Knight>();
        Program.Execute("wait 1");
        knight.transform.position = new Vector3(-6.6f, 0, -3);
        Program.Execute("wait 0.5");
        Assert.Equal(PlayerState.Dead, Player.State);
        // After the kill the knight's path no longer targets the player's position.
        Assert.NotEqual(Player.transform.position, knight.GetComponent<AIPath>().destination);
        Events.OnShowUI(true);
        // Showing the UI disables the knight's pathing, and hiding it enables the pathing again.
        Assert.False(knight.GetComponent<AIPath>().enabled);
        Events.OnShowUI(false);
        Assert.True(knight.GetComponent<AIPath>().enabled);
    }

    [Fact]
    public void BotDigsFleesDiesAndRespawns()
    {
        Host();
        var dug = (-1, -1);
        Events.OnSnowDestroyed += (i, n) => dug = (i, n);
        var bot = One<Bot>();
        Program.Execute("wait 1.1");
        // Within 1.1 s the bot destroys snow and the event reports (2, 1).
        Assert.Equal((2, 1), dug);
        Program.Execute("wait 0.1");
        // A zombie revealed at tile 3 makes the bot flee within 0.1 s.
        var zombie = Reveal(3, UnitType.Zombie);
        Program.Execute("wait 0.1");
        Assert.Equal(PlayerState.Flee, bot.State);
        Program.Execute("wait 1");
        // The map zombie keeps its sight of the bot and follows it.
        var chaser = Object.FindObjectsByType<Zombie>(FindObjectsSortMode.None).Last().GetComponent<AIPath>();
        // The chaser's destination is within 0.1 units of the bot (squared distance under 0.01).
        Assert.True((bot.transform.position - chaser.destination).sqrMagnitude < 0.01f);
        // The scene's first zombie is put onto the bot, which dies within 0.1 s.
        One<Zombie>().transform.position = bot.transform.position;
        Program.Execute("wait 0.1");
        Assert.Equal(PlayerState.Dead, bot.State);
        Program.Execute("wait 5");
        // With precision 0, both values are rounded to whole numbers, so the respawned bot's z
        // just has to round to 0.
        Assert.Equal(0f, bot.transform.position.z, 0);
        // Caught again there by the map zombie, it respawns with no snow left to find and waits in Search.
        foreach (Transform tile in NetMapController.Instance.transform)
        {
            tile.gameObject.SetActive(false);
        }
        Program.Execute("wait 5.1");
        Assert.Equal(PlayerState.Search, bot.State);
        Events.OnSnowDestroyed = null;
    }

    [Fact]
    public void MushroomBurstsOpensSnowAndKills()
    {
        Host();
        // The bot is removed so it cannot dig tiles near the mushroom.
        Object.Destroy(One<Bot>().gameObject);
        int scans = AstarPath.active.ScanCount;
        var tile = Reveal(8, UnitType.PlantExplosion);
        // The player stands one unit south of the revealed tile and half a unit down.
        Player.transform.position = tile.transform.position + new Vector3(0, -0.5f, -1);
        Program.Execute("wait 1.1");
        // Within 1.1 s the burst opens tile 9, kills the player and triggers one rescan.
        Assert.False(NetMapController.Instance.transform.GetChild(9).GetComponent<Collider>().enabled);
        Assert.Equal(PlayerState.Dead, Player.State);
        Assert.Equal(scans + 1, AstarPath.active.ScanCount);
    }

    [Fact]
    public void PlantShootsFreezesAndSinks()
    {
        Host();
        var tile = Reveal(12, UnitType.PlantShooter);
        // The player stands two units west of the plant.
        Player.transform.position = tile.transform.position + new Vector3(-2, -0.5f, 0);
        Program.Execute("wait 1.5");
        // A shot at 1.5 s freezes the player, and 0.7 s later no Plant is left.
        Assert.Equal(PlayerState.Freeze, Player.State);
        Program.Execute("wait 0.7");
        Assert.Empty(Object.FindObjectsByType<Plant>(FindObjectsSortMode.None));
    }

    [Fact]
    public void KickedHeadKillsTheFirstCharacterOnce()
    {
        Host();
        int kicks = 0;
        Events.KickHead += () => kicks++;
        var zombie = One<Zombie>();
        zombie.KillImmediately(null);
        Program.Execute("wait 3.5");
        // The head and the player on the map's first row, a map zombie between them and the first tile.
        var head = One<ZombieHead>();
        // The head is put at x -1 and the player 1.2 units west of it; the map zombie waits
        // further east at x 1.6.
        head.transform.position = new Vector3(-1, head.transform.position.y, 3);
        Player.transform.position = new Vector3(-2.2f, 0, 3);
        Reveal(17, UnitType.Zombie);
        var mapZombie = Object.FindObjectsByType<Zombie>(FindObjectsSortMode.None).Last();
        mapZombie.transform.position = new Vector3(1.6f, 0, 3);
        Program.Execute("move 1 0 0.2");
        Program.Execute("wait 0.3");
        // A 0.2 s walk east kicks the head once; it kills the map zombie and leaves the player
        // searching.
        Assert.Equal(1, kicks);
        Assert.Equal(Zombie.EnemyState.Dead, mapZombie.State);
        Assert.Equal(PlayerState.Search, Player.State);
        // Its thrown body hits the tile, and 2 s later it sinks.
        Program.Execute("wait 3.5");
        // 3.5 s later the body is below y -2.
        Assert.True(mapZombie.transform.position.y < -2);
        // Killed while waking, it stays dead.
        Assert.Equal(Zombie.EnemyState.Dead, mapZombie.State);
        Events.KickHead = null;
    }

    [Fact]
    public void CameraFollowsWithinLimitsAndBlockerFollowsBot()
    {
        Host();
        // With the player at x 30, after 3 s the camera's x reads 10 to one decimal.
        Player.transform.position = new Vector3(30, 0, -3);
        Program.Execute("wait 3");
        Assert.Equal(10f, One<Camera>().transform.position.x, 1);
        var blocker = One<Bot>().GetComponent<SingleNodeBlocker>();
        blocker.transform.position = new Vector3(0, 0, -6);
        Program.Execute("wait 0.2");
        // BlockedNodes is keyed by an (x, z) pair; 0.2 s after the move, the key (0, -6) maps to
        // this blocker.
        Assert.Equal((0, -6), One<BlockManager>().BlockedNodes.Single(n => n.Value == blocker).Key);
    }
}
