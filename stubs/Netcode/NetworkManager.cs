// Stand-in for Unity Netcode for GameObjects (NetworkManager): not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    /// <summary>
    /// One host in one process: StartHost makes this process server and client 0, StartClient has no server to reach.
    /// </summary>
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }

        public NetworkConfig NetworkConfig = new NetworkConfig();

        [field: NonSerialized] public bool IsServer { get; private set; }
        [field: NonSerialized] public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening => IsServer || IsClient;

        // The only client here is the host itself.
        public ulong LocalClientId => 0;

        /// <summary>
        /// This stub stores ConnectionApprovalCallback but never calls it. In Netcode it is called
        /// for each connecting client when connection approval is turned on.
        /// </summary>
        [field: NonSerialized] public Action<ConnectionApprovalRequest, ConnectionApprovalResponse> ConnectionApprovalCallback { get; set; }
        public event Action<ulong> OnClientConnectedCallback;

        public IReadOnlyDictionary<ulong, NetworkClient> ConnectedClients => m_ConnectedClients;

        [NonSerialized] private Dictionary<ulong, NetworkClient> m_ConnectedClients = new Dictionary<ulong, NetworkClient>();
        [NonSerialized] private Dictionary<ulong, NetworkObject> m_SpawnedObjects = new Dictionary<ulong, NetworkObject>();
        [NonSerialized] private ulong m_NextObjectId = 1;

        static NetworkManager()
        {
            Engine.Resetting += () =>
            {
                if (Singleton != null)
                {
                    Singleton.Shutdown();
                }
                Singleton = null;
            };
        }

        private void OnEnable()
        {
            Singleton = this;
        }

        private void OnDestroy()
        {
            Shutdown();
            if (ReferenceEquals(Singleton, this))
            {
                Singleton = null;
            }
        }

        public bool StartHost()
        {
            if (IsListening)
            {
                Debug.LogError("NetworkManager is already listening");
                return false;
            }
            IsServer = true;
            IsClient = true;

            foreach (var networkObject in FindObjectsByType<NetworkObject>(FindObjectsSortMode.None))
            {
                if (networkObject != null && !networkObject.IsSpawned)
                {
                    networkObject.SpawnWith(this, LocalClientId, false);
                }
            }

            m_ConnectedClients[LocalClientId] = new NetworkClient();
            var prefab = NetworkConfig.PlayerPrefab;
            if (prefab != null)
            {
                if (prefab.GetComponent<NetworkObject>() == null)
                {
                    Debug.LogError("The player prefab " + prefab.name + " has no NetworkObject");
                }
                else
                {
                    var player = Instantiate(prefab).GetComponent<NetworkObject>();
                    player.SpawnWith(this, LocalClientId, true);
                }
            }

            OnClientConnectedCallback?.Invoke(LocalClientId);
            return true;
        }

        public bool StartClient()
        {
            if (IsListening)
            {
                Debug.LogError("NetworkManager is already listening");
                return false;
            }
            // This stub only sets IsClient: no connection is made, no objects are spawned and
            // OnClientConnectedCallback is not raised. Netcode's StartClient instead starts
            // connecting to a server through the transport.
            IsClient = true;
            return true;
        }

        internal ulong AddSpawned(NetworkObject networkObject, ulong ownerClientId, bool isPlayerObject)
        {
            ulong id = m_NextObjectId++;
            m_SpawnedObjects[id] = networkObject;
            if (isPlayerObject && m_ConnectedClients.TryGetValue(ownerClientId, out var client))
            {
                client.PlayerObject = networkObject;
            }
            return id;
        }

        internal void RemoveSpawned(NetworkObject networkObject)
        {
            m_SpawnedObjects.Remove(networkObject.NetworkObjectId);
            foreach (var client in m_ConnectedClients.Values)
            {
                if (ReferenceEquals(client.PlayerObject, networkObject))
                {
                    client.PlayerObject = null;
                }
            }
        }

        internal NetworkObject FindSpawned(ulong networkObjectId)
        {
            return m_SpawnedObjects.TryGetValue(networkObjectId, out var networkObject) ? networkObject : null;
        }

        // Stops listening: every spawned object is despawned while this is still the Singleton.
        private void Shutdown()
        {
            foreach (var networkObject in m_SpawnedObjects.Values.ToList())
            {
                if (networkObject.IsSpawned)
                {
                    networkObject.DespawnLocally();
                }
            }
            m_SpawnedObjects.Clear();
            m_ConnectedClients.Clear();
            IsServer = false;
            IsClient = false;
        }

        public struct ConnectionApprovalRequest
        {
            public ulong ClientNetworkId;
            public byte[] Payload;
        }

        /// <summary>
        /// Empty in this stub. The Netcode class carries the answer to the request, such as
        /// Approved and CreatePlayerObject.
        /// </summary>
        public class ConnectionApprovalResponse
        {
        }
    }

    public class NetworkConfig
    {
        public GameObject PlayerPrefab;
    }

    public class NetworkClient
    {
        public NetworkObject PlayerObject { get; internal set; }
    }
}
