/*
 * Moves one plant projectile: Launch detaches it, activates it, sets its velocity and schedules
 * its destruction after lifetime. Trigger contacts and Destroy calls are passed to the owning
 * plant.
 */
using UnityEngine;

public class NetPlantProjectile : MonoBehaviour
{
    private NetPlant m_Plant;
    
    public void Launch(NetPlant plant, float lifetime, float speed)
    {
        m_Plant = plant;
        transform.SetParent(null);
        gameObject.SetActive(true);
        Destroy(gameObject, lifetime);
        GetComponent<Rigidbody>().linearVelocity = transform.forward * speed;
    }
    
    private void OnTriggerEnter(Collider other)
    {
        m_Plant.NetEnter(other, this);
    }

    public void Destroy()
    {
        m_Plant.DestroyProjectile(this);
    }
}
