using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The match scene's first screen: the lobby, its buttons, the mode buttons and NetManager's Client button.</summary>
public class LobbyTests
{
    private static UnityLobby Lobby => Object.FindObjectsByType<UnityLobby>(FindObjectsSortMode.None).Single();
    private static GameObject MainMenu => (GameObject)SceneKit.Get(Lobby, "mainMenuUI");
    private static string ListText => ((TMP_Text)SceneKit.Get(SceneKit.Get(Lobby, "lobbyUI"), "listText")).text;
    private static AuthenticationService Auth => AuthenticationService.Instance;

    /// <summary>
    /// Counts one entry per list, from the line each list writes to the console. The console is
    /// restored even if the run throws.
    /// </summary>
    private static int Lists(Action run)
    {
        var output = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try
        {
            run();
        }
        finally
        {
            Console.SetOut(output);
        }
        return Regex.Matches(log.ToString(), "Showing game select panel").Count;
    }

    private static void Build()
    {
        GameController.Mode = GameMode.None;
        Scenes.Build("match");
    }

    [Fact]
    public void StartSignsInAsRandomPlayerAndListsEveryTwoSecondsWhileTheMenuShows()
    {
        // Building the scene lists once straight away.
        Assert.Equal(1, Lists(Build));
        Assert.Equal(ServicesInitializationState.Initialized, UnityServices.State);
        Assert.Matches("^Player[0-9]+$", Lobby.profileName);
        Assert.Equal(Lobby.profileName, Auth.Profile);
        Assert.True(Auth.IsSignedIn);

        Assert.Equal(0, Lists(() => Engine.Run(1.9f)));
        // From 1.9 to 5.9 seconds, lists fall at 2 and at 4, so two.
        Assert.Equal(2, Lists(() => Engine.Run(4)));
        // Start hides the menu: no more lists.
        Assert.Equal(0, Lists(() => { Program.Execute("click Start"); Engine.Run(4); }));
        Assert.False(MainMenu.activeSelf);
    }

    [Fact]
    public void HostLobbyHostsThroughTheRelayAndCreatesTheLobby()
    {
        Build();
        Program.Execute("click HostLobby");
        var transport = NetworkManager.Singleton.GetComponent<UnityTransport>();
        Assert.Equal("127.0.0.1", transport.RelayAddress);
        Assert.Equal(7777, transport.RelayPort);
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.Single(Object.FindObjectsByType<PlayerController>(FindObjectsSortMode.None));
        Assert.False(MainMenu.activeSelf);

        var lobby = LobbyService.Instance.QueryLobbiesAsync().Result.Results.Single();
        // The lobby takes 4 players, and the signed-in player is its host.
        Assert.Equal(("SnowSession", 4, Auth.PlayerId), (lobby.Name, lobby.MaxPlayers, lobby.HostId));
        // Six characters from A to Z and 2 to 9.
        Assert.Matches("^[A-Z2-9]{6}$", lobby.Data["JoinCode"].Value);
        Assert.Equal(Lobby.profileName, lobby.Players.Single().Data["PlayerName"].Value);
        Program.Execute("click List");
        // Name, then players in the lobby over the most it takes.
        Assert.Equal("SnowSession 1/4", ListText);
    }

    [Fact]
    public void HostLeavingDeletesItsLobbyAndShowsTheMenu()
    {
        Build();
        Program.Execute("click HostLobby");
        Program.Execute("click Leave");
        // The host's lobby is deleted rather than only left, so none remain.
        Assert.Empty(LobbyService.Instance.QueryLobbiesAsync().Result.Results);
        Assert.False(LobbyManager.instance.isHost);
        Assert.True(MainMenu.activeSelf);
    }

    [Theory]
    [InlineData("Score", GameMode.Score, 1)]
    [InlineData("Football", GameMode.Football, 0)]
    public void ModeButtonSetsTheModeTheMatchPlays(string button, GameMode mode, int points)
    {
        Build();
        int[] scores = null;
        Events.PointsUpdated += s => scores = s;
        Program.Execute("click " + button);
        Program.Execute("click HostLobby");
        Assert.Equal(mode, GameController.Mode);
        Program.Execute("move 1 0 1");
        Program.Execute("move 0 1 0.1");
        Program.Execute("hold Interact 1.2");
        // The event may never be raised, leaving scores null, which counts as zero.
        Assert.Equal(points, scores?[0] ?? 0);
        Events.PointsUpdated = null;
    }

    [Fact]
    public void ClientButtonNamesThePlayerAndOnlyMarksAClient()
    {
        Build();
        Assert.Equal(new[] { "Host", "Client" }, Engine.GuiButtons);
        // Cleared first, so the check below proves the click named the player.
        GameController.LocalPlayerName = null;
        Program.Execute("click Client");
        Assert.True(NetworkManager.Singleton.IsClient);
        Assert.False(NetworkManager.Singleton.IsServer);
        Assert.Matches("^Player[0-9]+$", GameController.LocalPlayerName);
        Assert.Empty(Engine.GuiButtons);
        // A client with no server spawns no player object.
        Assert.Empty(GameObject.FindGameObjectsWithTag("Player"));
    }
}
