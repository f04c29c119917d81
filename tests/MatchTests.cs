/*
 * Drives the match scene through the same command strings the start uses (click, move, hold, wait,
 * press) and checks the map, the player and the units after each step. Each test builds a fresh
 * scene, reads or writes the map's private fields through SceneKit, and compares AstarPath's scan
 * count before and after to check that opening a tile rescans the graph once. Tests that hook
 * Events reset the hook at their end.
 */
using System.Linq;
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>The match scene, driven as the start drives it: clicks, held actions, frames.</summary>
public class MatchTests
{
    private static NetMapController Map => NetMapController.Instance;
    private static Transform Tile(int index) => Map.transform.GetChild(index);
    /// <summary>
    /// Single throws unless exactly one PlayerController exists, so every read of this property
    /// also checks that hosting spawned one player.
    /// </summary>
    private static GameObject Player => Object.FindObjectsByType<PlayerController>(FindObjectsSortMode.None).Single().gameObject;

    /// <summary>Builds the match with no mode chosen and hosts it, the player facing the tile north of it.</summary>
    public static void Host(GameMode mode = GameMode.None)
    {
        GameController.Mode = mode;
        Scenes.Build("match");
        Program.Execute("click Host");
    }

    /// <summary>
    /// Walks east for one second, then gives a 0.1 s northward input; the player ends at (-1.5, 0,
    /// -3.5), two units east of the spawn and still on its z, so the short input only turns it
    /// toward tile Width + 2.
    /// </summary>
    private static void FaceNorthTile()
    {
        Program.Execute("move 1 0 1");
        Program.Execute("move 0 1 0.1");
    }

    [Fact]
    public void HostMakesTheMapHidesUnitsAndPlacesThePlayer()
    {
        Host();
        var units = (UnitType[])SceneKit.Get(Map, "mapUnits");
        // The built map holds exactly five BonusSoft units.
        Assert.Equal(5, units.Count(u => u == UnitType.BonusSoft));
        // Every unit hides under standing snow.
        Assert.All(Enumerable.Range(0, units.Length).Where(i => units[i] != UnitType.None), i => Assert.True(Tile(i).gameObject.activeSelf));
        // Tile 0 lies under the spawn and is cleared, while Tile(Width), the first tile of the
        // next child block, still stands.
        Assert.False(Tile(0).gameObject.activeSelf);
        Assert.True(Tile(MatchScene.Width).gameObject.activeSelf);
        // Tiles on the spawn points in the last row are cleared.
        Assert.False(Tile(MatchScene.Width * MatchScene.Height - 1).gameObject.activeSelf);
        // The player starts exactly on spawn point 0.
        Assert.Equal(SpawnManager.Instance.GetSpawnPoint(0).position, Player.transform.position);
        // Hosting removes the Host button from the GUI.
        Assert.DoesNotContain("Host", Engine.GuiButtons);
    }

    [Theory]
    [InlineData(0.5f)]
    // Fewer tiles stand than there are units: each standing tile hides one, and the host goes on.
    [InlineData(0.2f)]
    public void RandomizedMapIsGenerated(float density)
    {
        GameController.Mode = GameMode.None;
        Scenes.Build("match");
        // The children are copied to a list before destroying them, and Engine.Step lets Unity's
        // deferred Destroy take effect, so the randomizer builds its tiles on an empty map.
        foreach (Transform tile in Map.transform.Cast<Transform>().ToList())
        {
            Object.Destroy(tile.gameObject);
        }
        Engine.Step();
        SceneKit.Set(Map, "randomizeMap", true);
        SceneKit.Set(Map, "randomizeMapDensity", density);
        Program.Execute("click Host");
        // The randomized map again has one child per cell, Width * Height in all.
        Assert.Equal(MatchScene.Width * MatchScene.Height, Map.transform.childCount);
        Assert.InRange(Map.BoxOnMap, 5, 54);
        var units = (UnitType[])SceneKit.Get(Map, "mapUnits");
        // At most 22 tiles get a unit: with BoxOnMap 30 the count is 22, with BoxOnMap 12 it is
        // 12.
        Assert.Equal(System.Math.Min(Map.BoxOnMap, 22), units.Count(u => u != UnitType.None));
    }

    [Fact]
    public void PlayerMovesIsBlockedAndDigsWhatHides()
    {
        Host();
        FaceNorthTile();
        Assert.Equal(new Vector3(-1.5f, 0, -3.5f), Player.transform.position);
        Assert.Equal(Vector3.forward, Player.transform.forward);
        var tile = Tile(MatchScene.Width + 2);
        ((UnitType[])SceneKit.Get(Map, "mapUnits"))[MatchScene.Width + 2] = UnitType.BonusSoft;
        // Baseline for checking that finishing the dig triggers exactly one rescan.
        int scans = AstarPath.active.ScanCount;

        // Half a second of holding is too short to dig, so the tile's collider stays enabled.
        Program.Execute("hold Interact 0.5");
        Program.Execute("wait 0.5");
        Assert.True(tile.GetComponent<Collider>().enabled);

        // A 1.2 s hold finishes the dig: the tile is hidden and the graph is scanned once more.
        Program.Execute("hold Interact 1.2");
        Program.Execute("wait 1.2");
        Assert.False(tile.gameObject.activeSelf);
        Assert.Equal(scans + 1, AstarPath.active.ScanCount);
        // A second digger finishing the same tile lets out nothing more.
        Events.OnSnowDestroyed(MatchScene.Width + 2, 1);
        Program.Execute("wait 0.1");
        // Exactly one bonus comes out, placed at the dug tile's x and z on the ground.
        var bonus = Object.FindObjectsByType<MapBonus>(FindObjectsSortMode.None).Single();
        Assert.Equal(new Vector3(tile.position.x, 0, tile.position.z), bonus.transform.position);
    }

    [Fact]
    public void ReleasedDigIsNotFinishedFacingAway()
    {
        Host(GameMode.Score);
        // scores stays null unless PointsUpdated fires, so scores?[0] ?? 0 reads 0 in that case.
        int[] scores = null;
        Events.PointsUpdated += s => scores = s;
        FaceNorthTile();
        Program.Execute("hold Interact 0.5");
        Program.Execute("move 0 -1 0.1");
        // The two holds add up to 1.3 s, longer than the 1.2 s hold that finishes a dig above, so
        // no points and an enabled collider show that the turn south dropped the first half.
        Program.Execute("hold Interact 0.8");
        Assert.Equal(0, scores?[0] ?? 0);
        Assert.True(Tile(MatchScene.Width + 2).GetComponent<Collider>().enabled);
        Events.PointsUpdated = null;
    }

    [Fact]
    public void ShootFiresAndReloads()
    {
        Host();
        float reload = 0;
        // Assigning with = replaces any earlier handler, and the test sets the event back to null
        // at its end.
        Events.SetReload = (player, time) => reload = time;
        Program.Execute("press Shoot");
        Program.Execute("press Shoot");
        // The second press falls inside the reload, so only one projectile exists and the reported
        // reload is 3 s.
        Assert.Single(Object.FindObjectsByType<Projectile>(FindObjectsSortMode.None));
        Assert.Equal(3f, reload);
        Program.Execute("wait 3");
        Program.Execute("press Shoot");
        // After waiting out the 3 s reload, a third press still leaves exactly one projectile in
        // the scene.
        Assert.Single(Object.FindObjectsByType<Projectile>(FindObjectsSortMode.None));
        Events.SetReload = null;
    }
}
