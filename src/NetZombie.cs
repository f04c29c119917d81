/*
 * Runs one networked zombie enemy. The owner picks the nearest player inside idleRadius, keeps
 * chasing it while it stays within chaseRadius, and sends the A* path toward the last point a
 * raycast saw it. Every peer drives the walk animation from how far the zombie moved since the
 * last frame. The Init coroutine must finish before Update does anything. The synced State is
 * written only where HasAuthority holds, while Freeze goes through an RPC so each peer counts hits
 * itself. Kill and Squash shut down the pathing, and the authority later despawns the object.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;
using Pathfinding;
using DG.Tweening;
using JetBrains.Annotations;

public class NetZombie : NetworkBehaviour, IState, IZombie
{
    /// <summary>
    /// idleRadius limits where a new target can be picked, and chaseRadius limits how far the
    /// current target may get before the zombie gives up; both are compared squared.
    /// </summary>
    public float idleRadius = 6;
    public float chaseRadius = 10f;
    public float viewDistance = 12f;

    [Header("A* Blocker")]
    [SerializeField]
    private float updateRate = 0.2f;

    [Header("Настройки зрения")]
    [SerializeField]
    private GameObject[] targets;


    [Header("Для отладки")]
    public bool showDebug;

    /// <summary>
    /// This is the last seen point of the target, and the A* destination is always copied from it.
    /// </summary>
    Vector3 lastTargetPosition;

    public enum EnemyState
    {
        Idle,
        Chase,
        Freeze,
        Dead,
    }

    /// <summary>
    /// Set through SetState, so only the authority writes it and other peers just read it.
    /// </summary>
    public NetworkVariable<EnemyState> State = new NetworkVariable<EnemyState>();
    private SingleNodeBlocker blocker;
    /// <summary>
    /// This is the Time.time at which SlowUpdate is next due.
    /// </summary>
    float time;
    BoxCollider boxCollider;
    SphereCollider trigger;
    private bool started;
    private AIPath aiPath;
    private Transform currentTarget;
    Animations animations;
    private Vector3 prevPosition;
    /// <summary>
    /// FreezeRpc counts hits separately on each peer.
    /// </summary>
    private int hitCount;

    public override void OnNetworkSpawn()
    {
        animations = GetComponent<Animations>();
        boxCollider = GetComponent<BoxCollider>();
        trigger = GetComponent<SphereCollider>();
        blocker = GetComponent<SingleNodeBlocker>();
        aiPath = GetComponent<AIPath>();
        StartCoroutine(Init());
        base.OnNetworkSpawn();
    }

    /// <summary>
    /// EnemyAdded fires at once, but the object only becomes active after one second; only the
    /// owner fills targets, which is fine because non-owners return in Update before targets is
    /// read.
    /// </summary>
    private IEnumerator Init()
    {
        Events.EnemyAdded?.Invoke(gameObject);

        yield return new WaitForSeconds(1f);

        if (IsOwner)
        {
            targets = GameObject.FindGameObjectsWithTag("Player");
        }

        boxCollider.enabled = false;
        started = true;
        // Seeding prevPosition here keeps the first CalculateSpeed from reading the spawn offset
        // as movement.
        prevPosition = transform.position;
    }

    void Update()
    {
        // started is also cleared while frozen and after Kill, Squash or Catched, so all of those
        // stop the AI.
        if (!started || State.Value == EnemyState.Dead)
            return;

        CalculateSpeed();

        // The walk animation above runs on every peer, but target choice and pathing run only on
        // the owner.
        if (!IsOwner)
            return;

        CheckClosestTarget();
        //при чейзе двигаем цель к текущему местоположению, если потеряли цель в зоне видимости
        if (currentTarget != null)
        {
            CheckTargetInSight();
        }

        // Example: with updateRate 0.2 and Time.time at 3.05 past time, time becomes 3.25.
        if (Time.time > time)
        {
            time = Time.time + updateRate;
            SlowUpdate();
        }

    }

    /// <summary>
    /// Отдельный апдейт, редко вызываемый
    /// </summary>
    private void SlowUpdate()
    {
        //обновляем блок на позиции
        blocker.BlockAtCurrentPosition();
    }

    private void SetState(EnemyState state)
    {
        // On a non-authority peer this does nothing, so State stays as the authority last set it.
        if (HasAuthority)
            State.Value = state;
    }

    /// <summary>
    /// Проверяем цели, выбираем ближайшую в радиусе
    /// </summary>
    void CheckClosestTarget()
    {
        // Starting at idleRadius squared (6 gives 36) means only players closer than idleRadius
        // can win, and a farther target already being chased keeps currentTarget unchanged.
        var closestSqrDist = idleRadius * idleRadius;
        Transform t = null;

        foreach (var target in targets)
        {
            var sqrDist = (transform.position - target.transform.position).sqrMagnitude;

            //задача позволить зомби обнаружить игрока, если тот попал в его окно видимости
            if (sqrDist < closestSqrDist)
            {
                //выделяем ближайшую цель
                closestSqrDist = sqrDist;
                t = target.transform;

                // The state turns to Chase as soon as any player comes within idleRadius, even if
                // a closer one follows later in the loop.
                SetState(EnemyState.Chase);  // установить статус на преследование
            }
        }

        // When no player is near, currentTarget keeps its old value, so CheckTargetInSight keeps
        // tracking it until it leaves chaseRadius.
        if (t != null)
        {
            currentTarget = t;
            lastTargetPosition = currentTarget.position;
            UpdateDestination();
        }
    }

    /// <summary>
    /// Если цель в зоне досягаемости, то обновляем положение, двигаться к игроку
    /// </summary>
    bool CheckTargetInSight()
    {
        //цель слишком далеко, преследовать не будем
        if ((transform.position - currentTarget.position).sqrMagnitude > chaseRadius * chaseRadius)
        {
            SetState(EnemyState.Idle);
            return false;
        }

        //выпускаем луч из центра монстра до позиции игрока, бежим туда
        var targetPos = currentTarget.position;
        var startPos = transform.position;

        // Both points are set to height 1 so the ray runs level.
        targetPos.y = startPos.y = 1;

        var direction = (targetPos - startPos).normalized;

        Debug.DrawRay(startPos, direction * viewDistance, Color.yellow);

        //если попали в цель в зоне видимости - продолжать двигаться туда
        if (Physics.Raycast(startPos, direction, out var rayHit, viewDistance)
            && rayHit.transform.CompareTag("Player"))
        {
            lastTargetPosition = rayHit.transform.position;
            UpdateDestination();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Обновление положения цели преследовани
    /// </summary>
    private void UpdateDestination()
    {
        aiPath.destination = lastTargetPosition;
    }

    /// <summary>
    /// Clearing started and simulateMovement before Kill stops the AI and the path motion, and then
    /// the body sinks 4 units over 2 seconds.
    /// </summary>
    public void Catched()
    {
        started = false;

        aiPath.simulateMovement = false;
        Kill();

        transform.DOMoveY(-4, 2);
    }

    private void OnDrawGizmos()
    {
        if (!showDebug)
            return;


        if (currentTarget != null)
        {
            Gizmos.color = State.Value == EnemyState.Chase ? Color.red : Color.green;
            Gizmos.DrawLine(transform.position, currentTarget.position);
        }

        Gizmos.DrawSphere(lastTargetPosition, 0.5f);
        //зона видимости
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, State.Value == EnemyState.Chase ? chaseRadius : idleRadius);
    }

    public void Kill()
    {
        NetLogger.Log("Zombie Kill " + gameObject.name);

        // The log runs on every call, but the Dead check stops a second shutdown wherever State
        // already reads Dead.
        if (State.Value == EnemyState.Dead)
        {
            return;
        }

        SetState(EnemyState.Dead);

        aiPath.SetPath(null);
        aiPath.canSearch = false;
        aiPath.enabled = false;

        animations.Walk(false);

        trigger.enabled = false;

        // After 5 seconds only the authority despawns the object.
        StartCoroutine(WaitAndDestroy());

        gameObject.tag = "Untagged";
        started = false;

        var collector = GetComponentInChildren<ColissionCollector>();

        // From now on any collision reported by the child collector sinks the body after 2
        // seconds.
        collector.CollisionEntered += CollisionEntered;

        Events.EnemyRemoved?.Invoke(gameObject);
    }

    private IEnumerator WaitAndDestroy()
    {
        yield return new WaitForSeconds(5f);

        if (HasAuthority)
        {
            NetLogger.Log("Zombie Despawn by timeout " + gameObject.name);
            GetComponent<NetworkObject>().Despawn();
        }
    }

    private void CalculateSpeed()
    {
        var delta = (transform.position - prevPosition).sqrMagnitude;

        prevPosition = transform.position;

        // A squared distance of 0.00001 is about 0.0032 units per frame, and anything less counts
        // as standing still.
        animations.Walk(delta > 0.00001f);
    }

    /// <summary>
    /// FreezeRpc passes null for launchedObject.
    /// </summary>
    public void KillImmediately(GameObject launchedObject)
    {
        Kill();

        StartCoroutine(AnimateAndKill(launchedObject));
    }

    private IEnumerator AnimateAndKill(GameObject launchedObject)
    {
        animations.PullHead(launchedObject);

        yield return new WaitForSeconds(1);

        GetComponentInChildren<Rigidbody>().isKinematic = true;
        transform.DOMoveY(-5, 2);
    }

    public void Freeze()
    {
        FreezeRpc();
    }

    /// <summary>
    /// Each client and the host runs this, so every peer raises its own hitCount, and the fifth
    /// freeze kills the zombie instead.
    /// </summary>
    [Rpc(SendTo.ClientsAndHost)]
    void FreezeRpc()
    {
        // A dead zombie is neither frozen nor counted.
        if (State.Value == EnemyState.Dead)
            return;

        hitCount += 1;

        if (hitCount >= 5)
        {
            KillImmediately(null);
            return;
        }

        SetState(EnemyState.Freeze);
        animations.Walk(false);
        currentTarget = null;
        aiPath.SetPath(null);

        aiPath.enabled = false;

        // Example: a yaw of 30 turns to 210 over 0.3 seconds, but aiPath.rotation takes the
        // rotation from before the tween.
        var y = transform.eulerAngles.y + 180;
        transform.DORotate(new Vector3(0, y, 0), 0.3f);
        aiPath.rotation = transform.rotation;

        StartCoroutine(WaitFreeze());
    }

    /// <summary>
    /// The zombie pauses for one second, then its destination is reset to where it stands so the
    /// old path is not resumed, and it goes back to Idle.
    /// </summary>
    IEnumerator WaitFreeze()
    {
        started = false;

        yield return new WaitForSeconds(1f);

        // Killed or squashed while frozen, it stays dead.
        if (State.Value == EnemyState.Dead)
            yield break;

        aiPath.destination = transform.position;
        aiPath.enabled = true;
        started = true;
        SetState(EnemyState.Idle);
    }

    private void CollisionEntered(Collision collision)
    {
        StartCoroutine(WaitAndMoveDown());
    }

    private IEnumerator WaitAndMoveDown()
    {
        yield return new WaitForSeconds(2);

        GetComponentInChildren<Rigidbody>().isKinematic = true;

        transform.DOMoveY(-5, 2);
    }

    /// <summary>
    /// This always reports Search, whatever the zombie's state.
    /// </summary>
    public PlayerState GetState()
    {
        return PlayerState.Search;
    }

    /// <summary>
    /// This does the same shutdown as Kill, but without the 5-second timer or the collision hook;
    /// it sinks 5 units in 1 second, and the authority despawns it when the tween ends.
    /// </summary>
    public void Squash()
    {
        NetLogger.Log("Zombie Squash " + gameObject.name);

        if (State.Value == EnemyState.Dead)
        {
            return;
        }

        SetState(EnemyState.Dead);

        aiPath.SetPath(null);
        aiPath.canSearch = false;
        aiPath.enabled = false;

        animations.Walk(false);

        trigger.enabled = false;

        gameObject.tag = "Untagged";
        started = false;

        GetComponentInChildren<Rigidbody>().isKinematic = true;

        transform.DOMoveY(-5, 1).OnComplete(() =>
        {
            if (HasAuthority)
                GetComponent<NetworkObject>().Despawn();
        });

        Events.EnemyRemoved?.Invoke(gameObject);
    }

    public void Hit(float damage)
    {
    }
}
