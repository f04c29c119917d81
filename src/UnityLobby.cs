/*
 * Drives the menu flow. On start it signs in anonymously to Unity Services under a profile name,
 * then lists lobbies and refreshes the list every two seconds while the main menu is visible.
 * Hosting allocates a Relay server, points the transport at it, starts the Netcode host and
 * publishes the relay join code in a new lobby through LobbyManager. Leaving deletes or leaves the
 * lobby depending on host status and shows the menu again. m_UpdateLobbiesListTime is the shared
 * refresh timer, and float.MaxValue means no refresh is scheduled.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Networking.Transport;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using Random = UnityEngine.Random;

//Handles high level game flow between UI and Lobby. 
public class UnityLobby : MonoBehaviour 
{
    public string profileName = "SnowPlayer";
    [SerializeField] bool randomizeName = true;
    [SerializeField] string sessionName = "SnowSession";

    [SerializeField] private UILobby lobbyUI;
    [SerializeField] private UnityTransport m_UnityTransport;
    [SerializeField] private GameObject mainMenuUI;
    
    float m_UpdateLobbiesListTime = float.MaxValue;
    float k_UpdateLobbiesListInterval = 2;
    void Awake()
    {
        // Keeps this object alive across scene loads so the lobby flow survives entering the game
        // scene.
        DontDestroyOnLoad(this.gameObject);
    }
    async void Start()
    {
        try
        {
            await SignInAndInitialize();
            // Unity's overloaded equality makes this true if the component was destroyed during
            // the await, so nothing below touches a destroyed object.
            if (this == null) { return; }
            Debug.Log("Initialization and signin complete.");
            OnListLobbiesButtonPressed();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return;
        }
    }
    
    //needs an async operation to wait for signin
    public async Task SignInAndInitialize()
    {
        try
        {
            if (randomizeName)
            {
                // The integer overload of Random.Range excludes its maximum, giving names from
                // Player0 to Player999.
                profileName = "Player" + Random.Range(0, 1000).ToString();
            }
            await SignInAnonymously(profileName);
            if (this == null) { return; }
        }
        catch(Exception e)
        {
            Debug.LogException(e);
        }
    }
    
     async Task SignInAnonymously(string profileName)
    {
        try
        {
            // Profile switching only matters once services are already initialized; on the first
            // run the profile is applied through InitializationOptions instead.
            SwitchProfileIfNecessary(profileName);
            
            await InitializeUnityServices(profileName);
            
            await AuthenticationService.Instance.SignInAnonymouslyAsync();

            Debug.Log($"Profile: {profileName} PlayerId: {AuthenticationService.Instance.PlayerId}");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    
    private static void SwitchProfileIfNecessary(string profileName)
    {
        try
        {
            if (UnityServices.State == ServicesInitializationState.Initialized)
            {
                if (AuthenticationService.Instance.IsSignedIn)
                {
                    // The profile can only be switched while signed out; clearCredentials false
                    // keeps the saved session of the current profile.
                    AuthenticationService.Instance.SignOut(clearCredentials: false);
                }

                AuthenticationService.Instance.SwitchProfile(profileName);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    
    private static async Task InitializeUnityServices(string profileName)
    {
        try
        {
            InitializationOptions initOpts = new InitializationOptions();
            initOpts.SetProfile(profileName);
            await UnityServices.InitializeAsync(initOpts);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    
    public async void OnHostPressed()
    {
        try
        {
            // Pauses the periodic lobby refresh while hosting starts.
            m_UpdateLobbiesListTime = float.MaxValue;
            //setup on the host side who can connect. This allows a player to connect to the relay server and create a room where others can connect to it through room id
            string joinCode = await InitializeHost(4);
            if (this == null) { return; }
            
            //setup on the unity lobby services side. Save the room room code (connection id) in the lobby data for others to access
            await LobbyManager.instance.CreateLobby(sessionName, 4, profileName, false, joinCode);
            if (this == null) { return; }
            
            mainMenuUI.SetActive(false);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    
    public async Task<string> InitializeHost(int maxPlayerCount)
    {
        //Provide maximum player count. Also reserverd for host
        Allocation allocation = await RelayService.Instance.CreateAllocationAsync(maxPlayerCount);
        
        //get a joined code from relay service that has access to the server
        string relayJoinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);

        var endpoint = NetworkEndpoint.Parse(allocation.RelayServer.IpV4, (ushort)allocation.RelayServer.Port);
        // The parsed endpoint's Address string includes the port, as in host:port, so only the
        // part before the colon is passed to the transport.
        var normalizedAddress = endpoint.Address.Split(':')[0];
        
        m_UnityTransport.SetHostRelayData(normalizedAddress, endpoint.Port, allocation.AllocationIdBytes, allocation.Key, allocation.ConnectionData);
        
        Debug.Log($"Initialized Relay Host and received join code: {relayJoinCode}");
        
        // The host is started only after the relay data is set, so the transport listens through
        // the relay allocation.
        NetworkManager.Singleton.StartHost();
        
        return relayJoinCode; //included with the lobby data so other players can see it and get it and join it
    }

    public async void OnLobbyLeaveButtonPressed()
    {
        try
        {
            await LeaveLobby();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }



    public async Task LeaveLobby()
    {
        try
        {
            // A host deletes the lobby and notifies its members; a client only removes itself.
            if (LobbyManager.instance.isHost)
            {
                await LobbyManager.instance.DeleteAnyActiveLobbyWithNotify();
            }
            else
            {
                await LobbyManager.instance.LeaveJoinedLobby();
            }

            if (this == null) return;

            mainMenuUI.SetActive(true);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    
    public async void OnListLobbiesButtonPressed()
    {
        try
        {
            // Fetches the lobbies, hands them to the UI and schedules the next refresh two seconds
            // after the fetch completes.
            List<Lobby> lobbies = await LobbyManager.instance.GetUpdatedLobbiesList();
            if (this == null) { return; }
            LobbyManager.Log("Showing game select panel", lobbies);
            lobbyUI.SetList(lobbies);
            m_UpdateLobbiesListTime = Time.time + k_UpdateLobbiesListInterval;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void StartGame()
    {
        // Disables the periodic refresh along with hiding the menu, so lobby polling stops during
        // the game.
        m_UpdateLobbiesListTime = float.MaxValue;
        mainMenuUI.SetActive(false);
    }
    
    void Update()
    {
        // check if its time to list lobbies again
        if (Time.time >= m_UpdateLobbiesListTime)
        {
            // Clearing the timer first means a hidden menu stops polling until something
            // reschedules it; because the listing call is async, the timer is set here and reset
            // when the fetch ends, e.g. Time.time 10 schedules 12 and a fetch finishing at 10.5
            // moves it to 12.5.
            m_UpdateLobbiesListTime = float.MaxValue;
    
            if (!mainMenuUI.activeSelf)
            {
                return;
            }
            
            OnListLobbiesButtonPressed();
    
            m_UpdateLobbiesListTime = Time.time + k_UpdateLobbiesListInterval;
        }
    }
}
