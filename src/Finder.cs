/*
 * Picks a snow target for a bot. It casts rays in four horizontal directions from just above the
 * object and takes the nearest hit on the configured layer. If all four rays miss, it falls back
 * to the closest object tagged "Snow" anywhere in the scene, and it returns null if none exists.
 */
using UnityEngine;

public class Finder : MonoBehaviour
{
    /// <summary>
    /// The default mask 1 &lt;&lt; 6 selects layer 6 only.
    /// </summary>
    [SerializeField]
    private LayerMask layer = 1 << 6;

    [SerializeField]
    private float distance = 20;

    [SerializeField]
    private float rayHeight = 0.5f;

    public GameObject FindTarget()
    {
        GameObject[] hits = new GameObject[4];
        float minDistance = float.MaxValue;
        float dist = 0;
        GameObject found = null;
        // A missed ray reports float.MaxValue, so a miss never beats a hit. The test is strict, so
        // on equal distances the earlier direction (left, right, forward, back) wins.
        hits[0] = GetObjectFrom(-transform.right, out dist);
        if (dist < minDistance)
        {
            minDistance = dist;
            found = hits[0];
        }
        hits[1] = GetObjectFrom(transform.right, out dist);
        if (dist < minDistance)
        {
            minDistance = dist;
            found = hits[1];
        }
        hits[2] = GetObjectFrom(transform.forward, out dist);
        if (dist < minDistance)
        {
            minDistance = dist;
            found = hits[2];
        }
        hits[3] = GetObjectFrom(-transform.forward, out dist);
        if (dist < minDistance)
        {
            minDistance = dist;
            found = hits[3];
        }

        if (found == null)
        {
            GameObject[] snowTiles = GameObject.FindGameObjectsWithTag("Snow");
            foreach (GameObject s in snowTiles)
            {
                // The fallback compares squared distances. Here minDistance is still
                // float.MaxValue, because every ray missed, so the nearest tagged object always
                // wins.
                dist = (transform.position - s.transform.position).sqrMagnitude;
                if (dist < minDistance)
                {
                    minDistance = dist;
                    found = s;
                }
            }
        }

        return found;
    }

    private GameObject GetObjectFrom(Vector3 direction, out float minDistance)
    {
        // Each ray starts rayHeight above the position and reaches at most distance units, 20 by
        // default.
        if (Physics.Raycast(transform.position + new Vector3(0, rayHeight, 0), direction, out RaycastHit hit, distance, layer))
        {
            minDistance = hit.distance;
            return hit.collider.gameObject;
        }
        else
        {
            minDistance = float.MaxValue;
            return null;
        }
    }
}
