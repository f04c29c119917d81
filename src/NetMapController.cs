/*
 * Owns the snow tiles, which are its children, plus two per-tile arrays indexed by sibling index:
 * bMap marks tiles still standing and mapUnits the unit hidden under each. At spawn the authority
 * builds bMap from a random grid or from the active children, clears tiles at spawn points and
 * scatters units. Joining clients receive bMap and rebuild their grid from it. A dig raised
 * through OnSnowDestroyed sinks the tile locally and, via RPC, on every peer. Each peer scores it
 * in Score mode, rescans the A* graph and opens the tile, and only the authority records it and
 * spawns the hidden unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Unity.Netcode;
using UnityEngine;
using Random = UnityEngine.Random;
using Pathfinding;

public class NetMapController : NetworkBehaviour
{
    public static NetMapController Instance;
    [SerializeField]
    private MapConfigSO mapConfig;
    public BlockManager blockManager;
    [SerializeField]
    private bool generateMap = true;
    [SerializeField]
    private bool randomizeMap;
    [SerializeField]
    private float randomizeMapDensity=0.5f;
    private bool[] bMap;
    private GridGenerator gridGenerator;
    UnitType[] mapUnits;
    int objectCounter = 0;
    /// <summary>
    /// Cells handed out by GetFreeIndex with take set, kept out of later picks.
    /// </summary>
    private readonly HashSet<int> takenCells = new HashSet<int>();

    // Snow tiles still standing: a dug tile's collider goes off at once, before it sinks.
    public int BoxOnMap => transform.Cast<Transform>().Count(t => t.gameObject.activeSelf && t.GetComponent<Collider>().enabled);
    public int TotalBoxes { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public override void OnNetworkSpawn()
    {
        gridGenerator = GetComponent<GridGenerator>();
        Events.OnSnowDestroyed += OnSnowDestroyed;
        Events.OpenSnow += OpenSnowRpc;
        NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnectedCallback;

        // Only the authority fills bMap and mapUnits; other peers get bMap from the map RPC and
        // never fill mapUnits.
        if (HasAuthority)
        {
            if (generateMap && randomizeMap)
            {
                gridGenerator.GenerateRandomGrid(randomizeMapDensity, ref bMap);
            }
            else // get data from existing objects
            {
                GetData();
            }
            ClearSnowOnRespawnPoints();
            FillData();
        }
        // On clients this counts the scene's tiles, and it is recounted once the map arrives.
        TotalBoxes = BoxOnMap;
    }

    public override void OnNetworkDespawn()
    {
        Events.OnSnowDestroyed -= OnSnowDestroyed;
        Events.OpenSnow -= OpenSnowRpc;
        NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnectedCallback;
        base.OnNetworkDespawn();
    }

    /// <summary>
    /// bMap[i] follows child i, so the child order is the cell numbering used by every RPC.
    /// </summary>
    private void GetData()
    {
        int childCount = transform.childCount;
        bMap = new bool[childCount];
        for (int i = 0; i < childCount; i++)
        {
            var child = transform.GetChild(i);
            bMap[i] = child.gameObject.activeSelf;
        }
    }

    private void ClearSnowOnRespawnPoints()
    {
        foreach (var spawnPoint in SpawnManager.Instance.spawnPoints)
        {
            // A one-unit cube at each spawn point; each hit is taken as a direct child, and its
            // sibling index is the cell.
            var colliders = Physics.OverlapBox(spawnPoint.position, Vector3.one * 0.5f, Quaternion.identity, 64);
            foreach (var col in colliders)
            {
                int index = col.transform.GetSiblingIndex();
                // Clearing the cell keeps units out of it in FillData and makes joining clients
                // drop the tile too.
                bMap[index] = false;
                col.gameObject.SetActive(false);
            }
        }
    }

    private void OnClientConnectedCallback(ulong clientId)
    {
        NetLogger.Log("NetMapController :: OnClientConnectedCallback: "+ clientId, "yellow");
        // Выполняем только если должны генерировать карту
        if (!generateMap)
        {
            return;
        }
        // The joining peer's own callback is skipped and the server or session owner sends bMap;
        // with generateMap off, clients keep their scene tiles.
        if (NetworkManager.Singleton.LocalClientId != clientId)
        {
            if (IsServer || IsSessionOwner)
            {
                SendMapToClientRpc(bMap, clientId);
            }
        }
    }

    /// <summary>
    /// Sent to every other peer; only the one whose id matches rebuilds its grid and recounts
    /// TotalBoxes.
    /// </summary>
    [Rpc(SendTo.NotMe)]
    private void SendMapToClientRpc(bool[] mapData, ulong clientId)
    {
        NetLogger.Log("NetMapController :: MapRpc: " + mapData.Length, "yellow");

        if (clientId == NetworkManager.Singleton.LocalClientId)
        {
            gridGenerator.GenerateCustomGrid(mapData);
            TotalBoxes = BoxOnMap;
        }
    }
    
    // Destroy snow
    private void OnSnowDestroyed(int index, int playerNum)
    {
        SnowDestroyedRpc(index, playerNum);
        DestroySnow(index);
    }
    
    [Rpc(SendTo.ClientsAndHost)]
    private void SnowDestroyedRpc(int index, int playerNum)
    {
        if (!IsValidIndex(index))
        {
            return;
        }
        // Only Score mode adds a point here for the digger's player number.
        if (GameController.Mode == GameMode.Score)
        {
            GameController.Instance.AddScore(playerNum);
        }
        StartCoroutine(RebuildNavMesh(index));
    }

    /// <summary>
    /// Waits one frame after the tile's collider goes off, rescans the whole A* graph, then opens
    /// the tile.
    /// </summary>
    IEnumerator RebuildNavMesh(int index)
    {
        DestroySnow(index);
        yield return null;
        AstarPath.active.Scan(); // rebuild
        OpenSnow(index);
    }

    // Fill grid with objects
    private void FillData()
    {
        int total = transform.childCount;
        mapUnits = new UnitType[total]; // Clear data

        int GetFreeRandomIndex()
        {
            // The check before each call guarantees a matching cell, so this retry loop ends.
            int randomPos = Random.Range(0, total);
            // Pick random positions until an Empty unit cell under standing snow is selected
            while (mapUnits[randomPos] != UnitType.None || !bMap[randomPos])
            {
                randomPos = Random.Range(0, total);
            }
            return randomPos;
        }
        
        // Example: with 3 such cells and a config of 2 units of one type then 2 of another, the
        // first two land and one of the second does, then the method returns.
        for (int i = 0; i < mapConfig.units.Length; i++)
        {
            for (int j = 0; j < mapConfig.units[i].count; j++)
            {
                // With no empty cell under standing snow left, the rest of the units stay out.
                if (!Enumerable.Range(0, total).Any(c => bMap[c] && mapUnits[c] == UnitType.None))
                {
                    return;
                }
                int index = GetFreeRandomIndex();
                mapUnits[index] = mapConfig.units[i].type;
                Debug.DrawLine(transform.GetChild(index).position, transform.GetChild(index).position + Vector3.up * 5, Color.black, 10f);
            }
        }
    }

    // Ground position of a random cell that hides no unit; a taken cell is not given again.
    public Vector3 GetFreeIndex(bool take)
    {
        // Needs mapUnits from FillData, so it works only on the authority; cells whose unit was
        // opened count as free, and with no candidate left the empty list's indexing throws.
        var free = Enumerable.Range(0, mapUnits.Length).Where(i => mapUnits[i] == UnitType.None && !takenCells.Contains(i)).ToList();
        int index = free[Random.Range(0, free.Count)];
        if (take)
        {
            takenCells.Add(index);
        }
        var pos = transform.GetChild(index).position;
        // Y is zeroed to ground level, as with units spawned in OpenSnow.
        pos.y = 0;
        return pos;
    }

    /// <summary>
    /// Every peer sinks the tile; the authority also marks it dug in bMap, so later joiners get it
    /// removed, and spawns the unit hidden there.
    /// </summary>
    public void OpenSnow(int index)
    {
        Transform trans = transform.GetChild(index);
        DestroySnow(index);
        if (HasAuthority)
        {
            bMap[index] = false;
            var key = mapUnits[index];
            if (key == UnitType.None)
            {
                return;
            }
            // The item comes out once: a tile opened again lets out nothing more.
            mapUnits[index] = UnitType.None;
            var go = Instantiate(mapConfig.GetPrefab(key));
            // The running counter keeps spawned object names distinct.
            go.name += objectCounter++;
            var pos = trans.position;
            pos.y = 0;
            go.transform.position = pos;
            // The node blocker gets the shared block manager before Spawn, while the object is
            // still only local.
            if (go.TryGetComponent(out SingleNodeBlocker blocker))
            {
                blocker.manager = blockManager;
            }
            go.GetComponent<NetworkObject>().Spawn();
        }
    }

    /// <summary>
    /// Bound to Events.OpenSnow, so raising that event calls this RPC, which runs on clients and
    /// host.
    /// </summary>
    [Rpc(SendTo.ClientsAndHost)]
    private void OpenSnowRpc(int index)
    {
        if (!IsValidIndex(index))
        {
            return;
        }
        OpenSnow(index);
    }

    /// <summary>
    /// Guards GetChild in the RPC handlers against indexes outside the tile list.
    /// </summary>
    private bool IsValidIndex(int index)
    {
        return index >= 0 && index < transform.childCount;
    }

    /// <summary>
    /// Switching the collider off first marks the tile dug for BoxOnMap and raycasts, so repeat
    /// calls do nothing; the tile then sinks to y -5 over one second and is deactivated.
    /// </summary>
    private void DestroySnow(int index)
    {
        Transform snow = transform.GetChild(index);
        Collider collider = snow.GetComponent < Collider>();
        if (collider.enabled)
        {
            collider.enabled = false;
            snow.transform.DOMoveY(-5, 1f)
                .OnComplete(() =>
                {
                    snow.gameObject.SetActive(false);
                });
        }
    }
}
