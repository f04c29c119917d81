/*
 * Places the map's flags on snow-tile cells and tracks who holds each one across the session. At
 * spawn the authority picks a random cell per flag. It keeps one int per flag in
 * flagIndexWithState: the cell index, plus (player number + 1) * 1000 once the flag is captured.
 * The server or session owner sends these ints to each joining client, which decodes them.
 * CaptureFlagRpc runs on every peer: it recolours the flag, adds score and updates the encoding.
 * Each capture rechecks whether all flags are held and, if so, raises RoundOver with per-player
 * flag counts.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;

public class NetFlagController : NetworkBehaviour
{
    [SerializeField]
    private NetMapController mapController;
    [SerializeField]
    private ColorConfigSO colorConfig;
    [SerializeField]
    private List<MapFlag> flags = new List<MapFlag>();
    [SerializeField]
    private MapFlag flagPrefab;
    /// <summary>
    /// Cell index, a child of the map controller, under each flag; parallel to flags.
    /// </summary>
    private int[] flagIndex;
    /// <summary>
    /// Per flag: the cell index, plus (player + 1) * 1000 once captured, so cell indexes must stay
    /// below 1000 to decode.
    /// </summary>
    private int[] flagIndexWithState;
    public static NetFlagController Instance { get; private set; }

    /// <summary>
    /// Flag counts per player number, refilled by CheckForEndGame; the array fits player numbers 0
    /// to 3.
    /// </summary>
    private int[] playersWithFlags = new int[4];

    void Start()
    {
        Instance = this;

        flagIndex = new int[flags.Count];
        flagIndexWithState = new int[flags.Count];

        NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnectedCallback;
    }

    public override void OnDestroy()
    {
        if (NetworkManager.Singleton != null)
        {
            NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnectedCallback;
        }
        base.OnDestroy();
    }

    /// <summary>
    /// Skips the peer's own connection; only the server or session owner sends the current flag
    /// state to the new client.
    /// </summary>
    private void OnClientConnectedCallback(ulong clientId)
    {
        if (NetworkManager.Singleton.LocalClientId != clientId)
        {
            if (IsServer || IsSessionOwner)
            {
                SendMapToClientRpc(flagIndexWithState, clientId);
            }
        }
    }

    /// <summary>
    /// Reaches every other peer, and each one applies the data only when the id is its own.
    /// </summary>
    [Rpc(SendTo.NotMe)]
    private void SendMapToClientRpc(int[] flagDataWithState, ulong clientId)
    {
        if (clientId == NetworkManager.Singleton.LocalClientId)
        {
            SetFlags(flagDataWithState);
        }
    }

    private void SetFlags(int[] flagDataWithState)
    {
        int childCount = mapController.transform.childCount;
        // Entries past either array's length are ignored, and cells outside the map are skipped
        // below.
        int count = Mathf.Min(flagDataWithState.Length, flags.Count);
        for (int i = 0; i < count; i++)
        {
            // Example: 3037 gives cell 3037 % 1000 = 37 and player 3037 / 1000 - 1 = 2; an
            // uncaptured 37 gives player -1, so only the position is set.
            int index = flagDataWithState[i] % 1000;
            if (index < 0 || index >= childCount)
            {
                continue;
            }
            flagIndex[i] = index;
            int flagPlayerNum = flagDataWithState[i] / 1000 - 1;
            if (flagPlayerNum >= 0 && flagPlayerNum < playersWithFlags.Length)
            {
                CaptureFlag(i, flagPlayerNum);
            }
            flags[i].transform.position = mapController.transform.GetChild(flagIndex[i]).position;
        }
    }

    public override void OnNetworkSpawn()
    {
        if (IsServer || IsSessionOwner)
        {
            // Flags are placed only in Flags mode; otherwise they keep their scene positions.
            if (GameController.Mode == GameMode.Flags)
            {
                int childCount = mapController.transform.childCount;

                for (int i = 0; i < flags.Count; i++)
                {
                    // Cells are drawn independently, so two flags may land on the same cell.
                    int index = Random.Range(0, childCount);
                    flagIndex[i] = index;
                    flagIndexWithState[i] = index;
                    flags[i].transform.position = mapController.transform.GetChild(index).position;
                }
            }
        }
    }

    [Rpc(SendTo.ClientsAndHost)]
    public void CaptureFlagRpc(int flagNum, int playerNum)
    {
        // Out-of-range numbers are dropped before they can index flags or playersWithFlags.
        if (flagNum < 0 || flagNum >= flags.Count || playerNum < 0 || playerNum >= playersWithFlags.Length)
        {
            return;
        }
        CaptureFlag(flagNum, playerNum);
        // Example: player 2 taking the flag on cell 37 stores 3 * 1000 + 37 = 3037.
        flagIndexWithState[flagNum] = (playerNum + 1) * 1000 + flagIndex[flagNum];

        GameController.Instance.AddScore(playerNum);
        Events.FlagCaptured?.Invoke();
    }

    private void CaptureFlag(int flagNum, int playerNum)
    {
        NetLogger.Log("NetFlagController :: CaptureFlag: " + flagNum +" | "+ playerNum, "yellow");
        flags[flagNum].Capture(colorConfig.GetPlayerMaterial(playerNum), playerNum);
        CheckForEndGame();
    }

    /// <summary>
    /// Counts flags per capturer but returns at the first uncaptured flag, so RoundOver fires only
    /// when every flag is captured; the shared array is passed as it is and reset on the next
    /// check.
    /// </summary>
    private void CheckForEndGame()
    {
        for (int i = 0; i < playersWithFlags.Length; i++)
        {
            playersWithFlags[i]=0;
        }
        foreach (var flag in flags)
        {
            if (flag.CapturedFlag.Value)
            {
                playersWithFlags[flag.CapturedBy]++;
            }
            else
            {
                return;
            }
        }
        Events.RoundOver?.Invoke(playersWithFlags);
    }
}
