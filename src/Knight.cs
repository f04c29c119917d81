/*
 * Drives a melee enemy that follows players through an AIPath component while moving between Idle,
 * Chase, Freeze and Dead. Update acts only in Idle and Chase. In Idle it looks for the nearest
 * player within idleRadius. In Chase it re-aims by raycast and drops back to Idle beyond
 * chaseRadius. Anything with an IState component that enters its trigger is killed and knocked
 * away. Freeze, hits and UI pause events stop pathfinding, and a coroutine or the resume event
 * brings it back to Idle.
 */
using System.Collections;
using DG.Tweening;
using Pathfinding;
using UnityEngine;

public class Knight : MonoBehaviour
{
    public enum EnemyState
    {
        Idle,
        Chase,
        Freeze,
        Dead
    }

    public float idleRadius = 6f;
    public float chaseRadius = 10f; // радиус преследования врагов
    public float viewDistance = 12f;

    [Header("Kick force")]
    [SerializeField]
    float pushForce = 25;
    [SerializeField]
    float spinSpeed = 360;
    [SerializeField]
    Vector3 spinAxis = Vector3.forward;

    [Header("Настройки зрения")]
    [SerializeField]
    GameObject[] targets;

    [Header("Renderers")]
    [SerializeField]
    SkinnedMeshRenderer[] renderers;
    [SerializeField]
    Material matNormal;
    [SerializeField]
    Material matHitted;

    [Header("Для отладки")]
    public bool showDebug = false;
    /// <summary>
    /// This is the last point handed to AIPath as the destination. It is kept while the player is
    /// out of sight, so the knight walks to where it last saw them.
    /// </summary>
    Vector3 lastTargetPosition;

    [SerializeField]
    EnemyState state = EnemyState.Idle;
    public EnemyState State
    {
        get => state;
        set
        {
            state = value;
            OnStateChanged(value);
        }
    }

    BoxCollider boxCollider;
    AIPath aiPath;
    Transform currentTarget;
    Animations animations;

    private void Awake()
    {
        animations = GetComponent<Animations>();
        boxCollider = GetComponent<BoxCollider>();
        aiPath = GetComponent<AIPath>();
    }

    IEnumerator Start()
    {
        // Starting as Dead makes Update skip all logic during the one-second wait below.
        State = EnemyState.Dead;
        Events.EnemyAdded?.Invoke(gameObject);
        Events.OnShowUI += Pause;

        yield return new WaitForSeconds(1);
        // Only objects tagged Player at this moment become targets, and the list is not refreshed
        // afterwards.
        targets = GameObject.FindGameObjectsWithTag("Player");
        boxCollider.enabled = false;
        State = EnemyState.Idle;
        prevPosition = transform.position;
    }

    void OnDestroy()
    {
        // Unsubscribing keeps OnShowUI from calling Pause on a destroyed knight.
        Events.OnShowUI -= Pause;
    }

    private void Pause(bool pause)
    {
        if (pause)
        {
            animations.Walk(false);
            aiPath.SetPath(null);
            aiPath.enabled = false;
        }
        else
        {
            // On resume the destination is the knight's own position, so it stands still until the
            // next target search sets a new one.
            aiPath.destination = transform.position;
            aiPath.enabled = true;
            // A stunned, frozen or still waking knight keeps its state: its own wait ends it.
            if (State != EnemyState.Freeze && State != EnemyState.Dead)
                State = EnemyState.Idle;
        }
    }

    void Update()
    {
        if (State == EnemyState.Dead || State == EnemyState.Freeze)
            return;

        if (State == EnemyState.Idle)
            CheckClosestTarget();
        else
            CheckTargetInSight();

        CalculateSpeed();
    }


    // Проверка ближней цели (когда в режиме Idle)
    void CheckClosestTarget()
    {
        // idleSqr shrinks to each closer match, so the loop ends on the nearest player inside
        // idleRadius. With radius 6, players at squared distances 25 and then 16 give 36→25→16,
        // and the second player is chased.
        float idleSqr = idleRadius * idleRadius;
        currentTarget = null;

        foreach (GameObject go in targets)
        {
            float sqrDist = (transform.position - go.transform.position).sqrMagnitude;
            if (sqrDist < idleSqr)
            {
                idleSqr = sqrDist;
                currentTarget = go.transform;

                // The state turns to Chase on the first match, and later, closer matches only
                // replace the target.
                State = EnemyState.Chase;
            }
        }

        if (currentTarget != null)
        {
            lastTargetPosition = currentTarget.position;
            UpdateDestination();
        }
    }


    // Проверка попал ли в поле зрения target для преследования
    bool CheckTargetInSight()
    {
        // Проверяет не отошёл ли дальше чем chaseRadius
        if ((transform.position - currentTarget.position).sqrMagnitude > chaseRadius * chaseRadius)
            State = EnemyState.Idle;

        // Going beyond chaseRadius above sets Idle without returning, so this sight check still
        // runs once. From the next frame Update rescans instead.
        Vector3 targetPosition = currentTarget.position;
        Vector3 sightStart = transform.position;

        targetPosition.y = sightStart.y = 1;
        Vector3 dir = (targetPosition - sightStart).normalized;

        Debug.DrawRay(sightStart, dir * viewDistance, Color.yellow);

        // The destination moves only when the first collider hit within viewDistance is tagged
        // Player. Anything in between leaves the last seen point in place.
        if (Physics.Raycast(sightStart, dir, out RaycastHit hit, viewDistance) && hit.transform.CompareTag("Player"))
        {
            lastTargetPosition = hit.transform.position;
            UpdateDestination();
            return true;
        }

        return false;
    }


    private void OnTriggerEnter(Collider other)
    {
        Debug.Log($"Knight:: OnTriggerEnter: {other.name}", other.gameObject);


        if (other.TryGetComponent(out IState obj))
        {
            obj.Kill();
            Utils.Push(other.gameObject, gameObject, pushForce, 45, true, spinAxis, spinSpeed, true);

            if (other.CompareTag("Player"))
            {
                // After catching a player the knight heads to a random ground point within 20
                // units of the world origin. insideUnitSphere is scaled to radius 20 and y is
                // flattened to 0.
                lastTargetPosition = Random.insideUnitSphere * 20;
                lastTargetPosition.y = 0;
                UpdateDestination();
            }
        }
    }


    void OnStateChanged(EnemyState newState)
    {
    }

    private void UpdateDestination()
    {
        aiPath.destination = lastTargetPosition;
    }

    void OnDrawGizmos()
    {
        if (!showDebug)
            return;

        if (currentTarget != null)
        {
            Gizmos.color = State == EnemyState.Chase ? Color.red : Color.green;
            Gizmos.DrawLine(transform.position, currentTarget.position);
        }

        Gizmos.DrawSphere(lastTargetPosition, .5f);
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, State == EnemyState.Chase ? chaseRadius : idleRadius);
    }

    private Vector3 prevPosition;

    void CalculateSpeed()
    {
        // A squared per-frame displacement above 0.00001, about 0.0032 units, counts as walking.
        float sqrMagnitude = (transform.position - prevPosition).sqrMagnitude;
        prevPosition = transform.position;

        animations.Walk(sqrMagnitude > 0.00001f);
    }


    public void Freeze()
    {
        State = EnemyState.Freeze;

        animations.Walk(false);
        currentTarget = null;
        aiPath.SetPath(null);
        aiPath.enabled = false;

        // Turns the knight around by adding 180 degrees of yaw over 0.3 s, so 30° becomes 210°.
        float yEuler = transform.eulerAngles.y + 180;
        transform.DORotate(new Vector3(0, yEuler, 0), .3f);
        aiPath.rotation = transform.rotation;

        StartCoroutine(WaitFreeze());
    }

    void Stun()
    {
        State = EnemyState.Freeze;
        ShowHit(true);

        animations.Walk(false);
        currentTarget = null;
        aiPath.SetPath(null);
        aiPath.enabled = false;

        StartCoroutine(WaitStun());
    }

    IEnumerator WaitFreeze()
    {
        yield return new WaitForSeconds(1f);

        aiPath.destination = transform.position;
        aiPath.enabled = true;
        State = EnemyState.Idle;
    }

    IEnumerator WaitStun()
    {
        // The hit material shows for 0.2 s, then the knight stays stunned 0.3 s more, 0.5 s in
        // total.
        yield return new WaitForSeconds(0.2f);

        ShowHit(false);

        yield return new WaitForSeconds(0.3f);

        aiPath.destination = transform.position;
        aiPath.enabled = true;
        State = EnemyState.Idle;
    }

    void CollisionEntered(Collision collision)
    {
        StartCoroutine(WaitAndMoveDown());
    }

    IEnumerator WaitAndMoveDown()
    {
        yield return new WaitForSeconds(2);
        // After 2 s the first child Rigidbody becomes kinematic so physics no longer moves it, and
        // the object sinks to y = -5 over 2 s.
        GetComponentInChildren<Rigidbody>().isKinematic = true;
        transform.DOMoveY(-5, 2);
    }

    public void Squash()
    {
    }


    public void Hit(float damage)
    {
        // Every hit on a living knight stuns it. The damage value changes no knight state.
        if (State == EnemyState.Dead)
            return;

        Stun();
    }

    private void ShowHit(bool state)
    {
        for (int i = 0; i < renderers.Length; i++)
            renderers[i].material = state ? matHitted : matNormal;
    }

}
