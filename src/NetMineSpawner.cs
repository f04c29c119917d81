/*
 * On the authority, spawns mines at a fixed interval from random spawn points, launching each one
 * before it is network-spawned. Live mines are kept in Mines, and each mine removes itself from
 * that list when it is torn down. The static Instance points at the latest spawner to wake.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class NetMineSpawner : NetworkBehaviour
{
    [SerializeField]
    private NetMine prefab;
    [SerializeField]
    private float spawnTime = 1f;
    [SerializeField]
    private Transform[] spwnPoints;

    [SerializeField]
    private float launchSpeed = 5;
    [SerializeField]
    private float lifetime = 5;

    private float nextTimeSpawn;

    public static NetMineSpawner Instance { get; private set; }

    public List<NetMine> Mines = new();

    private int count;

    void Awake()
    {
        Instance = this;
    }

    public override void OnNetworkSpawn()
    {
        Events.StartRound?.Invoke(true);
    }

    void Update()
    {
        if (!HasAuthority)
            return;

        // nextTimeSpawn starts at 0, so the first mine appears on the first authority frame, then
        // one every spawnTime seconds.
        if (Time.time > nextTimeSpawn)
        {
            nextTimeSpawn = Time.time + spawnTime;
            Spawn();
        }
    }
    void Spawn()
    {
        var obj = Instantiate(prefab);

        var sp = spwnPoints[Random.Range(0, spwnPoints.Length)];

        obj.transform.position = sp.position;
        // Spreads the launch direction up to 30 degrees either side of the spawn point's forward.
        float randomYaw = Random.Range(-30f, 30f);
        Vector3 randomDir = Quaternion.Euler(0f, randomYaw, 0f) * sp.forward;

        // Launch runs before Spawn so the mine carries its spawner, velocity and lifetime when it
        // goes live.
        obj.Launch(this, randomDir, launchSpeed, lifetime);
        obj.name = "Mine " + count++;
        obj.GetComponent<NetworkObject>().Spawn();

        Mines.Add(obj);
    }
    IEnumerator WaitAndAdd(NetMine mine)
    {
        yield return new WaitForSeconds(0.5f);
        Mines.Add(mine);
    }

}
