using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A melee swing: for swingTime seconds everything with an IState (or a Knight) within reach in
/// front of the player takes damage, each once per swing.
/// </summary>
public class AbilityMelee : MonoBehaviour
{
    [SerializeField]
    private float swingTime = 0.4f;
    [SerializeField]
    private float reach = 1f;
    [SerializeField]
    private float damage = 1f;

    private float swingTimer;
    private readonly HashSet<object> hitThisSwing = new HashSet<object>();

    public bool IsShooting => swingTimer > 0;

    public void Shoot()
    {
        if (IsShooting)
        {
            return;
        }
        swingTimer = swingTime;
        hitThisSwing.Clear();
        Debug.Log("AbilityMelee :: swing " + gameObject.name);
        HitInFront();
    }

    private void Update()
    {
        if (!IsShooting)
        {
            return;
        }
        swingTimer -= Time.deltaTime;
        if (IsShooting)
        {
            HitInFront();
        }
    }

    private void HitInFront()
    {
        // A box reach deep and a unit tall, just in front of the player's feet.
        Vector3 center = transform.position + Vector3.up * 0.5f + transform.forward * (reach / 2f);
        Vector3 halfExtents = new Vector3(reach / 2f, 0.5f, reach / 2f);
        IState self = GetComponent<IState>();
        foreach (Collider hit in Physics.OverlapBox(center, halfExtents, transform.rotation))
        {
            IState target = hit.GetComponentInParent<IState>();
            Knight knight = target == null ? hit.GetComponentInParent<Knight>() : null;
            if ((target == null && knight == null) || target == self || !hitThisSwing.Add((object)target ?? knight))
            {
                continue;
            }
            Debug.Log("AbilityMelee :: hit " + hit.gameObject.name, hit.gameObject);
            if (target != null)
            {
                target.Hit(damage);
            }
            else
            {
                knight.Hit(damage);
            }
        }
    }
}
