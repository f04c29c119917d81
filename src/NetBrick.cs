/*
 * Spinning physics projectile whose collisions are handled only on the authority. Snow hits raise
 * OpenSnow with the block's sibling index, destroy the brick and rescan the pathfinding graph.
 * IState hits kill the target first; anything else just destroys the brick. Destruction runs on
 * all clients via RPC and ends in an authority despawn 2 s later.
 */
using System.Collections;
using Pathfinding;
using Unity.Netcode;
using UnityEngine;

public class NetBrick : NetworkBehaviour
{
    [SerializeField] private GameObject fx;

    [SerializeField] private float spinSpeed = 10;

    private Rigidbody rb;
    private bool isDestroyed;

    public override void OnNetworkSpawn()
    {
        rb = GetComponent<Rigidbody>();
        // Each axis gets a random spin between 0 and spinSpeed.
        rb.angularVelocity = new Vector3(Random.value * spinSpeed, Random.value * spinSpeed, Random.value * spinSpeed);
    }


    private void OnTriggerEnter(Collider other)
    {
        if (!HasAuthority)
        {
            return;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (!HasAuthority)
        {
            return;
        }

        // Set by Destroy, so a brick that is already fading does not react to further contacts.
        if (isDestroyed)
        {
            return;
        }
        
        var rescanNeeded = false;

        if (collision.gameObject.CompareTag("Snow"))
        {
            Events.OpenSnow?.Invoke(collision.transform.GetSiblingIndex());

            rescanNeeded = true;
            DestroyRpc();
        }
        else if (collision.gameObject.TryGetComponent(out IState _))
        {
            SquashRpc(collision.gameObject);
        }
        else
        {
            DestroyRpc();
        }
        
        if(rescanNeeded)
        {
            // Rescans the entire graph so pathing reflects the opened snow.
            AstarPath.active.Scan();
        }
    }
    
   
    /// <summary>
    /// Every instance calls Kill on the hit object's IState, then starts the brick's own
    /// destruction.
    /// </summary>
    [Rpc(SendTo.ClientsAndHost)]
    private void SquashRpc(NetworkObjectReference target)
    {
        if (!NetworkManager || !NetworkManager.IsListening)
        {
            Debug.LogError("Rpc methods can only be invoked after starting the NetworkManager!");
            return;
        }

        if (target.TryGet(out NetworkObject targetObject))
        {
            targetObject.GetComponent<IState>().Kill();
            StartCoroutine(WaitAndDestroy());
        }
        else
        {
            NetLogger.Log("PushRpc Target not found on server", "red");
        }
    }

    [Rpc(SendTo.ClientsAndHost)]
    private void DestroyRpc()
    {
        if (!NetworkManager || !NetworkManager.IsListening)
        {
            Debug.LogError("Rpc methods can only be invoked after starting the NetworkManager!");
            return;
        }

        StartCoroutine(WaitAndDestroy());
    }

   

    /// <summary>
    /// Hides the brick immediately and leaves 2 s for the effect before the authority despawns it.
    /// </summary>
    private IEnumerator WaitAndDestroy()
    {
        Destroy();

        yield return new WaitForSeconds(2);

        if (HasAuthority)
        {
            GetComponent<NetworkObject>().Despawn();
        }
    }

    private void Destroy()
    {
        rb.linearVelocity = Vector3.zero;
        rb.isKinematic = true;
        transform.rotation = Quaternion.identity;
        isDestroyed = true;
        GetComponent<Renderer>().enabled = false;
        fx.SetActive(true);
    }
}
