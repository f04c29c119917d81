/*
 * Follows the target along x only, clamped between leftLimit and rightLimit, and eases toward that
 * point with SmoothDamp. It runs in LateUpdate so the target has already moved this frame.
 */
using UnityEngine;

public class PlayerCamera : MonoBehaviour
{
    [SerializeField] private Vector3 offset = new Vector3(0, 0, -10);
    [SerializeField] private Transform target;
    [SerializeField] private float leftLimit = -10f;
    [SerializeField] private float rightLimit = 10f;
    [SerializeField] private float smoothTime = 0.3f;

    /// <summary>
    /// SmoothDamp carries this velocity between frames to keep the easing continuous.
    /// </summary>
    private Vector3 velocity;

    void Start()
    {
        // Replaces the inspector offset with the starting scene position, so the camera's y and z
        // stay fixed at where it was placed.
        offset = transform.position;
    }

    void LateUpdate()
    {
        if (target == null) return;

        Vector3 targetPosition = offset;
        targetPosition.x = target.position.x;
        
        Vector3 clampedPosition = targetPosition;
        if (clampedPosition.x < leftLimit)
            clampedPosition.x = leftLimit;
        if (clampedPosition.x > rightLimit)
            clampedPosition.x = rightLimit;

        transform.position = Vector3.SmoothDamp(transform.position, clampedPosition, ref velocity, smoothTime);
    }

    public void SetTarget(Transform newTarget)
    {
        target = newTarget;
    }
}
