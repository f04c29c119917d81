// Stand-in for Unity Gaming Services (Unity.Services.Relay: allocations and join codes): not the real library.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Relay.Models;
using UnityEngine;

namespace Unity.Services.Relay
{
    public class RelayService
    {
        private const string JoinCodeChars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
        private const int FirstPort = 7777;

        // Seeded so a run gives the same ids and codes each time.
        private readonly System.Random random = new System.Random(1);
        private readonly List<Allocation> allocations = new List<Allocation>();

        static RelayService()
        {
            Engine.Resetting += () => Instance = new RelayService();
        }

        public static RelayService Instance { get; private set; } = new RelayService();

        // Each allocation gets its own loopback port.
        public Task<Allocation> CreateAllocationAsync(int maxConnections)
        {
            // maxConnections is ignored, and the server is a local loopback port rather than the
            // remote relay endpoint that the real service returns.
            byte[] idBytes = RandomBytes(16);
            var server = new RelayServer("127.0.0.1", FirstPort + allocations.Count);
            var allocation = new Allocation(new Guid(idBytes), idBytes, RandomBytes(64), RandomBytes(16), server);
            allocations.Add(allocation);
            return Task.FromResult(allocation);
        }

        // A new code each call: each allocation asks for its code once.
        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            // allocationId is ignored: the code is not linked to any allocation, and an unknown id
            // still gets one.
            char[] chars = new char[6];
            for (int i = 0; i < chars.Length; i++)
            {
                chars[i] = JoinCodeChars[random.Next(JoinCodeChars.Length)];
            }
            return Task.FromResult(new string(chars));
        }

        private byte[] RandomBytes(int count)
        {
            byte[] bytes = new byte[count];
            random.NextBytes(bytes);
            return bytes;
        }
    }
}

namespace Unity.Services.Relay.Models
{
    public class RelayServer
    {
        public RelayServer(string ipV4, int port)
        {
            IpV4 = ipV4;
            Port = port;
        }

        public string IpV4 { get; }
        public int Port { get; }
    }

    public class Allocation
    {
        public Allocation(Guid allocationId, byte[] allocationIdBytes, byte[] key, byte[] connectionData, RelayServer relayServer)
        {
            AllocationId = allocationId;
            AllocationIdBytes = allocationIdBytes;
            Key = key;
            ConnectionData = connectionData;
            RelayServer = relayServer;
        }

        public Guid AllocationId { get; }
        public byte[] AllocationIdBytes { get; }
        public byte[] Key { get; }
        public byte[] ConnectionData { get; }
        public RelayServer RelayServer { get; }
    }
}
