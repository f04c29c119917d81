using System.Linq;
using TMPro;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match's first screen: UnityLobby with its UILobby, the NetworkManager's transport and the main menu (the
/// mode menu, with the lobby's HostLobby and Start buttons), a lobby panel beside it that stays on screen (the
/// lobby list, List and Leave), and a LobbyManager.
/// </summary>
public static class MatchMenu
{
    public static void Build()
    {
        var transport = Object.FindObjectsByType<UnityTransport>(FindObjectsSortMode.None).Single();
        var mainMenu = Object.FindObjectsByType<UIMainMenu>(FindObjectsSortMode.None).Single().gameObject;

        var panel = SceneKit.Obj("LobbyPanel").transform;
        var listText = SceneKit.Obj("LobbyList", panel).Add<TMP_Text>();
        var lobbyObject = SceneKit.Obj("UnityLobby");
        var lobbyUI = lobbyObject.Add<UILobby>("listText", listText);
        var lobby = lobbyObject.Add<UnityLobby>("lobbyUI", lobbyUI, "m_UnityTransport", transport, "mainMenuUI", mainMenu);
        SceneKit.Obj("LobbyManager").Add<LobbyManager>();

        // The scene's persistent listeners: each button calls UnityLobby.
        Button(mainMenu.transform, "HostLobby").onClick.AddListener(lobby.OnHostPressed);
        Button(mainMenu.transform, "Start").onClick.AddListener(lobby.StartGame);
        Button(panel, "List").onClick.AddListener(lobby.OnListLobbiesButtonPressed);
        Button(panel, "Leave").onClick.AddListener(lobby.OnLobbyLeaveButtonPressed);
    }

    private static Button Button(Transform parent, string name) => SceneKit.Obj(name, parent).Add<Button>();
}
