/*
 * Launch detaches the shot from its parent, activates it, sets its velocity and schedules its
 * destruction after the lifetime. Triggers are ignored until then, and so are the owner and any of
 * its children. The first IState it hits is frozen, and the shot is then destroyed.
 */
using UnityEngine;

/// <summary>
/// A shot that flies straight along its forward and freezes the first IState it touches other
/// than whoever launched it.
/// </summary>
public class Projectile : MonoBehaviour
{
    [SerializeField]
    private float speed = 10f;
    [SerializeField]
    private float lifetime = 3f;

    private GameObject owner;
    private bool launched;

    public void Launch(GameObject owner)
    {
        this.owner = owner;
        transform.SetParent(null);
        gameObject.SetActive(true);
        launched = true;

        // Speed is fixed at launch; the rigidbody then carries the shot.
        GetComponent<Rigidbody>().linearVelocity = transform.forward * speed;
        Destroy(gameObject, lifetime);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!launched || IsOwnerPart(other.transform))
        {
            return;
        }

        IState state = other.GetComponentInParent<IState>();
        if (state == null)
        {
            return;
        }

        Debug.Log("Projectile :: freezes " + other.gameObject.name, other.gameObject);
        state.Freeze();
        // Destroy runs only at the end of the frame, so this stops a second trigger in the same
        // step from freezing something else.
        launched = false;
        Destroy(gameObject);
    }

    private bool IsOwnerPart(Transform t)
    {
        // Walks up from the hit collider through its parents, so a hit on any child of the owner
        // is ignored too.
        for (; t != null; t = t.parent)
        {
            if (t.gameObject == owner)
            {
                return true;
            }
        }
        return false;
    }
}
