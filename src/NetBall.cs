/*
 * Ball contacts are handled only on the authority instance. The first touch by a Player- or
 * Enemy-tagged object marks the ball kicked and launches it away from that kicker on every
 * instance. Once kicked, the next object with an IState, other than the kicker, may score through
 * AddPointRpc, is killed and pushed everywhere, and later contacts are ignored. Touching a
 * Finish-tagged object despawns the ball at once. Each launch or hit also starts a two-second
 * timer after which the authority despawns the ball.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;

public class NetBall : NetworkBehaviour
{
    [SerializeField] float pushForce = 5;
    [SerializeField] float pushForceKicked = 25f;
    [SerializeField] float spinSpeed = 720;
    [SerializeField] float angle = 10;
    
    /// <summary>
    /// Writable only by the owner; it is set in OnTriggerEnter behind the authority check, and it
    /// also decides whether a contact is a kick or a hit.
    /// </summary>
    public NetworkVariable<bool> IsKicked = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
    /// <summary>
    /// Assigned in PushAwayRpc on every receiving instance, so the authority reads it when
    /// excluding the kicker and checking its tag.
    /// </summary>
    GameObject kickedPlayer;
    /// <summary>
    /// Local to the authority: after the first scored hit it blocks every later hit, so one ball
    /// affects at most one target.
    /// </summary>
    bool targeted;

    
    
    /// <summary>
    /// Started on every instance by the RPCs, but only the authority despawns; on the other
    /// instances the coroutine just ends after the wait.
    /// </summary>
    IEnumerator WaitAndDestroy()
    {
        yield return new WaitForSeconds(2f);

        if (HasAuthority)
        {
            NetLogger.Log("Ball Despawn by timeout " + gameObject.name, "cyan");
            gameObject.GetComponent<NetworkObject>().Despawn();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!HasAuthority) return;
        
        if (other.gameObject.CompareTag("Finish") ) // if target
        {
            GetComponent<NetworkObject>().Despawn(true);
            return;
        }

        if (IsKicked.Value && !targeted)
        {
            if (other.gameObject == kickedPlayer) // if kicked back by the same players that kicked
            {
                return;
            }
            Debug.Log("Ball " + this.gameObject.name + " :: OnTriggerEnter " + other.gameObject.name, other.gameObject);
            
            if (other.gameObject.TryGetComponent<IState>(out IState state))
            {
                if (other.gameObject.CompareTag("Player"))
                {
                    AddPointRpc(false); // add point to zombie
                }
                else if (other.gameObject.CompareTag("Enemy") && !kickedPlayer.gameObject.CompareTag("Enemy"))
                {
                    AddPointRpc(true); //add point to player
                }
                
                // The GameObject is converted implicitly to a NetworkObjectReference, so the
                // target needs a NetworkObject for the receivers to resolve it.
                PushRpc(other.gameObject); // Kill the target
                targeted = true;
            }
        }
        else if (!IsKicked.Value)
        {
            if (other.gameObject.CompareTag("Player") || other.gameObject.CompareTag("Enemy"))
            {
                Debug.Log(gameObject.name + " kicked by " + other.gameObject.name, other.gameObject);
                // Setting this before the RPC means any further contact goes through the hit
                // branch above, so the ball can be kicked only once.
                IsKicked.Value = true;
                GetComponent<Rigidbody>().useGravity = false;
                PushAwayRpc(other.gameObject);
            }
        }
    }

    /// <summary>
    /// Runs on every client and the host, so score listeners on each instance receive the same
    /// event.
    /// </summary>
    [Rpc(SendTo.ClientsAndHost)]
    void AddPointRpc(bool toPlayer)
    {
        if (toPlayer)
        {
            Events.AddPointToPlayer?.Invoke();
        }
        else
        {
            Events.AddPointToZombie?.Invoke();
        }
    }

    [Rpc(SendTo.ClientsAndHost)]
    void PushRpc(NetworkObjectReference target)
    {
        if (target.TryGet(out NetworkObject targetNetworkObject))
        {
            NetLogger.Log("PushRpc " + targetNetworkObject.name, "yellow");
            
            // Each receiving instance applies the kill and the push locally instead of waiting for
            // replicated physics.
            targetNetworkObject.GetComponent<IState>().Kill();
            Utils.Push(targetNetworkObject.gameObject, gameObject, pushForceKicked, 45f, true, Vector3.forward, 360f, true);
            StartCoroutine(WaitAndDestroy());
        }
        else
        {
            NetLogger.Log("PushRpc Target not found on server", "red");
        }
    }
    
    [Rpc(SendTo.ClientsAndHost)]
    void PushAwayRpc(NetworkObjectReference target)
    {
        if (target.TryGet(out NetworkObject targetNetworkObject) )
        {
            NetLogger.Log("PushRpc " + gameObject.name+ " " +targetNetworkObject.name, "magenta");

            // Gravity was already disabled on the authority; this repeats it on every other
            // instance before the launch.
            GetComponent<Rigidbody>().useGravity = false;
            kickedPlayer = targetNetworkObject.gameObject;

            // With the default pushForceKicked of 25 the launch force is 50, twice the force used
            // to push a hit target.
            Utils.PushForward(gameObject, kickedPlayer, pushForceKicked *2, angle, true, Vector3.forward, spinSpeed);
                StartCoroutine(WaitAndDestroy());
        }
        else
        {
            NetLogger.Log("PushRpc Target not found on server", "red");
        }
    }
}
