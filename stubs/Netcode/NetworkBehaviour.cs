// Stand-in for Unity Netcode for GameObjects (NetworkBehaviour, Rpc): not the real library.
using System;
using System.Reflection;
using UnityEngine;

namespace Unity.Netcode
{
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => NetworkManager.Singleton;

        /// <summary>The NetworkObject on this object or its nearest parent.</summary>
        public NetworkObject NetworkObject => GetComponentInParent<NetworkObject>();

        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;
        public bool HasAuthority => IsServer;
        public bool IsOwner => NetworkManager != null && OwnerClientId == NetworkManager.LocalClientId;
        // There is no distributed-authority session here.
        public bool IsSessionOwner => false;
        public bool IsSpawned => NetworkObject != null && NetworkObject.IsSpawned;
        public ulong OwnerClientId => NetworkObject != null ? NetworkObject.OwnerClientId : 0;

        public virtual void OnNetworkSpawn()
        {
        }

        public virtual void OnNetworkDespawn()
        {
        }

        public virtual void OnDestroy()
        {
        }

        // Gives each NetworkVariable of this behaviour its owner, for the write checks.
        internal void BindVariables()
        {
            for (var type = GetType(); type != typeof(NetworkBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(this) is INetworkVariable variable)
                    {
                        variable.Bind(this);
                    }
                }
            }
        }
    }

    /// <summary>Who an Rpc is sent to. Here an Rpc method runs where it is called.</summary>
    public enum SendTo
    {
        Server,
        NotMe,
        ClientsAndHost
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public RpcAttribute(SendTo target)
        {
        }
    }
}
