using System.Collections.Generic;
using TMPro;
using Unity.Services.Lobbies.Models;
using UnityEngine;

/// <summary>
/// Shows the listed lobbies, one line each with its name and player count.
/// </summary>
public class UILobby : MonoBehaviour
{
    [SerializeField] private TMP_Text listText;

    public void SetList(List<Lobby> lobbies)
    {
        var lines = new List<string>();
        foreach (Lobby lobby in lobbies)
        {
            lines.Add($"{lobby.Name} {lobby.Players.Count}/{lobby.MaxPlayers}");
        }
        listText.text = string.Join("\n", lines);
        NetLogger.Log($"Lobby list ({lobbies.Count}):\n{listText.text}");
    }
}
