using DG.Tweening;
using Pathfinding;
using Unity.Netcode;
using UnityEngine;

/// <summary>
/// The football mode's zombie: a caught one stops, sinks into the ground and is despawned.
/// </summary>
public class NetZombieFootball : NetworkBehaviour, IZombie
{
    private bool catched;

    public void Catched()
    {
        if (catched)
        {
            return;
        }
        catched = true;
        NetLogger.Log("ZombieFootball Catched " + gameObject.name);

        // Stops: nothing moves it or catches it again while it sinks.
        var aiPath = GetComponent<AIPath>();
        if (aiPath != null)
        {
            aiPath.simulateMovement = false;
        }
        foreach (var zombieCollider in GetComponentsInChildren<Collider>())
        {
            zombieCollider.enabled = false;
        }
        gameObject.tag = "Untagged";

        transform.DOMoveY(-4, 2).OnComplete(() =>
        {
            if (HasAuthority)
            {
                GetComponent<NetworkObject>().Despawn();
            }
        });
    }
}
