/*
 * Drives a networked mushroom blast: on spawn the authority registers it as an enemy, and after
 * one second every peer hides its collider and renderers and shows the effect. The authority then
 * opens snow tiles and kills and pushes characters inside a box around it, rescans pathfinding if
 * any tile opened, and despawns it two seconds later. Despawning untags the object and unregisters
 * it as an enemy.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;

public class NetMushroom : NetworkBehaviour
{
    [SerializeField]
    private float size = 4f;
    [SerializeField]
    private float pushForce = 25f;
    [SerializeField]
    private float spinSpeed = 360f;
    [SerializeField]
    private Vector3 spinAxis = Vector3.forward;
    [SerializeField]
    private GameObject pfx;
    [SerializeField]
    private LayerMask layerMask;

    public override void OnNetworkSpawn()
    {
        StartCoroutine(Init());
    }

    public override void OnNetworkDespawn()
    {
        // Untagged first so tag checks elsewhere stop treating it as an enemy.
        gameObject.tag = "Untagged";
        if (HasAuthority)
        {
            Events.EnemyRemoved?.Invoke(gameObject);
        }
        base.OnNetworkDespawn();
    }

    IEnumerator Init()
    {
        if (HasAuthority)
        {
            Events.EnemyAdded?.Invoke(gameObject);
        }

        yield return new WaitForSeconds(1f);
        GetComponent<BoxCollider>().enabled = false;
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = false;
        }
        pfx.SetActive(true);
        if (HasAuthority)
        {
            Explode();
            yield return new WaitForSeconds(2f);
            GetComponent<NetworkObject>().Despawn();
        }
    }

    void Explode()
    {
        bool isHolesOpen = false;
        // OverlapBox takes half extents, so size 4 checks a world-aligned 8 by 8 by 8 box; the
        // wire cube is drawn with size * 2 to match.
        var overlap = Physics.OverlapBox(transform.position, Vector3.one * size, Quaternion.identity, layerMask, QueryTriggerInteraction.Ignore);
        foreach (var col in overlap)
        {
            if (col.CompareTag("Snow"))
            {
                // The tile's sibling index tells listeners which snow tile to open.
                Events.OpenSnow?.Invoke(col.transform.GetSiblingIndex());
                isHolesOpen = true;
            }
            else if (col.TryGetComponent<IState>(out var _))
            {
                PushRpc(col.gameObject);
            }
        }
        // A single pathfinding scan covers all tiles opened by this blast.
        if (isHolesOpen)
        {
            AstarPath.active.Scan();
        }
    }


    [Rpc(SendTo.ClientsAndHost)]
    void PushRpc(NetworkObjectReference target)
    {
        if (target.TryGet(out NetworkObject prey))
        {
            prey.GetComponent<IState>().Kill();
            // Unlike the mine's push, this raises no score events.
            Utils.Push(prey.gameObject, gameObject, pushForce, 45, true, spinAxis, spinSpeed, false);
        }
        else
        {
            NetLogger.Log("PushRpc Target not found on server", "green");
        }

    }

    void OnDrawGizmos()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector3.zero, Vector3.one * size * 2);
    }

}
