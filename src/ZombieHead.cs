/*
 * Controls a detached head that a player can kick into other IState objects. Launch unparents the
 * head and pushes it. A Player touching it before it is kicked sends it forward and marks it
 * kicked. After that, the first IState collider other than the kicker is killed and pushed, and
 * the head is deactivated.
 */
using UnityEngine;

public class ZombieHead : MonoBehaviour
{
    [SerializeField] float pushForce = 5;
    [SerializeField] float pushForceKicked = 25;
    [SerializeField] float spinSpeed = 720;
    [SerializeField] float angle = 10;

    /// <summary>
    /// kicked switches the trigger behaviour and guards Kill. targeted limits the kicked head to
    /// one victim. kickedPlayer is skipped so the kicker is never hit.
    /// </summary>
    GameObject kickedPlayer;
    bool kicked;
    bool targeted;

    public PlayerState GetState()
    {
        return PlayerState.Search;
    }

    public void Kill()
    {
        // Returning when already kicked keeps the 2 s destroy from being scheduled twice.
        if (kicked)
            return;

        kicked = true;
        Destroy(this.gameObject, 2);
    }

    public void Launch(GameObject launchedObject)
    {
        transform.SetParent(null);
        gameObject.SetActive(true);

        // A random spin axis in the horizontal plane.
        Vector3 spinAxis = new Vector3(Random.Range(0f, 1f), 0, Random.Range(0f, 1f));
        Utils.Push(gameObject, launchedObject, pushForce, 10, true, spinAxis, spinSpeed);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (kicked && !targeted)
        {
            if (other.gameObject == kickedPlayer)
                return;

            Debug.Log("OnTriggerEnter " + other.gameObject.name, other.gameObject);

            if (other.gameObject.TryGetComponent(out IState obj))
            {
                obj.Kill();
                Utils.Push(other.gameObject, gameObject, pushForceKicked, 45, true, Vector3.forward, 360);
                gameObject.SetActive(false);
                targeted = true;
            }
        }
        else if (!kicked && other.gameObject.tag == "Player")
        {
            Debug.Log("kick! ", other.gameObject);
            Events.KickHead?.Invoke();

            kickedPlayer = other.gameObject;

            Debug.DrawRay(kickedPlayer.transform.position, kickedPlayer.transform.forward, Color.green, 5);

            // The kick uses double pushForceKicked, which is 50 with the default 25.
            Utils.PushForward(gameObject, other.gameObject, pushForceKicked * 2, angle, true, Vector3.forward, spinSpeed);

            GetComponent<Rigidbody>().useGravity = false;

            // Kill sets kicked, so later triggers take the victim branch above.
            Kill();
        }
    }
}
