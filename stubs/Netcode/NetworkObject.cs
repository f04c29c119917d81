// Stand-in for Unity Netcode for GameObjects (NetworkObject, NetworkObjectReference): not the real library.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkObject : MonoBehaviour
    {
        [field: NonSerialized] public ulong NetworkObjectId { get; private set; }
        [field: NonSerialized] public ulong OwnerClientId { get; private set; }
        [field: NonSerialized] public bool IsSpawned { get; private set; }

        [NonSerialized] private NetworkManager m_Manager;
        // Kept from spawn, so the despawn reaches children that are destroyed first.
        [NonSerialized] private List<NetworkBehaviour> m_Behaviours = new List<NetworkBehaviour>();

        /// <summary>Spawns this object owned by the server; only a server may spawn.</summary>
        public void Spawn()
        {
            var manager = NetworkManager.Singleton;
            if (manager == null || !manager.IsServer)
            {
                // This stub throws InvalidOperationException where Netcode throws its own
                // NotServerException, so a catch for that type does not see this error.
                throw new InvalidOperationException("Only a server can spawn " + name);
            }
            // The server's client id is 0.
            SpawnWith(manager, 0, false);
        }

        /// <summary>Runs OnNetworkDespawn on its behaviours, then destroys the object when destroy is set.</summary>
        public void Despawn(bool destroy = true)
        {
            if (!IsSpawned)
            {
                throw new InvalidOperationException(name + " is not spawned");
            }
            if (!m_Manager.IsServer)
            {
                throw new InvalidOperationException("Only a server can despawn " + name);
            }
            DespawnLocally();
            if (destroy)
            {
                Destroy(gameObject);
            }
        }

        internal void SpawnWith(NetworkManager manager, ulong ownerClientId, bool isPlayerObject)
        {
            if (IsSpawned)
            {
                // This stub throws InvalidOperationException for a second spawn where Netcode
                // throws its SpawnStateException.
                throw new InvalidOperationException(name + " is already spawned");
            }
            m_Manager = manager;
            OwnerClientId = ownerClientId;
            IsSpawned = true;
            NetworkObjectId = manager.AddSpawned(this, ownerClientId, isPlayerObject);

            m_Behaviours = GetComponentsInChildren<NetworkBehaviour>(true)
                .Where(b => ReferenceEquals(b.NetworkObject, this)).ToList();
            foreach (var behaviour in m_Behaviours)
            {
                behaviour.BindVariables();
            }
            foreach (var behaviour in m_Behaviours)
            {
                try
                {
                    behaviour.OnNetworkSpawn();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal void DespawnLocally()
        {
            if (!IsSpawned)
            {
                throw new InvalidOperationException(name + " is not spawned");
            }
            IsSpawned = false;
            m_Manager.RemoveSpawned(this);
            m_Manager = null;
            foreach (var behaviour in m_Behaviours)
            {
                try
                {
                    behaviour.OnNetworkDespawn();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            m_Behaviours = new List<NetworkBehaviour>();
        }

        private void OnDestroy()
        {
            if (IsSpawned)
            {
                DespawnLocally();
            }
        }
    }

    /// <summary>Names a spawned NetworkObject by its id; TryGet finds it while it is still spawned.</summary>
    public struct NetworkObjectReference
    {
        private readonly ulong m_NetworkObjectId;

        private NetworkObjectReference(NetworkObject networkObject)
        {
            if (networkObject == null)
            {
                throw new ArgumentNullException(nameof(networkObject));
            }
            if (!networkObject.IsSpawned)
            {
                throw new ArgumentException(networkObject.name + " is not spawned");
            }
            m_NetworkObjectId = networkObject.NetworkObjectId;
        }

        public bool TryGet(out NetworkObject networkObject)
        {
            var manager = NetworkManager.Singleton;
            networkObject = manager != null ? manager.FindSpawned(m_NetworkObjectId) : null;
            if (networkObject == null)
            {
                networkObject = null;
                return false;
            }
            return true;
        }

        public static implicit operator NetworkObjectReference(GameObject gameObject)
        {
            if (gameObject == null)
            {
                throw new ArgumentNullException(nameof(gameObject));
            }
            var networkObject = gameObject.GetComponent<NetworkObject>();
            if (networkObject == null)
            {
                throw new ArgumentException(gameObject.name + " has no NetworkObject");
            }
            return new NetworkObjectReference(networkObject);
        }
    }
}
