/*
 * Spawns a plant that fires every projectile after one second and then sinks. It raises EnemyAdded
 * at start and EnemyRemoved on destruction.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class Plant : MonoBehaviour
{
    [SerializeField]
    Projectile[] projectiles;

    IEnumerator Start()
    {
        Events.EnemyAdded?.Invoke(gameObject);
        Destroy(this.gameObject, 2);
        yield return new WaitForSeconds(1);
        for (int i = 0; i < projectiles.Length; i++)
            projectiles[i].Launch(gameObject);
        // The Destroy set in Start fires one second into this two-second sink.
        transform.DOMoveY(-5, 2);
    }

    void OnDestroy()
    {
        gameObject.tag = "Untagged";
        Events.EnemyRemoved?.Invoke(gameObject);
    }
}
