/*
 * Drives a pathfinding enemy with health, chase notifications and the IState contract. Idle looks
 * for the nearest player, and Chase follows it by raycast. Each entry into and exit from Chase
 * raises Events.ChasePlayer. Hits stun it and subtract health. Reaching zero health, being killed
 * or catching a player all lead to Kill, which stops pathfinding, disables the trigger, schedules
 * destruction and raises EnemyRemoved.
 */
using System.Collections;
using DG.Tweening;
using Pathfinding;
using UnityEngine;

public class Zombie : MonoBehaviour, IState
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

    [Header("Stats")]
    [SerializeField]
    float Health = 5;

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
    /// <summary>
    /// Its enabled flag also marks death: Kill turns it off and Start reads it.
    /// </summary>
    SphereCollider trigger;
    AIPath aiPath;
    Transform currentTarget;
    Animations animations;

    private void Awake()
    {
        animations = GetComponent<Animations>();
        boxCollider = GetComponent<BoxCollider>();
        trigger = GetComponent<SphereCollider>();
        aiPath = GetComponent<AIPath>();
    }

    IEnumerator Start()
    {
        State = EnemyState.Dead;
        Events.EnemyAdded?.Invoke(gameObject);

        yield return new WaitForSeconds(1);
        // Only objects tagged Player at this moment become targets, and the list is not refreshed.
        targets = GameObject.FindGameObjectsWithTag("Player");
        boxCollider.enabled = false;
        // Killed while waking (Kill turns the trigger off), it stays dead.
        if (!trigger.enabled)
            yield break;
        State = EnemyState.Idle;
        prevPosition = transform.position;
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
        // idleSqr shrinks to each closer match, so the nearest player within idleRadius wins. With
        // radius 6, squared distances 25 then 16 give 36→25→16, and the second player is chased.
        float idleSqr = idleRadius * idleRadius;
        currentTarget = null;

        foreach (GameObject go in targets)
        {
            float sqrDist = (transform.position - go.transform.position).sqrMagnitude;
            if (sqrDist < idleSqr)
            {
                idleSqr = sqrDist;
                currentTarget = go.transform;

                State = EnemyState.Chase;
                // ChasePlayer(true) is raised for every closer match in this loop, so two players
                // in range raise it twice in one scan.
                Events.ChasePlayer?.Invoke(this, true);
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
        {
            // Leaving chaseRadius raises ChasePlayer(false). The sight check below still runs this
            // frame, and Update rescans from the next one.
            State = EnemyState.Idle;
            Events.ChasePlayer?.Invoke(this, false);
        }


        Vector3 targetPosition = currentTarget.position;
        Vector3 sightStart = transform.position;

        targetPosition.y = sightStart.y = 1;
        Vector3 dir = (targetPosition - sightStart).normalized;

        Debug.DrawRay(sightStart, dir * viewDistance, Color.yellow);

        // The destination moves only when the first hit within viewDistance is tagged Player.
        // Otherwise the zombie keeps heading to the last seen point.
        if (Physics.Raycast(sightStart, dir, out RaycastHit hit, viewDistance) && hit.transform.CompareTag("Player"))
        {
            lastTargetPosition = hit.transform.position;
            UpdateDestination();
            return true;
        }

        return false;
    }

    void OnStateChanged(EnemyState newState)
    {
    }

    private void UpdateDestination()
    {
        aiPath.destination = lastTargetPosition;
    }


    public void Catched(GameObject player)
    {
        // The chase exit is announced before the state changes, since the check needs the old
        // state. Kill's own check then sees Dead and does not raise it again.
        if (State == EnemyState.Chase)
            Events.ChasePlayer?.Invoke(this, false);

        State = EnemyState.Dead;

        // simulateMovement is turned off before Kill, and Kill then clears the path and disables
        // AIPath.
        aiPath.simulateMovement = false;

        Kill();
        // The player and the zombie both sink to y = -5 over 2 s.
        player.transform.DOMoveY(-5, 2);
        transform.DOMoveY(-5, 2);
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

    public void Kill()
    {
        // This check must run before State becomes Dead, because it reads the previous state.
        if (State == EnemyState.Chase)
            Events.ChasePlayer?.Invoke(this, false);

        State = EnemyState.Dead;

        aiPath.SetPath(null);
        // Turning canSearch off and disabling AIPath means no new path is requested after death.
        aiPath.canSearch = false;
        aiPath.enabled = false;
        animations.Walk(false);

        // Start reads this flag so the zombie stays dead.
        trigger.enabled = false;
        Destroy(gameObject, 5);
        gameObject.tag = "Untagged";

        // From here on, each collision the child collector reports starts WaitAndMoveDown.
        var collisionCollector = GetComponentInChildren<ColissionCollector>();
        collisionCollector.CollisionEntered += CollisionEntered;

        Events.EnemyRemoved?.Invoke(gameObject);
    }

    private Vector3 prevPosition;

    void CalculateSpeed()
    {
        float sqrMagnitude = (transform.position - prevPosition).sqrMagnitude;
        prevPosition = transform.position;

        animations.Walk(sqrMagnitude > 0.00001f);
    }

    public void KillImmediately(GameObject launchedObject)
    {
        // Kill runs first, so the zombie is already Dead and removed before the head animation
        // starts.
        Kill();
        StartCoroutine(AnimateAndKill(launchedObject));
    }

    IEnumerator AnimateAndKill(GameObject launchedObject)
    {
        animations.PullHead(launchedObject);
        yield return new WaitForSeconds(1);
        // After 1 s the first child Rigidbody is made kinematic and the body sinks to y = -5 over
        // 2 s.
        GetComponentInChildren<Rigidbody>().isKinematic = true;
        transform.DOMoveY(-5, 2);
    }

    public void Freeze()
    {
        if (State == EnemyState.Dead)
            return;

        // Leaving the chase is announced, as Kill does.
        if (State == EnemyState.Chase)
            Events.ChasePlayer?.Invoke(this, false);

        State = EnemyState.Freeze;

        animations.Walk(false);
        currentTarget = null;
        aiPath.SetPath(null);
        aiPath.enabled = false;

        // Turns around by adding 180 degrees of yaw over 0.3 s, so 30° becomes 210°.
        // aiPath.rotation takes the transform's rotation at the moment the tween starts.
        float yEuler = transform.eulerAngles.y + 180;
        transform.DORotate(new Vector3(0, yEuler, 0), .3f);
        aiPath.rotation = transform.rotation;

        StartCoroutine(WaitFreeze());
    }

    void Stun()
    {
        // Leaving the chase is announced, as Kill does.
        if (State == EnemyState.Chase)
            Events.ChasePlayer?.Invoke(this, false);

        // Stun uses the Freeze state so Update stops, and it shows the hit material until WaitStun
        // clears it.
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

        // Killed meanwhile, it stays dead.
        if (State == EnemyState.Dead)
            yield break;

        // The destination is set to the zombie's own position so AIPath does not resume an old
        // goal before the next scan.
        aiPath.destination = transform.position;
        aiPath.enabled = true;
        State = EnemyState.Idle;
    }

    IEnumerator WaitStun()
    {
        // The hit material lasts 0.2 s, then the zombie stays stunned 0.3 s more, 0.5 s in total.
        yield return new WaitForSeconds(0.2f);

        ShowHit(false);

        yield return new WaitForSeconds(0.3f);

        // Killed meanwhile, it stays dead.
        if (State == EnemyState.Dead)
            yield break;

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
        GetComponentInChildren<Rigidbody>().isKinematic = true;
        transform.DOMoveY(-5, 2);
    }

    public PlayerState GetState()
    {
        return PlayerState.Search;
    }

    void UpdateHealth(float damage)
    {
        Health -= damage;
        // At zero health the zombie is killed, its head launched and its body sunk.
        if (Health <= 0)
        {
            // Stops the WaitStun that Hit has just started, so the dead zombie does not wake again.
            StopAllCoroutines();
            KillImmediately(default);
        }
    }

    public void Squash()
    {
        
    }

    public void Hit(float damage)
    {
        // Dead zombies ignore hits, so health never drops after death.
        if (State == EnemyState.Dead)
            return;

        // Stun runs before the damage; a lethal hit then stops its WaitStun.
        Stun();
        UpdateHealth(damage);
    }

    private void ShowHit(bool state)
    {
        for (int i = 0; i < renderers.Length; i++)
            renderers[i].material = state ? matHitted : matNormal;
    }

}
