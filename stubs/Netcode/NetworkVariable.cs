// Stand-in for Unity Netcode for GameObjects (NetworkVariable): not the real library.
using System;
using System.Collections.Generic;

namespace Unity.Netcode
{
    public enum NetworkVariableReadPermission
    {
        Everyone
    }

    public enum NetworkVariableWritePermission
    {
        Server,
        Owner
    }

    internal interface INetworkVariable
    {
        void Bind(NetworkBehaviour behaviour);
    }

    /// <summary>
    /// A value that raises OnValueChanged when it changes. Once its behaviour is spawned, only a server
    /// (Server permission) or the owner (Owner permission) may write it.
    /// </summary>
    public class NetworkVariable<T> : INetworkVariable
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;

        private readonly NetworkVariableWritePermission m_WritePermission;
        private NetworkBehaviour m_Behaviour;
        private T m_Value;

        // Reading is open to everyone in one process, so the read permission changes nothing here.
        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            m_Value = value;
            m_WritePermission = writePerm;
        }

        public T Value
        {
            get => m_Value;
            set
            {
                if (!(m_Behaviour is null) && !CanWrite())
                {
                    throw new InvalidOperationException("No write permission (" + m_WritePermission + ") for a NetworkVariable of " + m_Behaviour.name);
                }
                if (EqualityComparer<T>.Default.Equals(m_Value, value))
                {
                    return;
                }
                var previous = m_Value;
                m_Value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }

        private bool CanWrite()
        {
            return m_WritePermission == NetworkVariableWritePermission.Server ? m_Behaviour.IsServer : m_Behaviour.IsOwner;
        }

        void INetworkVariable.Bind(NetworkBehaviour behaviour)
        {
            m_Behaviour = behaviour;
        }
    }
}
