/*
 * On the authority, spawns a prefab every spawnTime seconds, either on a random child of map or at
 * a random point in a rectangle around the spawner. It raises StartRound when it comes up on the
 * network.
 */
using Unity.Netcode;
using UnityEngine;

public class NetObjectSpawner : NetworkBehaviour
{
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private float spawnTime = 1f;
    [SerializeField]
    private Vector3 spawnZone = new(20f, 0, 25f);
    [SerializeField]
    private bool gridAllign;
    [SerializeField]
    private Transform map;

    private float nextTimeSpawn;
    
    public override void OnNetworkSpawn()
    {
        Events.StartRound?.Invoke(true);
    }

    void Update()
    {
        if (!HasAuthority)
            return;

        if (Time.time > nextTimeSpawn)
        {
            nextTimeSpawn = Time.time + spawnTime;
            Spawn();
        }
    }

    void Spawn()
    {
        var obj = Instantiate(prefab);
        obj.transform.position = GetRandomPosition();
        obj.GetComponent<NetworkObject>().Spawn();
        // The NetworkObjectId is only assigned by Spawn, so the name is suffixed afterwards.
        obj.name += obj.GetComponent<NetworkObject>().NetworkObjectId;
    }

    Vector3 GetRandomPosition()
    {
        // Grid mode takes a random map child's position at the spawner's own height. Otherwise x
        // and z are drawn within half of spawnZone, with y 5 below the spawner: the default 20 by
        // 25 gives x in ±10 and z in ±12.5.
        if (gridAllign)
        {
            var pos = map.GetChild(Random.Range(0, map.childCount)).position;
            pos.y = transform.position.y;
            return pos;
        }
        else
            return transform.position + new Vector3(Random.Range(-spawnZone.x / 2, spawnZone.x / 2), -5, Random.Range(-spawnZone.z / 2, spawnZone.z / 2));
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawCube(transform.position, spawnZone);
    }
}
