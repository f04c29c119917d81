/*
 * A single instance registers in Awake for the point and round events and, in Start, for client
 * connections, then unregisters from all of them in OnDestroy. On the server each new client's
 * player takes its client id as player number, gets the spawn point with that index, is
 * initialised and then registered under a name. Scores are kept per player number, while separate
 * tallies count points for the players' side and the zombies' side.
 */
using System.Linq;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// Keeps the players and their scores, and readies each connecting client's player: under
/// networking nothing else calls PlayerController.Init.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController Instance;
    public static GameMode Mode;
    public static string LocalPlayerName;

    /// <summary>
    /// Indexed by player number, so only numbers 0 to 3 fit.
    /// </summary>
    private int[] scores = new int[4];
    private string[] playerNames = new string[4];
    /// <summary>
    /// Side tallies, raised by the AddPointToPlayer and AddPointToZombie events.
    /// </summary>
    private int playersPoints;
    private int zombiesPoints;

    private void Awake()
    {
        Instance = this;
        Events.AddPointToPlayer += OnPointToPlayer;
        Events.AddPointToZombie += OnPointToZombie;
        Events.RoundOver += OnRoundOver;
    }

    private void Start()
    {
        // NetworkManager sets its Singleton in its own Awake, so it is there by Start.
        if (NetworkManager.Singleton != null)
        {
            NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
        }
    }

    private void OnDestroy()
    {
        Events.AddPointToPlayer -= OnPointToPlayer;
        Events.AddPointToZombie -= OnPointToZombie;
        Events.RoundOver -= OnRoundOver;
        if (NetworkManager.Singleton != null)
        {
            NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnected;
        }
        // Cleared only if no newer instance has replaced this one.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void OnClientConnected(ulong clientId)
    {
        // Only the server knows every client's player object.
        if (!NetworkManager.Singleton.IsServer)
        {
            return;
        }

        // Clients whose player object is not yet set, or who have no PlayerController, are skipped
        // and never registered.
        NetworkObject playerObject = NetworkManager.Singleton.ConnectedClients[clientId].PlayerObject;
        if (playerObject == null)
        {
            return;
        }

        PlayerController player = playerObject.GetComponent<PlayerController>();
        if (player == null)
        {
            return;
        }

        // The host's client id is 0, so the host becomes player 0 at spawnPoints[0]; the next
        // client becomes player 1 at spawnPoints[1].
        player.PlayerNum = (int)clientId;
        player.respawnPoint = SpawnManager.Instance.GetSpawnPoint(player.PlayerNum);
        player.Init();
        // Only the server runs this code, so the local name belongs to the host; any other client
        // is passed null and named by number.
        AddPlayer(player.PlayerNum, clientId == NetworkManager.Singleton.LocalClientId ? LocalPlayerName : null);
    }

    public void AddPlayer(int playerNum, string name)
    {
        // A null or empty name falls back to "Player" plus the number, e.g. AddPlayer(2, null)
        // stores "Player2".
        playerNames[playerNum] = string.IsNullOrEmpty(name) ? "Player" + playerNum : name;
        scores[playerNum] = 0;
        NetLogger.Log("GameController :: AddPlayer: " + playerNum + " " + playerNames[playerNum]);
    }

    public void AddScore(int playerNum)
    {
        scores[playerNum]++;
        NetLogger.Log("GameController :: AddScore: " + NameOf(playerNum) + " has " + scores[playerNum]
            + " | scores: " + string.Join(", ", scores));
        // Listeners get a copy, so later increments do not change an array they kept.
        Events.PointsUpdated?.Invoke((int[])scores.Clone());
    }

    private string NameOf(int playerNum)
    {
        // Player numbers that were never added have a null name and are shown as "Player" plus the
        // number.
        return (playerNames[playerNum] ?? "Player" + playerNum) + " (" + playerNum + ")";
    }

    private void OnPointToPlayer()
    {
        playersPoints++;
        NetLogger.Log("GameController :: Players " + playersPoints + " : " + zombiesPoints + " Zombies");
    }

    private void OnPointToZombie()
    {
        zombiesPoints++;
        NetLogger.Log("GameController :: Players " + playersPoints + " : " + zombiesPoints + " Zombies");
    }

    private void OnRoundOver(int[] flagsPerPlayer)
    {
        // Ties all win: flags {3, 1, 3} give best 3 and winners 0 and 2. Max throws on an empty
        // array.
        int best = flagsPerPlayer.Max();
        var winners = Enumerable.Range(0, flagsPerPlayer.Length)
            .Where(i => flagsPerPlayer[i] == best)
            .Select(NameOf);
        NetLogger.Log("GameController :: RoundOver: flags per player: " + string.Join(", ", flagsPerPlayer)
            + " | winner: " + string.Join(" and ", winners), "yellow");
    }
}
