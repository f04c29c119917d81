using System;
using UnityEngine;

/// <summary>
/// Sits on a child trigger and passes what enters it on to its owner.
/// </summary>
public class TriggerCollector : MonoBehaviour
{
    /// <summary>
    /// Raised with the collider that entered and that collider's position.
    /// </summary>
    public event Action<Collider, Vector3> TriggerEntered;

    private void OnTriggerEnter(Collider other)
    {
        TriggerEntered?.Invoke(other, other.transform.position);
    }
}
