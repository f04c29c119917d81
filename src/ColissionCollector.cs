/*
 * Forwards this object's OnCollisionEnter calls to the CollisionEntered delegate, which only code
 * in the same assembly can assign.
 */
using System;
using UnityEngine;

public class ColissionCollector : MonoBehaviour
{
    public Action<Collision> CollisionEntered { get; internal set; }

    private void OnCollisionEnter(Collision collision)
    {
        CollisionEntered?.Invoke(collision);
    }
}
