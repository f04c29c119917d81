/*
 * Wraps the Unity Lobby service for this client: it creates a lobby as host, deletes it when it is
 * the host's own, leaves it, and lists the lobbies. The one lobby this client is in is kept in
 * joinedLobby, and only CreateLobby sets it. Player ids come from the Authentication service, so
 * the player must already be signed in. The static instance is set in Awake for other scripts to
 * reach.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;

/// <summary>
/// Keeps this player's lobby on the lobby service. The host's lobby carries the relay join code in
/// its data, so players who list the lobbies can reach the host.
/// </summary>
public class LobbyManager : MonoBehaviour
{
    /// <summary>
    /// Key of the public lobby data entry that holds the relay join code.
    /// </summary>
    private const string JoinCodeKey = "JoinCode";
    /// <summary>
    /// Key of the public player data entry that holds the display name.
    /// </summary>
    private const string PlayerNameKey = "PlayerName";

    public static LobbyManager instance;

    public bool isHost;

    private Lobby joinedLobby;

    void Awake()
    {
        instance = this;
    }

    public async Task CreateLobby(string lobbyName, int maxPlayers, string playerName, bool isPrivate, string joinCode)
    {
        // The creator's lobby entry: its authentication id plus its public name.
        var player = new Player(
            id: AuthenticationService.Instance.PlayerId,
            data: new Dictionary<string, PlayerDataObject>
            {
                { PlayerNameKey, new PlayerDataObject(PlayerDataObject.VisibilityOptions.Public, playerName) }
            });
        var options = new CreateLobbyOptions
        {
            IsPrivate = isPrivate,
            Player = player,
            Data = new Dictionary<string, DataObject>
            {
                { JoinCodeKey, new DataObject(DataObject.VisibilityOptions.Public, joinCode) }
            }
        };
        // If the call throws, neither joinedLobby nor isHost changes.
        joinedLobby = await LobbyService.Instance.CreateLobbyAsync(lobbyName, maxPlayers, options);
        isHost = true;
        Debug.Log($"Created lobby {joinedLobby.Name} ({joinedLobby.Id}) with join code {joinCode}");
    }

    /// <summary>
    /// Only the host deletes the lobby; for everyone else this only forgets the host role.
    /// </summary>
    public async Task DeleteAnyActiveLobbyWithNotify()
    {
        // Deletes only when the signed-in player is the lobby's host.
        if (joinedLobby != null && joinedLobby.HostId == AuthenticationService.Instance.PlayerId)
        {
            Lobby lobby = joinedLobby;
            // The field is cleared before the await, so a second call made while the delete is
            // still pending finds no lobby; the lobby stays forgotten even if the delete fails.
            joinedLobby = null;
            await LobbyService.Instance.DeleteLobbyAsync(lobby.Id);
            Debug.Log($"Deleted lobby {lobby.Name} ({lobby.Id})");
        }
        // Cleared whether or not a lobby was deleted.
        isHost = false;
    }

    public async Task LeaveJoinedLobby()
    {
        if (joinedLobby == null)
        {
            return;
        }
        // Cleared before the await, as in the delete above.
        Lobby lobby = joinedLobby;
        joinedLobby = null;
        await LobbyService.Instance.RemovePlayerAsync(lobby.Id, AuthenticationService.Instance.PlayerId);
        Debug.Log($"Left lobby {lobby.Name} ({lobby.Id})");
    }

    public async Task<List<Lobby>> GetUpdatedLobbiesList()
    {
        // A query with no options, so the service's default filters and limits apply.
        QueryResponse response = await LobbyService.Instance.QueryLobbiesAsync();
        return response.Results;
    }

    public static void Log(string message, List<Lobby> lobbies)
    {
        Debug.Log($"{message}: {lobbies.Count} lobbies");
        foreach (Lobby lobby in lobbies)
        {
            var names = new List<string>();
            foreach (Player player in lobby.Players)
            {
                // Players without a name entry are listed by their id.
                names.Add(player.Data != null && player.Data.TryGetValue(PlayerNameKey, out PlayerDataObject name) ? name.Value : player.Id);
            }
            // A lobby with no join code entry shows "none".
            string joinCode = lobby.Data.TryGetValue(JoinCodeKey, out DataObject code) ? code.Value : "none";
            Debug.Log($"Lobby {lobby.Name}: players {lobby.Players.Count}/{lobby.MaxPlayers} ({string.Join(", ", names)}), join code {joinCode}");
        }
    }
}
