/*
 * A pickup that adds a ModifierSuperShowel component to any object tagged "Player" entering its
 * trigger, then destroys itself.
 */
using UnityEngine;

public class Showel : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            other.gameObject.AddComponent<ModifierSuperShowel>();
            Destroy(gameObject);
        }
    }
}
