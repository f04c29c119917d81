// Stand-in for Unity Gaming Services (Unity.Services.Lobbies: lobbies kept in a list): not the real library.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Authentication;
using Unity.Services.Lobbies.Models;
using UnityEngine;

namespace Unity.Services.Lobbies
{
    public class CreateLobbyOptions
    {
        public bool? IsPrivate { get; set; }
        public Player Player { get; set; }
        public Dictionary<string, DataObject> Data { get; set; }
    }

    public class LobbyService
    {
        private const string IdChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        // Seeded so a run gives the same lobby ids each time.
        private readonly System.Random random = new System.Random(1);
        private readonly List<Lobby> lobbies = new List<Lobby>();

        static LobbyService()
        {
            Engine.Resetting += () => Instance = new LobbyService();
        }

        public static LobbyService Instance { get; private set; } = new LobbyService();

        // The signed-in player creates the lobby and is its host and first player.
        public Task<Lobby> CreateLobbyAsync(string lobbyName, int maxPlayers, CreateLobbyOptions options)
        {
            string playerId = SignedInPlayerId();
            // A null options or a null Data throws here, while the real CreateLobbyAsync accepts
            // null options.
            var data = new Dictionary<string, DataObject>(options.Data);
            var lobby = new Lobby(NewId(), lobbyName, maxPlayers, options.IsPrivate ?? false, playerId, new List<Player> { options.Player }, data);
            lobbies.Add(lobby);
            return Task.FromResult(lobby);
        }

        // Private lobbies are not listed.
        public Task<QueryResponse> QueryLobbiesAsync()
        {
            SignedInPlayerId();
            return Task.FromResult(new QueryResponse(lobbies.FindAll(l => !l.IsPrivate)));
        }

        /// <summary>
        /// There is no sign-in or host check, so any caller can delete any lobby; the real service
        /// lets only the host delete it.
        /// </summary>
        public Task DeleteLobbyAsync(string lobbyId)
        {
            lobbies.Remove(Find(lobbyId));
            return Task.CompletedTask;
        }

        // A lobby left empty is deleted.
        public Task RemovePlayerAsync(string lobbyId, string playerId)
        {
            SignedInPlayerId();
            Lobby lobby = Find(lobbyId);
            lobby.Players.RemoveAll(p => p.Id == playerId);
            if (lobby.Players.Count == 0)
            {
                lobbies.Remove(lobby);
            }
            return Task.CompletedTask;
        }

        private static string SignedInPlayerId()
        {
            if (!AuthenticationService.Instance.IsSignedIn)
            {
                throw new InvalidOperationException("The lobby service needs a signed-in player.");
            }
            return AuthenticationService.Instance.PlayerId;
        }

        private Lobby Find(string lobbyId)
        {
            Lobby lobby = lobbies.Find(l => l.Id == lobbyId);
            if (lobby == null)
            {
                throw new ArgumentException("No lobby " + lobbyId);
            }
            return lobby;
        }

        private string NewId()
        {
            char[] chars = new char[22];
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = IdChars[random.Next(IdChars.Length)];
            }
            return new string(chars);
        }
    }
}

namespace Unity.Services.Lobbies.Models
{
    public class Lobby
    {
        public Lobby(string id, string name, int maxPlayers, bool isPrivate, string hostId, List<Player> players, Dictionary<string, DataObject> data)
        {
            Id = id;
            Name = name;
            MaxPlayers = maxPlayers;
            IsPrivate = isPrivate;
            HostId = hostId;
            Players = players;
            Data = data;
        }

        public string Id { get; }
        public string Name { get; }
        public int MaxPlayers { get; }
        public bool IsPrivate { get; }
        public string HostId { get; }
        public List<Player> Players { get; }
        public Dictionary<string, DataObject> Data { get; }
    }

    public class Player
    {
        public Player(string id = null, Dictionary<string, PlayerDataObject> data = null)
        {
            Id = id;
            Data = data;
        }

        public string Id { get; }
        public Dictionary<string, PlayerDataObject> Data { get; }
    }

    public class DataObject
    {
        public enum VisibilityOptions
        {
            Public
        }

        /// <summary>
        /// The visibility argument is dropped and no Visibility is kept, unlike the real
        /// DataObject.
        /// </summary>
        public DataObject(VisibilityOptions visibility, string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class PlayerDataObject
    {
        public enum VisibilityOptions
        {
            Public
        }

        /// <summary>
        /// The visibility argument is dropped, unlike the real PlayerDataObject, which keeps it.
        /// </summary>
        public PlayerDataObject(VisibilityOptions visibility, string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class QueryResponse
    {
        public QueryResponse(List<Lobby> results)
        {
            Results = results;
        }

        public List<Lobby> Results { get; }
    }
}
