/*
 * Shows Host and Client buttons while this peer runs neither role, and logs connection approval
 * requests and client connections. Each button sets a random local player name, Player0 to
 * Player999, before starting its role.
 */
using System;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;

public class NetManager : MonoBehaviour
{
    private NetworkManager m_NetworkManager;

    private void Awake()
    {
        m_NetworkManager = GetComponent<NetworkManager>();
        // This assignment replaces any approval callback set earlier, unlike the += subscription
        // below.
        m_NetworkManager.ConnectionApprovalCallback = ConnectionApprovalCallback;
        m_NetworkManager.OnClientConnectedCallback += OnClientConnected;
    }

    private void ConnectionApprovalCallback(NetworkManager.ConnectionApprovalRequest request,
        NetworkManager.ConnectionApprovalResponse response)
    {
        NetLogger.Log("ConnectionApprovalCallback " + request.ClientNetworkId+" | "+request.Payload);
    }

    private void OnClientConnected(ulong clientId)
    {
        NetLogger.Log("OnClientConnected " + clientId + " | " + m_NetworkManager.IsServer);
    }

    private void OnClientDisconnected(ulong clientId)
    {
        NetLogger.Log("OnClientDisconnected " + clientId);
    }

    /// <summary>
    /// Once hosting or connected, the area is drawn empty, so the buttons disappear.
    /// </summary>
    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(10, 10, 300, 300));
        
        if (!m_NetworkManager.IsClient && !m_NetworkManager.IsServer)
        {
            StartButtons();
        }
        
        GUILayout.EndArea();
    }

    private void StartButtons()
    {
        if (GUILayout.Button("Host"))
        {
            GameController.LocalPlayerName = "Player"+UnityEngine.Random.Range(0, 1000);
            m_NetworkManager.StartHost();
        }
            
        if (GUILayout.Button("Client"))
        {
            GameController.LocalPlayerName = "Player"+UnityEngine.Random.Range(0, 1000);
            m_NetworkManager.StartClient();
        }
    }
}
