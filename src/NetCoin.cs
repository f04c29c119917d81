/*
 * Despawns the coin on the authority when anything enters its trigger.
 */
using Unity.Netcode;
using UnityEngine;

public class NetCoin : NetworkBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (HasAuthority)
        {
            GetComponent<NetworkObject>().Despawn();
        }
    }
}
