using UnityEngine;

public class Finder : MonoBehaviour
{
    [SerializeField]
    private LayerMask layer = 1 << 6;

    [SerializeField]
    private float distance = 20;

    [SerializeField]
    private float rayHeight = 0.5f;

    /// <summary>
    /// Casts in four directions and takes the nearest hit; if none hits, it falls back to the
    /// closest tagged "Snow" object anywhere.
    /// </summary>
    public GameObject FindTarget()
    {
        GameObject[] biomes = new GameObject[4];
        float minDistance = float.MaxValue;
        // A ray that misses reports float.MaxValue, so it never wins over a real hit.
        float dt = 0;
        GameObject found = null;
        biomes[0] = GetObjectFrom(-transform.right, out dt);
        if (dt < minDistance)
        {
            minDistance = dt;
            found = biomes[0];
        }
        biomes[1] = GetObjectFrom(transform.right, out dt);
        if (dt < minDistance)
        {
            minDistance = dt;
            found = biomes[1];
        }
        biomes[2] = GetObjectFrom(transform.forward, out dt);
        if (dt < minDistance)
        {
            minDistance = dt;
            found = biomes[2];
        }
        biomes[3] = GetObjectFrom(-transform.forward, out dt);
        if (dt < minDistance)
        {
            minDistance = dt;
            found = biomes[3];
        }

        if (found == null)
        {
            // The fallback compares squared distances; it only runs when no ray hit, so the two
            // units are never compared with each other.
            GameObject[] forSearch = GameObject.FindGameObjectsWithTag("Snow");
            foreach (GameObject s in forSearch)
            {
                dt = (transform.position - s.transform.position).sqrMagnitude;
                if (dt < minDistance)
                {
                    minDistance = dt;
                    found = s;
                }
            }
        }

        return found;
    }

    private GameObject GetObjectFrom(Vector3 direction, out float minDistance)
    {
        // The ray starts rayHeight above the pivot and reaches at most distance units, testing
        // only the given layer mask.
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
