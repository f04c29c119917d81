/*
 * Controls the snow-tile map over Netcode. Each child is a tile whose sibling index matches an
 * entry in mapUnits. When a tile is dug, the server turns OnSnowDestroyed into an RPC that sinks
 * the tile on the host and every client. Only the server then spawns the hidden unit from
 * mapConfig as a network object. After timeout seconds the server also opens every remaining tile
 * and rescans the pathfinding graph. Event subscriptions are added on spawn and removed on
 * despawn.
 */
using DG.Tweening;
using Pathfinding;
using System.Collections;
using Unity.Netcode;
using UnityEngine;

public class NetMapDebug : NetworkBehaviour
{
    [SerializeField]
    private MapConfigSO mapConfig;

    [SerializeField]
    private float timeout = 10;

    [SerializeField]
    private BlockManager blockManager;

    public UnitType[] mapUnits;

    public override void OnNetworkSpawn()
    {
        Events.OnSnowDestroyed += OnSnowDestroyed;
        // The OpenSnow event is routed through the RPC, so raising it opens the tile on the host
        // and every client.
        Events.OpenSnow += OpenSnowRpc;

        // Only the server runs the timed reveal. Clients receive each opened tile through the
        // RPCs.
        if (IsServer)
        {
            StartCoroutine(WaitAndStart());
        }
    }

    IEnumerator WaitAndStart()
    {
        yield return new WaitForSeconds(timeout);

        for (int i = 0; i < transform.childCount; i++)
        {
            // Reveals every tile still closed, then rescans the pathfinding graph once all the
            // snow colliders are off.
            if (transform.GetChild(i).GetComponent<Collider>().enabled)
                SnowDestroyedRpc(i);
        }
        AstarPath.active.Scan();
    }

    public override void OnNetworkDespawn()
    {
        Events.OnSnowDestroyed -= OnSnowDestroyed;
        Events.OpenSnow -= OpenSnowRpc;
        base.OnNetworkDespawn();
    }

    private void OnSnowDestroyed(int index, int playerNum)
    {
        // Each instance raises this event locally, so only the server relays it. This prevents a
        // duplicate RPC from each client.
        if (!IsServer)
        {
            return;
        }

        SnowDestroyedRpc(index);
    }

    [Rpc(SendTo.ClientsAndHost)]
    private void SnowDestroyedRpc(int index)
    {
        Transform snow = transform.GetChild(index);
        DestroySnow(snow.gameObject);

        // OpenSnow calls DestroySnow a second time. That call does nothing, because the tile's
        // collider is already disabled.
        OpenSnow(index);
    }

    public void OpenSnow(int index)
    {
        Transform snow = transform.GetChild(index);
        DestroySnow(snow.gameObject);

        // Clients stop after sinking the tile, so the unit is created and network-spawned only
        // once, by the server.
        if (!IsServer)
        {
            return;
        }

        UnitType unit = mapUnits[index];
        if (unit == UnitType.None)
        {
            return;
        }
        // The item comes out once: a tile opened again lets out nothing more.
        mapUnits[index] = UnitType.None;

        GameObject created = Instantiate(mapConfig.GetPrefab(unit));
        // The unit is placed at the tile's x and z, on the ground plane at y = 0.
        Vector3 createPos = snow.position;
        createPos.y = 0;
        created.transform.position = createPos;

        if(created.TryGetComponent<SingleNodeBlocker>(out var blocker))
        {
            // A spawned unit with a SingleNodeBlocker is wired to this map's BlockManager.
            blocker.manager = blockManager;
        }

        created.GetComponent<NetworkObject>().Spawn();
    }

    [Rpc(SendTo.ClientsAndHost)]
    private void OpenSnowRpc(int index)
    {
        OpenSnow(index);
    }

    private void DestroySnow(GameObject snow)
    {
        Collider coll = snow.GetComponent<Collider>();
        // A disabled collider marks the tile as opened. This makes repeat calls harmless, and it
        // is the same flag WaitAndStart checks. The tile sinks 5 units over one second and is then
        // deactivated.
        if (coll.enabled)
        {
            coll.enabled = false;
            snow.transform.DOMoveY(-5, 1f).OnComplete(() => snow.SetActive(false));
        }
    }
}
