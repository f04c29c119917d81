/*
 * Re-blocks the pathfinding node under this object at most once every updateRate seconds, using
 * the SingleNodeBlocker on the same GameObject.
 */
using Pathfinding;
using UnityEngine;

public class Blocker : MonoBehaviour
{
    [SerializeField]
    private float updateRate = 0.2f;

    private SingleNodeBlocker blocker;
    private float time;

    private void Start()
    {
        blocker = GetComponent<SingleNodeBlocker>();
    }

    private void Update()
    {
        // With the default 0.2, a frame at time 1.0 blocks and moves the next allowed time to 1.2.
        if (Time.time > time)
        {
            time = Time.time + updateRate;
        }
        else
        {
            return;
        }

        SlowUpdate();
    }

    private void SlowUpdate()
    {
        blocker.BlockAtCurrentPosition();
    }
}
