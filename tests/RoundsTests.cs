/*
 * Runs the football, mines, bricks and reveal round scenes and counts points for each side through
 * the AddPointToPlayer and AddPointToZombie events. xUnit creates a new class instance for each
 * test, so both counters start at zero, while the events are static and are cleared by Unsubscribe
 * at the end of each test. Despawned objects are checked with Find returning null or with Unity's
 * == null, which is true for destroyed objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rounds' scenes, driven as the start drives them.</summary>
public class RoundsTests
{
    private int players, zombies;

    private void Host(string scene)
    {
        GameController.Mode = GameMode.None;
        Scenes.Build(scene);
        // += adds to whatever the static events already hold; Unsubscribe sets them to null, which
        // drops these handlers and any others.
        Events.AddPointToPlayer += () => players++;
        Events.AddPointToZombie += () => zombies++;
        Program.Execute("click Host");
    }

    private static void Unsubscribe()
    {
        Events.AddPointToPlayer = null;
        Events.AddPointToZombie = null;
    }

    /// <summary>
    /// FindObjectsByType skips inactive objects by default, so Find returns null both for destroyed
    /// and for deactivated objects.
    /// </summary>
    private static GameObject Find(string name) => Object.FindObjectsByType<Transform>(FindObjectsSortMode.None).FirstOrDefault(t => t.name == name)?.gameObject;
    /// <summary>
    /// The property shares its type's name; C# resolves PlayerState.Dead in this class to the enum
    /// member and a bare PlayerState to this property.
    /// </summary>
    private static PlayerState PlayerState => Object.FindObjectsByType<PlayerController>(FindObjectsSortMode.None).Single().GetState();

    [Fact]
    public void KickedBallsKnockOutAndScoreForTheOtherSide()
    {
        Host("football");
        // A 0.2 s walk east kicks ball A: the player scores and Zombie 1 dies.
        Program.Execute("move 1 0 0.2");
        Assert.Equal((1, 0), (players, zombies));
        Assert.Equal(NetZombie.EnemyState.Dead, Find("Zombie 1").GetComponent<NetZombie>().State.Value);
        // Despawned on reaching the goal, well before its 2 s.
        Program.Execute("wait 0.2");
        Assert.Null(Find("Ball A"));
        Program.Execute("wait 3");
        // Within the next 3 s the zombies score once, the player dies and Zombie 2 is chasing.
        Assert.Equal((1, 1), (players, zombies));
        Assert.Equal(PlayerState.Dead, PlayerState);
        Assert.Equal(NetZombie.EnemyState.Chase, Find("Zombie 2").GetComponent<NetZombie>().State.Value);
        Program.Execute("wait 2");
        // Ball B is gone 2 s later.
        Assert.Null(Find("Ball B"));
        Unsubscribe();
    }

    [Fact]
    public void KickedMinesExplodeKillAndBreakOthersWhichGo()
    {
        Host("mines");
        Program.Execute("wait 1");
        // After one second the player has already scored and no mine remains in the spawner's
        // list.
        Assert.Equal((1, 0), (players, zombies));
        Assert.Empty(NetMineSpawner.Instance.Mines);
        Program.Execute("wait 3.5");
        var mines = NetMineSpawner.Instance.Mines.ToList();
        // 3.5 s later the spawner holds two mines, kept in a list so they can be checked after
        // they are destroyed.
        Assert.Equal(2, mines.Count);
        Program.Execute("move 1 0 3");
        Program.Execute("wait 2");
        Assert.Equal((1, 1), (players, zombies));
        Assert.Equal(PlayerState.Dead, PlayerState);
        // The exploded mine and the one it broke are despawned and leave the spawner's list.
        Assert.All(mines, m => Assert.True(m == null));
        // The spawner's current list holds none of the earlier mines.
        Assert.Empty(NetMineSpawner.Instance.Mines.Intersect(mines));
        Unsubscribe();
    }

    [Fact]
    public void KickedMineSlidesSomeMetresAlongTheKickersFacing()
    {
        GameController.Mode = GameMode.None;
        Scenes.Build("mines");
        // Without the zombie, and with a 5 s lifetime and a 100 s spawn time, the single mine
        // found after hosting stays in play.
        Object.Destroy(Find("Zombie"));
        var spawner = Find("MineSpawner").GetComponent<NetMineSpawner>();
        SceneKit.Set(spawner, "lifetime", 5f);
        SceneKit.Set(spawner, "spawnTime", 100f);
        Program.Execute("click Host");
        var mine = NetMineSpawner.Instance.Mines.Single();
        var kicked = (Unity.Netcode.NetworkVariable<bool>)SceneKit.Get(mine, "IsKicked");
        // Walks east in 0.02 s steps, at most 300 of them (6 s), until the mine reports being
        // kicked.
        for (int i = 0; i < 300 && !kicked.Value; i++)
        {
            Program.Execute("move 1 0 0.02");
        }
        var from = mine.transform.position;
        Program.Execute("wait 2");
        // Two seconds later the mine has slid between 2 and 2.5 units east, with z unchanged to
        // two decimals.
        Assert.InRange(mine.transform.position.x - from.x, 2f, 2.5f);
        Assert.Equal(from.z, mine.transform.position.z, 2);
    }

    [Fact]
    public void KickedMineTouchedAgainExplodesBeforeItsTimer()
    {
        Host("mines");
        // These moves bring the player next to Mine 2 and kick it north.
        foreach (var line in new[] { "move 0 -1 0.5", "move 1 0 3.75", "wait 0.2", "move 0 1 0.2", "move 0 -1 0.05" })
        {
            Program.Execute(line);
        }
        // Kicked north, it stops against the snow tiles, within reach.
        var mine = Find("Mine 2").GetComponent<NetMine>();
        Assert.True(((Unity.Netcode.NetworkVariable<bool>)SceneKit.Get(mine, "IsKicked")).Value);
        Program.Execute("move 0 1 0.1");
        // 0.35 s after the kick, before its 0.5 s timer.
        Assert.True(mine == null);
        Assert.Equal((1, 1), (players, zombies));
        Unsubscribe();
    }

    [Fact]
    public void StaticCharacterRemovesAMineAndScores()
    {
        GameController.Mode = GameMode.None;
        Scenes.Build("mines");
        // The zombie is marked static before hosting; only the player's points are counted here.
        Find("Zombie").isStatic = true;
        Events.AddPointToPlayer += () => players++;
        Program.Execute("click Host");
        Program.Execute("wait 0.5");
        // Half a second after hosting, one mine is present and the player has scored once.
        Assert.Single(NetMineSpawner.Instance.Mines);
        Assert.Equal(1, players);
        Program.Execute("wait 1");
        Assert.Empty(NetMineSpawner.Instance.Mines);
        // A second later the mine is gone while the zombie is not dead.
        Assert.NotEqual(NetZombie.EnemyState.Dead, Find("Zombie").GetComponent<NetZombie>().State.Value);
        Unsubscribe();
    }

    [Fact]
    public void BricksOpenSnowOrSquashAndCoinsArePickedUp()
    {
        Host("bricks");
        Program.Execute("wait 1.2");
        // The brick still falling comes down on a snow tile.
        var brick = Object.FindObjectsByType<NetBrick>(FindObjectsSortMode.None).First(b => b.transform.position.y > 1);
        var tile = NetMapController.Instance.transform.Cast<Transform>().First(t => t.position.x == brick.transform.position.x && t.position.z == brick.transform.position.z);
        Assert.True(tile.GetComponent<Collider>().enabled);
        int scans = AstarPath.active.ScanCount;
        Program.Execute("wait 1");
        // When it lands, the brick opens the tile, triggers one rescan and hides its own renderer.
        Assert.False(tile.GetComponent<Collider>().enabled);
        Assert.Equal(scans + 1, AstarPath.active.ScanCount);
        Assert.False(brick.GetComponent<Renderer>().enabled);

        // A coin in the player's way is picked up; a brick dropped on the player squashes it.
        var coins = Object.FindObjectsByType<NetCoin>(FindObjectsSortMode.None).Where(c => c.transform.position.x < 0).ToList();
        Program.Execute("move 1 0 1.7");
        Assert.All(coins, c => Assert.True(c == null));
        var player = Object.FindObjectsByType<PlayerController>(FindObjectsSortMode.None).Single();
        // Pointing the spawner's private map field at the player's transform makes the next brick
        // drop onto the player.
        SceneKit.Set(Find("BrickSpawner").GetComponent<NetObjectSpawner>(), "map", player.transform);
        Program.Execute("wait 2.5");
        Assert.Equal(PlayerState.Dead, PlayerState);
        // Unity's == null shows that the first brick has been destroyed by the end.
        Assert.True(brick == null);
        Unsubscribe();
    }

    [Fact]
    public void MapRevealOpensADugTileThenEveryTile()
    {
        Host("reveal");
        var map = Object.FindObjectsByType<NetMapDebug>(FindObjectsSortMode.None).Single().transform;
        Program.Execute("move 1 0 1");
        Program.Execute("move 0 1 0.1");
        // The player walks east and turns north as in the match tests, then digs tile Width + 2
        // with a 1.2 s hold.
        Program.Execute("hold Interact 1.2");
        // A second digger finishing the same tile lets out nothing more.
        Events.OnSnowDestroyed(MatchScene.Width + 2, 1);
        Program.Execute("wait 1.2");
        Assert.False(map.GetChild(MatchScene.Width + 2).gameObject.activeSelf);
        // After the dig only that tile is open: its neighbour Width + 3 still stands, one bonus
        // exists and no zombie has come out.
        Assert.True(map.GetChild(MatchScene.Width + 3).gameObject.activeSelf);
        Assert.Single(Object.FindObjectsByType<MapBonus>(FindObjectsSortMode.None));
        Assert.Empty(Object.FindObjectsByType<NetZombie>(FindObjectsSortMode.None));
        Program.Execute("wait 3");
        // Within 3 more seconds every tile of the debug map is hidden.
        Assert.All(map.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
        // The dug tile is not opened again: its bonus came out once.
        Assert.Single(Object.FindObjectsByType<MapBonus>(FindObjectsSortMode.None));
        var zombie = Object.FindObjectsByType<NetZombie>(FindObjectsSortMode.None).Single();
        // The single zombie that comes out stands at (3.5, 0, 3.5).
        Assert.Equal(new Vector3(3.5f, 0, 3.5f), zombie.transform.position);
        Unsubscribe();
    }
}
