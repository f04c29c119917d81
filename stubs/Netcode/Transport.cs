// Stand-in for Unity Transport (UnityTransport, NetworkEndpoint): not the real library.
using System.Net;
using UnityEngine;

namespace Unity.Netcode.Transports.UTP
{
    /// <summary>Keeps the relay data it is given; no packets are sent in one process.</summary>
    public class UnityTransport : MonoBehaviour
    {
        public string RelayAddress { get; private set; }
        public ushort RelayPort { get; private set; }

        public void SetHostRelayData(string ipAddress, ushort port, byte[] allocationIdBytes, byte[] key, byte[] connectionData)
        {
            RelayAddress = ipAddress;
            RelayPort = port;
        }
    }
}

namespace Unity.Networking.Transport
{
    public struct NetworkEndpoint
    {
        private readonly IPAddress m_Ip;

        private NetworkEndpoint(IPAddress ip, ushort port)
        {
            m_Ip = ip;
            Port = port;
        }

        public ushort Port { get; }

        /// <summary>"ip:port".</summary>
        public string Address => m_Ip + ":" + Port;

        /// <summary>Parses an IP address (a FormatException when it is not one).</summary>
        public static NetworkEndpoint Parse(string ip, ushort port)
        {
            return new NetworkEndpoint(IPAddress.Parse(ip), port);
        }
    }
}
