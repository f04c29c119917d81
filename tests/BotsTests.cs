using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pathfinding;
using Unity.Netcode;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The match's bots and the Flags mode, driven as the start drives them.</summary>
public class BotsTests
{
    /// <summary>
    /// Single throws unless the match holds exactly one bot, so a second bot fails every test that
    /// reads this.
    /// </summary>
    private static NetBot Bot => Object.FindObjectsByType<NetBot>(FindObjectsSortMode.None).Single();
    private static MapFlag Flag(int i) => Object.FindObjectsByType<MapFlag>(FindObjectsSortMode.None).Single(f => f.name == "Flag" + i);
    private static Vector3 Tile(int index) => NetMapController.Instance.transform.GetChild(index).position;
    /// <summary>
    /// Reads the bot's private colorConfig, so the colour is the one that config gives, not one
    /// fixed in the test.
    /// </summary>
    private static Material Colour(int playerNum) =>
        ((ColorConfigSO)SceneKit.Get(Bot.GetComponent<PlayerColor>(), "colorConfig")).GetPlayerMaterial(playerNum);

    /// <summary>Hosts the match in the given mode with nothing hidden under the snow.</summary>
    private static void Host(GameMode mode, Action beforeHost = null)
    {
        // The mode is set before the scene is built, so it is already in force when the scene
        // starts.
        GameController.Mode = mode;
        Scenes.Build("match");
        // Runs after the build and before hosting, so scene changes such as a moved flag are in
        // place when the bot picks its first target.
        beforeHost?.Invoke();
        Program.Execute("click Host");
        // Every hidden unit is reset to the enum's default only after hosting has filled the map.
        Array.Clear((UnitType[])SceneKit.Get(NetMapController.Instance, "mapUnits"));
    }

    [Fact]
    public void HostSpawnsColouredBotThatShowsAndHeadsForNearestFlag()
    {
        Host(GameMode.Score);
        Assert.Equal(1, Bot.PlayerNum);
        Assert.Equal(SpawnManager.Instance.GetSpawnPoint(1).position, Bot.transform.position);
        Assert.Equal("Bot", ((string[])SceneKit.Get(GameController.Instance, "playerNames"))[1]);
        var body = Bot.transform.GetChild(0).gameObject;
        Assert.Same(Colour(1), body.GetComponent<Renderer>().material);
        // The body starts hidden and shows after half a second.
        Assert.False(body.activeSelf);

        Program.Execute("wait 0.5");
        Assert.True(body.activeSelf);
        // Outside Flags mode the flags stay where the scene put them.
        Assert.Equal(MatchBots.FlagPlaces[0], Bot.GetComponent<AIPath>().destination);
    }

    [Fact]
    public void BotDigsTheSnowInItsWayScoresAndGoesOn()
    {
        // The flag sits on tile 23 before hosting, so the bot's path runs through tile 15 first.
        Host(GameMode.Score, () => Flag(0).transform.position = Tile(23));
        var dug = new List<(int, int)>();
        Action<int, int> onDug = (index, player) => dug.Add((index, player));
        Events.OnSnowDestroyed += onDug;
        int[] scores = null;
        Events.PointsUpdated += s => scores = s;
        var fill = Bot.GetComponentInChildren<UnityEngine.UI.Image>(true);

        Program.Execute("wait 1");
        // Halfway through a dig, so the bar is neither empty nor full.
        Assert.InRange(fill.fillAmount, 0.2f, 0.8f);
        Program.Execute("wait 3");
        Assert.Equal(new[] { (15, 1), (23, 1) }, dug);
        Assert.True(Flag(0).CapturedFlag.Value);
        Assert.Equal(3, scores[1]);
        Events.OnSnowDestroyed -= onDug;
        // Assigning null drops the lambda above too, which cannot be removed by -=.
        Events.PointsUpdated = null;
    }

    [Fact]
    public void BotFleesAnEnemyAndSearchesAgainOnceItIsFarAway()
    {
        Host(GameMode.Score);
        Program.Execute("wait 0.6");
        // The enemy stands 3 units left of the bot.
        var enemy = SceneKit.Obj("Enemy", null, Bot.transform.position + Vector3.left * 3, "Enemy", 10);
        Events.EnemyAdded?.Invoke(enemy);
        Program.Execute("wait 0.1");
        Assert.Equal(PlayerState.Flee, Bot.State.Value);
        // Straight away from the enemy, fleeDistance (10) from where the bot saw it.
        var away = Bot.GetComponent<AIPath>().destination - enemy.transform.position;
        // The 3 units the enemy already stood away, plus fleeDistance 10, give 13 along x.
        Assert.InRange(away.x, 12.9f, 13f);
        Assert.Equal(0, away.z, 3);

        // Far enough from the bot for it to stop fleeing.
        enemy.transform.position = new Vector3(-14, 0, 14);
        Program.Execute("wait 0.1");
        Assert.Equal(PlayerState.Search, Bot.State.Value);
        Assert.Equal(MatchBots.FlagPlaces[0], Bot.GetComponent<AIPath>().destination);

        // A bot that digs instead, with no snow left to find, waits in Search.
        Bot.searchForFlag = false;
        foreach (Transform tile in NetMapController.Instance.transform)
        {
            // No tile stands, so a digging bot finds no target.
            tile.gameObject.SetActive(false);
        }
        // The enemy touches the bot and then moves off, so the bot flees once and ends its flight.
        enemy.transform.position = Bot.transform.position;
        Program.Execute("wait 0.1");
        enemy.transform.position = new Vector3(-14, 0, 14);
        Program.Execute("wait 0.1");
        Assert.Equal(PlayerState.Search, Bot.State.Value);
    }

    [Fact]
    public void ZombieTouchingBotCatchesItAndBotRespawns()
    {
        Host(GameMode.Score);
        Program.Execute("wait 0.6");
        int dead = -1;
        Action<int> onDead = n => dead = n;
        Events.PlayerDead += onDead;
        var zombie = Object.Instantiate(MatchUnits.Zombie(), Bot.transform.position, Quaternion.identity);
        // The blocker gets the map's block manager before Spawn.
        zombie.GetComponent<SingleNodeBlocker>().manager = NetMapController.Instance.blockManager;
        zombie.GetComponent<NetworkObject>().Spawn();
        // Shot as it catches the bot: it stays dead once the freeze is over, and a dead zombie freezes no more.
        zombie.GetComponent<NetZombie>().Freeze();

        Program.Execute("wait 2.1");
        Assert.Equal(1, dead);
        // A second Freeze once the zombie is dead leaves it Dead.
        zombie.GetComponent<NetZombie>().Freeze();
        Assert.Equal(NetZombie.EnemyState.Dead, zombie.GetComponent<NetZombie>().State.Value);
        Assert.True(zombie.transform.position.y < -3.9f);
        Assert.Equal(PlayerState.Dead, Bot.State.Value);

        // The bot is back at its spawn point 3.1 seconds after dying, and searching half a second
        // later.
        Program.Execute("wait 3.1");
        Assert.Equal(SpawnManager.Instance.GetSpawnPoint(1).position, Bot.transform.position);
        Program.Execute("wait 0.5");
        Assert.Equal(PlayerState.Search, Bot.State.Value);
        Events.PlayerDead -= onDead;
    }

    [Fact]
    public void FlagsModePlacesFlagsOnTilesAndEndsTheRoundWhenAllAreCaptured()
    {
        Host(GameMode.Flags);
        var tiles = Enumerable.Range(0, MatchScene.Width * MatchScene.Height).Select(Tile).ToList();
        Assert.Contains(Flag(0).transform.position, tiles);
        Assert.Contains(Flag(1).transform.position, tiles);
        int[] flagsPerPlayer = null;
        // Copies the counts as they stand when the round ends, so the assertion sees those counts
        // even if the array is reused.
        Action<int[]> onOver = f => flagsPerPlayer = (int[])f.Clone();
        Events.RoundOver += onOver;

        // One flag beside the bot, one beside the player.
        Flag(0).transform.position = Tile(1);
        Flag(1).transform.position = Tile(6);
        Program.Execute("wait 1.2");
        Assert.Equal(1, Flag(1).CapturedBy);
        Assert.Same(Colour(1), Flag(1).GetComponentInChildren<Renderer>().material);
        // With its own flag taken, the bot heads for the one left.
        Assert.Equal(Tile(1), Bot.GetComponent<AIPath>().destination);
        // One flag is still free, so the round goes on.
        Assert.Null(flagsPerPlayer);

        Program.Execute("move 1 0 0.5");
        Assert.Equal(0, Flag(0).CapturedBy);
        Assert.Same(Colour(0), Flag(0).GetComponentInChildren<Renderer>().material);
        // Four slots, one per player, and one flag each for the player and the bot.
        Assert.Equal(new[] { 1, 1, 0, 0 }, flagsPerPlayer);
        Events.RoundOver -= onOver;
    }

    [Fact]
    public void FlagsModeWithThePlayerIdleTheBotCapturesBothFlagsAndWins()
    {
        var output = Console.Out;
        var log = new StringWriter();
        // The round's result is read from what it writes to the console.
        Console.SetOut(log);
        try
        {
            GameController.Mode = GameMode.None;
            Scenes.Build("match");
            // The Flags button sets the mode, which stays None until it is clicked.
            Program.Execute("click Flags");
            Program.Execute("click Host");
            Program.Execute("wait 20");
        }
        finally
        {
            // Restored in finally, so a throwing run does not leave the console redirected for
            // later tests.
            Console.SetOut(output);
        }
        Assert.Equal(1, Flag(0).CapturedBy);
        Assert.Equal(1, Flag(1).CapturedBy);
        // Twenty seconds with the player idle is enough for the bot to take both flags.
        Assert.Contains("RoundOver: flags per player: 0, 2, 0, 0 | winner: Bot (1)", log.ToString());
    }
}
