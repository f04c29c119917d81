/*
 * Sets off a timed blast. After timeout seconds the mushroom hides its collider and renderers,
 * shows its effect and checks a world-aligned box around itself. Snow tiles in the box are opened
 * and IState objects are killed and pushed away.
 */
using System.Collections;
using UnityEngine;

public class Mushroom : MonoBehaviour
{
    [SerializeField]
    GameObject pfx;
    [SerializeField]
    float timeout = 1;
    [SerializeField]
    float size = 4;

    [SerializeField]
    float pushForce = 25;
    [SerializeField]
    float spinSpeed = 360;
    [SerializeField]
    Vector3 spinAxis = Vector3.forward;



    IEnumerator Start()
    {
        Events.EnemyAdded?.Invoke(gameObject);

        yield return new WaitForSeconds(timeout);
        GetComponent<BoxCollider>().enabled = false;
        foreach (var renderer in GetComponentsInChildren<Renderer>())
            renderer.enabled = false;
        // Destroy is deferred by 2 s, so the blast code below still runs in this frame.
        Destroy(this.gameObject, 2);

        pfx.SetActive(true);

        // size is a half-extent, so the default 4 covers a cube 8 units wide, the same size * 2
        // the gizmo draws.
        Collider[] colliders = Physics.OverlapBox(transform.position, Vector3.one * size, Quaternion.identity);
        bool scan = false;
        foreach (Collider collider in colliders)
        {
            if (collider.CompareTag("Snow"))
            {
                NetMapController.Instance.OpenSnow(collider.transform.GetSiblingIndex());
                scan = true;
            }
            else if (collider.TryGetComponent(out IState obj))
            {
                obj.Kill();
                Utils.Push(collider.gameObject, gameObject, pushForce, 45, true, spinAxis, spinSpeed);
            }
        }
        // The pathfinding graph is rescanned once, and only if any snow was opened.
        if (scan)
            AstarPath.active.Scan();
    }

    void OnDestroy()
    {
        gameObject.tag = "Untagged";
        Events.EnemyRemoved?.Invoke(gameObject);
    }

    void OnDrawGizmos()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.DrawWireCube(Vector3.zero, Vector3.one * size * 2);
    }

}
