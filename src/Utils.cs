using UnityEngine;

/// <summary>
/// Throws bodies through the air: the CharacterController is switched off and the Rigidbody found
/// in the object's children is handed to physics with a launch velocity.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Throws target away from source at force, raised angle degrees above the horizontal; with
    /// no source it is thrown backward from its own facing. spinSpeed is in degrees per second
    /// about the world axis spinAxis. The last flag, rootMotion, switches the target's Animator to
    /// applyRootMotion, so its hit animation carries the body as it flies; Respawn switches it off again.
    /// </summary>
    public static void Push(GameObject target, GameObject source, float force, float angle = 45, bool spin = false,
        Vector3 spinAxis = default, float spinSpeed = 360, bool rootMotion = false)
    {
        Vector3 away = source != null
            ? target.transform.position - source.transform.position
            : -target.transform.forward;
        away.y = 0;
        // A source standing right on the target gives no direction: fall back to backward.
        if (away.sqrMagnitude < 0.0001f)
        {
            away = -target.transform.forward;
            away.y = 0;
        }

        if (rootMotion)
        {
            var animator = target.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                animator.applyRootMotion = true;
            }
        }

        Throw(target, away, force, angle, spin, spinAxis, spinSpeed);
    }

    /// <summary>
    /// Sends obj along the kicker's forward at force, raised angle degrees above the horizontal.
    /// </summary>
    public static void PushForward(GameObject obj, GameObject kicker, float force, float angle, bool spin,
        Vector3 spinAxis, float spinSpeed)
    {
        Vector3 forward = kicker.transform.forward;
        forward.y = 0;
        Throw(obj, forward, force, angle, spin, spinAxis, spinSpeed);
    }

    private static void Throw(GameObject target, Vector3 horizontal, float force, float angle, bool spin,
        Vector3 spinAxis, float spinSpeed)
    {
        var controller = target.GetComponent<CharacterController>();
        if (controller != null)
        {
            controller.enabled = false;
        }

        var rb = target.GetComponentInChildren<Rigidbody>();
        if (rb == null)
        {
            Debug.Log("Utils :: Push: no Rigidbody on " + target.name);
            return;
        }

        horizontal = horizontal.normalized;
        // Turning about the horizontal axis at right angles to the direction lifts it by angle.
        Vector3 side = Vector3.Cross(Vector3.up, horizontal);
        Vector3 direction = Quaternion.AngleAxis(-angle, side) * horizontal;

        rb.isKinematic = false;
        rb.linearVelocity = direction * force;
        rb.angularVelocity = spin ? spinAxis.normalized * (spinSpeed * Mathf.Deg2Rad) : Vector3.zero;
    }
}
