/*
 * Runs one AI bot whose networked State decides what it does each frame. The authority instance
 * writes State; every instance reacts to changes through OnStateChanged. Entering Search makes the
 * bot head for the nearest uncaptured flag or for a snow target to dig. Update handles the respawn
 * timer after death and the blinking freeze. Otherwise it checks enemies for fleeing, records
 * movement speed and casts a forward ray for walls to dig. Zombie contact triggers KillRpc on
 * every client. Init has to run before OnNetworkSpawn for PlayerNum and searchForFlag to affect
 * the spawn point, colour and cached flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Pathfinding;
using Unity.Netcode;
using UnityEngine;

public class NetBot : NetworkBehaviour, IState, IPlayer
{
    /// <summary>
    /// Selects the spawn point and colour at spawn, and is reported with PlayerDead and
    /// snow-destroyed events.
    /// </summary>
    public int PlayerNum;
    /// <summary>
    /// Only the authority writes this, through SetState; every instance observes OnValueChanged.
    /// </summary>
    public NetworkVariable<PlayerState> State = new();

    [SerializeField] private Transform respawnPoint;
    /// <summary>
    /// Nodes handed to the traversal provider in OnlySelectedNodes mode, which constrains flee
    /// paths.
    /// </summary>
    public List<SingleNodeBlocker> obstacles;
    public bool searchForFlag;
    public List<GameObject> allEnemies = new();
    /// <summary>
    /// Enemies currently being fled from. An enemy joins inside enemyDetectDistance and leaves only
    /// beyond runawayDistance, so nothing changes between 4 and 8 units.
    /// </summary>
    public List<GameObject> enemies = new();

    /// <summary>
    /// Scaled by 1000 for FleePath, so 10 becomes 10000.
    /// </summary>
    [SerializeField] private float fleeDistance = 10;

    [SerializeField] private float enemyDetectDistance = 4;
    [SerializeField] private float runawayDistance = 8;
    [SerializeField] private float searchRayDistance = 1.8f;

    private AIPath aiPath;
    private BlockManager.TraversalProvider traversalProvider;

    private TriggerCollector triggerCollector;

    private Animations animations;
    private CharacterController controller;
    private Rigidbody rb;

    private Finder finder;
    private NetBotInteract botInteract;

    /// <summary>
    /// Seconds NetBotInteract counts before the dug snow counts as destroyed.
    /// </summary>
    public float interactTime = 1;

    private float deadTimeout;
    private float freezeTimeout;
    private float blinkTimeout;

    /// <summary>
    /// Position from the previous frame, used by CalculateSpeed.
    /// </summary>
    private Vector3 prevPosition;
    private GameObject renderers;
    private Animator animator;

    public Transform flagTarget;
    private MapFlag[] allFlags;

    /// <summary>
    /// Rewritten every frame by CalculateSpeed; CheckWall casts only while this is false.
    /// </summary>
    [SerializeField] private bool botIsRunning;


    public void Init(int playerNum)
    {
        PlayerNum = playerNum;
        searchForFlag = true;
    }

    public override void OnNetworkSpawn()
    {
        // Built once here and reused by every FleeFromZombie path.
        traversalProvider = new BlockManager.TraversalProvider(NetMapController.Instance.blockManager, BlockManager.BlockMode.OnlySelectedNodes, obstacles);

        State.OnValueChanged += OnStateChanged;

        renderers = transform.GetChild(0).gameObject;
        animator = GetComponentInChildren<Animator>();
        animations = GetComponent<Animations>();
        controller = GetComponent<CharacterController>();
        rb = GetComponentInChildren<Rigidbody>();
        botInteract = GetComponent<NetBotInteract>();
        finder = GetComponent<Finder>();

        aiPath = GetComponent<AIPath>();
        // With flag search on, this is overridden to 0 so the bot walks all the way onto the flag.
        aiPath.endReachedDistance = 3.2f;

        triggerCollector = GetComponentInChildren<TriggerCollector>();
        triggerCollector.TriggerEntered += TriggerEnter;

        Events.EnemyAdded += AddEnemy;
        Events.EnemyRemoved += RemoveEnemy;
        Events.FlagCaptured += FlagCaptured;

        respawnPoint = SpawnManager.Instance.GetSpawnPoint(PlayerNum);
        GetComponent<PlayerColor>().SetColor(PlayerNum);

        if (searchForFlag)
        {
            // Cached once, and only when searchForFlag is set at spawn; SearchForFlags iterates
            // this array.
            allFlags = FindObjectsByType<MapFlag>(FindObjectsSortMode.None);
            aiPath.endReachedDistance = 0;
        }
        
        Respawn();
    }

    /// <summary>
    /// Only the static Events handlers are removed here.
    /// </summary>
    public override void OnNetworkDespawn()
    {
        Events.EnemyAdded -= AddEnemy;
        Events.EnemyRemoved -= RemoveEnemy;
        Events.FlagCaptured -= FlagCaptured;
    }

    private void AddEnemy(GameObject obj)
    {
        Debug.Log("Enemy added: " + obj.name, obj);
        allEnemies.Add(obj);
    }

    /// <summary>
    /// Dropping the enemy from both lists keeps DetectEnemies from fleeing it again or waiting for
    /// it to leave.
    /// </summary>
    private void RemoveEnemy(GameObject obj)
    {
        Debug.Log("Enemy added: " + obj.name, obj);
        allEnemies.Remove(obj);
        if (enemies.Contains(obj))
        {
            Debug.Log("Enemy Contains: ");
            enemies.Remove(obj);
        }
    }

    /// <summary>
    /// Calls on a non-authority instance change nothing, so shared code paths only take effect on
    /// the authority.
    /// </summary>
    private void SetState(PlayerState state)
    {
        if (HasAuthority)
        {
            State.Value = state;
        }
    }

    /// <summary>
    /// On the authority, a dead bot counts 5 seconds and then respawns. The freeze branch runs on
    /// every instance: it toggles renderers every 0.3 s and returns to Search after 3 s.
    /// </summary>
    private void Update()
    {
        if (HasAuthority && State.Value == PlayerState.Dead)
        {
            deadTimeout += Time.deltaTime;

            if (deadTimeout > 5)
            {
                Respawn();
                deadTimeout = 0;
            }

            return;
        }

        // Non-authority instances just idle while dead and wait for the networked state to change.
        if (State.Value == PlayerState.Dead)
        {
            return;
        }

        if (State.Value == PlayerState.Freeze)
        {
            freezeTimeout += Time.deltaTime;

            if (Time.time > blinkTimeout)
            {
                blinkTimeout = Time.time + 0.3f;
                renderers.SetActive(!renderers.activeSelf);
            }

            if (freezeTimeout > 3)
            {
                renderers.SetActive(true);
                SetState(PlayerState.Search);
                freezeTimeout = 0;
            }

            return;
        }

        // Runs only while the bot is neither dead nor frozen.
        DetectEnemies();
        CalculateSpeed();
        CheckWall();
    }

    /// <summary>
    /// Digs into whatever the forward ray hits within searchRayDistance, but only while the bot is
    /// standing still and not already digging.
    /// </summary>
    private void CheckWall()
    {
        if( botIsRunning || State.Value == PlayerState.Digging) return;
        
        Debug.DrawRay(transform.position, transform.forward * searchRayDistance, Color.white);
        if (Physics.Raycast(transform.position, transform.forward, out var hit, searchRayDistance, 64))
        {
            Debug.DrawRay(transform.position, transform.forward * searchRayDistance, Color.green, 5);
            SetState(PlayerState.Digging);
            // Setting the destination to the current position stops the bot in place.
            aiPath.destination = transform.position;
            botInteract.StartDig(hit.collider.gameObject);
        }
    }

    /// <summary>
    /// Runs on every instance and reads the new value. Only the switch into Search starts anything,
    /// choosing a flag search or a snow search.
    /// </summary>
    private void OnStateChanged(PlayerState previousValue, PlayerState newValue)
    {
        NetLogger.Log("OnStateChanged: " + previousValue + " | " + newValue, "white");

        if (State.Value == PlayerState.Search)
        {
            if (searchForFlag)
            {
                SearchForFlags();
            }
            else
            {
                StartCoroutine(SearchForDig());
            }

            return;
        }
    }


    /// <summary>
    /// Teleports instantly; visibility and movement come back after WaitAndShow's delay.
    /// </summary>
    private void Respawn()
    {
        transform.position = respawnPoint.position;
        transform.rotation = respawnPoint.rotation;

        StartCoroutine(WaitAndShow());
    }

    /// <summary>
    /// Resets the mesh child's offset and rotation, which sinking and animation may have moved. It
    /// then hides the bot for 0.5 s and re-enables physics, controller and pathing. allEnemies is
    /// rebuilt from the Enemy tag, replacing the list built from events.
    /// </summary>
    private IEnumerator WaitAndShow()
    {
        animator.applyRootMotion = false;
        var mesh = transform.GetChild(0);
        mesh.localPosition = Vector3.zero;
        mesh.localRotation = Quaternion.identity;

        renderers.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        SetState(PlayerState.Search);
        rb.isKinematic = true;
        controller.enabled = true;
        renderers.SetActive(true);
        aiPath.enabled = true;

        allEnemies = GameObject.FindGameObjectsWithTag("Enemy").ToList();

        if (searchForFlag)
        {
            SearchForFlags();
        }
    }

    /// <summary>
    /// Navigates to the Finder's target and polls each frame until it is reached. It gives up
    /// without digging if State leaves Navigate, for example through flee, freeze or death.
    /// </summary>
    private IEnumerator SearchForDig()
    {
        var snow = finder.FindTarget();

        if (snow == null)
        {
            Debug.LogError("Snow not found!");
            yield break;
        }

        SetState(PlayerState.Navigate);
        aiPath.destination = snow.transform.position;
        aiPath.SearchPath();

        while (aiPath.reachedDestination == false)
        {
            if (State.Value != PlayerState.Navigate || State.Value == PlayerState.Freeze)
            {
                yield break;
            }

            yield return null;
        }

        Debug.Log("StartDig : " + snow.name, snow);
        SetState(PlayerState.Digging);
        botInteract.StartDig(snow);
    }

    /// <summary>
    /// Picks the nearest uncaptured flag by squared distance. The start value 10000 means only
    /// flags within 100 units are considered; with flags at squared 400 and 900 it picks the first.
    /// If none qualifies, the current destination is left unchanged.
    /// </summary>
    private void SearchForFlags()
    {
        Debug.Log("Bot :: SearchForFlags");

        var closestDistance = 10000f;
        flagTarget = null;

        foreach (var currFlag in allFlags)
        {
            if (currFlag.CapturedFlag.Value) continue;

            var diff = (transform.position - currFlag.transform.position).sqrMagnitude;

            if (diff < closestDistance)
            {
                closestDistance = diff;
                flagTarget = currFlag.transform;
            }
        }

        if (flagTarget == null)
        {
            Debug.Log("Bot :: Flag target Not FOUND");
            return;
        }

        aiPath.destination = flagTarget.position;
        aiPath.SearchPath();
    }


    /// <summary>
    /// Compares squared distances: 4 becomes 16 and 8 becomes 64. A newly close enemy cancels every
    /// running coroutine, including search and earlier flee paths, and starts a fresh flee. When
    /// the last tracked enemy moves past 8 units, the bot returns to Search.
    /// </summary>
    private void DetectEnemies()
    {
        var detectDistance = enemyDetectDistance * enemyDetectDistance;
        var fledDistance = runawayDistance * runawayDistance;

        foreach (var enemy in allEnemies)
        {
            var distance = (transform.position - enemy.transform.position).sqrMagnitude;

            if (distance < detectDistance && !enemies.Contains(enemy))
            {
                SetState(PlayerState.Flee);
                StopAllCoroutines();
                StartCoroutine(FleeFromZombie(enemy));
                enemies.Add(enemy);
                botInteract.Hide();
            }

            if (distance > fledDistance && enemies.Contains(enemy))
            {
                enemies.Remove(enemy);

                if (enemies.Count == 0)
                {
                    SetState(PlayerState.Search);
                }
            }
        }
    }

    /// <summary>
    /// The flee path is computed synchronously through BlockUntilCalculated and then followed frame
    /// by frame. On arrival, if still fleeing with enemies tracked, it flees again from the new
    /// position; with none left it searches again.
    /// </summary>
    private IEnumerator FleeFromZombie(GameObject zombie)
    {
        var path = FleePath.Construct(transform.position, zombie.transform.position, Mathf.RoundToInt(fleeDistance * 1000));
        path.traversalConstraint.traversalProvider = traversalProvider;
        path.aimStrength = 1;
        path.spread = 2000;

        AstarPath.StartPath(path);

        path.BlockUntilCalculated();
        if (path.error)
        {
            Debug.Log("No path was found");
            yield break;
        }

        Debug.Log($"A path was found with {path.vectorPath.Count} nodes");
        aiPath.SetPath(path);

        // Any other state, such as a new Flee start, Freeze or Dead, ends this flee without
        // further action.
        while (!aiPath.reachedDestination)
        {
            if (State.Value != PlayerState.Flee)
            {
                yield break;
            }

            yield return null;
        }

        if (State.Value == PlayerState.Flee)
        {
            if (enemies.Count > 0)
            {
                StartCoroutine(FleeFromZombie(zombie));
            }
            else
            {
                SetState(PlayerState.Search);
            }
        }
    }

    /// <summary>
    /// Authority only. Snow is dug only when a 1.5-unit forward ray also hits; the trigger's object
    /// is dug, not the ray's hit. Touching a NetZombie kills this bot.
    /// </summary>
    private void TriggerEnter(Collider other, Vector3 pos)
    {
        if (!HasAuthority)
        {
            return;
        }

        if (State.Value == PlayerState.Dead)
        {
            return;
        }

        NetLogger.Log("Bot :: OnTriggerEnter: " + other.gameObject.name + " | State: " + State.Value, "yellow", other.gameObject);

        if (other.CompareTag("Snow"))
        {
            if (State.Value == PlayerState.Digging)
            {
                return;
            }


            if (Physics.Raycast(transform.position, transform.forward, out var hit, 1.5f, 64))
            {
                Debug.DrawRay(transform.position, transform.forward * 1.5f, Color.blue, 5);
                SetState(PlayerState.Digging);
                aiPath.destination = transform.position;
                botInteract.StartDig(other.gameObject);
            }
        }
        else
        {
            if (other.TryGetComponent(out NetZombie _))
            {
                KillRpc(other.gameObject);
            }
        }
    }

    /// <summary>
    /// Called by NetBotInteract; switching to Search restarts flag or snow search through
    /// OnStateChanged.
    /// </summary>
    public void StopDigging()
    {
        SetState(PlayerState.Search);
    }

    /// <summary>
    /// Runs on the host and every client, so each instance marks the zombie caught and sinks and
    /// kills this bot locally. NetZombieFootball targets also raise AddPointToZombie on each
    /// instance.
    /// </summary>
    [Rpc(SendTo.ClientsAndHost)]
    private void KillRpc(NetworkObjectReference target)
    {
        if (!NetworkManager || !NetworkManager.IsListening)
        {
            Debug.LogError("Rpc methods can only be invoked after starting the NetworkManager!");
            return;
        }

        if (target.TryGet(out NetworkObject targetObject))
        {
            Debug.Log("Catched : " + gameObject.name, gameObject);

            var zombie = targetObject.GetComponent<NetZombie>();

            if (zombie != null)
            {
                zombie.Catched();
            }
            else
            {
                targetObject.GetComponent<NetZombieFootball>().Catched();
                Events.AddPointToZombie?.Invoke();
            }

            MoveUnderground();
            Kill();
        }
        else
        {
            NetLogger.Log("PushRpc targetObject not found on server", "green");
        }
    }

    /// <summary>
    /// The Dead guard makes repeat calls harmless. On non-authority instances SetState is ignored
    /// but pathing still stops and PlayerDead still fires. Respawn follows 5 s later from Update on
    /// the authority.
    /// </summary>
    public void Kill()
    {
        if (State.Value == PlayerState.Dead)
        {
            return;
        }

        SetState(PlayerState.Dead);
        aiPath.SetPath(null, true);
        aiPath.canSearch = false;
        aiPath.enabled = false;
        botInteract.Hide();
        enemies.Clear();
        
        animations.Run(false);

        Events.PlayerDead?.Invoke(PlayerNum);

        StartCoroutine(AnimateAndKill(null));
    }

    /// <summary>
    /// Tweens the bot down to y = -5 over 2 seconds.
    /// </summary>
    private void MoveUnderground()
    {
        rb.isKinematic = true;
        transform.DOMoveY(-5, 2);
    }

    public int GetPlayerNumber()
    {
        return PlayerNum;
    }

    /// <summary>
    /// Squared movement above 0.0001 per frame means running. For example, 0.02 units gives 0.0004,
    /// which is running; 0.005 gives 0.000025, which is idle.
    /// </summary>
    private void CalculateSpeed()
    {
        var diffSpeed = (transform.position - prevPosition).sqrMagnitude;
        prevPosition = transform.position;

        botIsRunning = diffSpeed > 0.0001f;

        animations.Run(botIsRunning);
    }

    public void KillImmediately(GameObject launchedObject)
    {
        Kill();
    }

    /// <summary>
    /// Waits 2 s before sinking, the same tween as MoveUnderground.
    /// </summary>
    private IEnumerator AnimateAndKill(GameObject launchedObject)
    {
        yield return new WaitForSeconds(2);

        rb.isKinematic = true;
        transform.DOMoveY(-5, 2);
    }

    public void SetInteractTime(float time)
    {
        interactTime = time;
    }

    /// <summary>
    /// Stopping coroutines ends any flee or snow navigation; Update then blinks for 3 s and returns
    /// to Search.
    /// </summary>
    public void Freeze()
    {
        StopAllCoroutines();
        SetState(PlayerState.Freeze);
        aiPath.destination = transform.position;
    }

    public PlayerState GetState() => State.Value;

    public void Squash()
    {
    }

    /// <summary>
    /// Any capture anywhere re-targets the nearest uncaptured flag.
    /// </summary>
    public void FlagCaptured()
    {
        SearchForFlags();
    }

    public void Hit(float damage)
    {
    }
}
