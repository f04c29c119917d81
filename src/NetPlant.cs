/*
 * Runs a networked plant enemy: on spawn it registers as an enemy, waits shootDelay, launches
 * every child projectile, sinks, and after lifetime the authority despawns it. Projectile trigger
 * hits are reported back through NetEnter, and only the authority acts on them. It sends RPCs to
 * clients and host that kill and push the target and remove the projectile, naming it by its index
 * in projectiles.
 */
using System.Collections;
using DG.Tweening;
using Unity.Netcode;
using UnityEngine;

public class NetPlant : NetworkBehaviour
{
    [Header("Movement")]
    [SerializeField]
    private float speed = 20;
    
    [SerializeField]
    private float shootDelay = 1f;
    
    [SerializeField]
    private float lifetime = 5;
    
    [SerializeField]
    private float pushForce = 5;
    
    [SerializeField]
    private NetPlantProjectile[] projectiles;

    public override void OnNetworkSpawn()
    {
        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        Events.EnemyAdded?.Invoke(gameObject);
        yield return new WaitForSeconds(shootDelay);
        for (var p = 0; p < projectiles.Length; p++)
        {
            projectiles[p].Launch(this, lifetime, speed);
        }
        
        // Tweens world Y to -5 over 2 seconds while the lifetime wait below runs.
        transform.DOMoveY(-5, 2f);
        yield return new WaitForSeconds(lifetime);
        if (HasAuthority)
        {
            GetComponent<NetworkObject>().Despawn();
        }
    }

    public override void OnNetworkDespawn()
    {
        gameObject.tag = "Untagged";
        Events.EnemyRemoved?.Invoke(gameObject);
        base.OnNetworkDespawn();
    }
    
    public void NetEnter(Collider other, NetPlantProjectile projectile)
    {
        if (!HasAuthority) return;
        
        // Colliders without IState are ignored and the projectile keeps flying.
        if (other.TryGetComponent<IState>(out var targetScript))
        {
            PushRpc(other.gameObject);
            DestroyProjectile(projectile);
        }
    }
    
    [Rpc(SendTo.ClientsAndHost)]
    private void PushRpc(NetworkObjectReference target)
    {
        if (target.TryGet(out var targetObject))
        {
            NetLogger.Log("PushRpc " + targetObject.name, "yellow");
            targetObject.GetComponent<IState>().KillImmediately(gameObject);
            Utils.Push(targetObject.gameObject, gameObject, pushForce);
            return;
        }
        NetLogger.Log("PushRpc targetObject not found on server", "green");
    }

    public void DestroyProjectile(NetPlantProjectile projectile)
    {
        // A projectile missing from the array sends no RPC.
        for (var p = 0; p < projectiles.Length; p++)
        {
            if (projectiles[p] == projectile)
            {
                DestroyRpc(p);
                return;
            }
        }
    }

    [Rpc(SendTo.ClientsAndHost)]
    private void DestroyRpc(int index)
    {
        var projectile = projectiles[index];
        // The slot may already be destroyed by the lifetime timer set in Launch.
        if (projectile != null)
        {
            Destroy(projectile.gameObject);
        }
    }
}
