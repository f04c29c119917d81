/*
 * Runs an AI bot as a state machine over PlayerState. While searching, it picks a snow tile
 * through Finder, paths there with AIPath and hands digging to BotInteract. Enemies that come near
 * switch it to fleeing along a FleePath, a Zombie touching its trigger kills it, and it respawns
 * after five seconds. Update drives all of this each frame, and the Dead and Freeze states cut it
 * short. The coroutines stop themselves once State changes, so State also serves as their cancel
 * signal.
 */
using DG.Tweening;
using Pathfinding;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Bot : MonoBehaviour, IState, IPlayer
{
    public int PlayerNum;
    /// <summary>
    /// Freeze writes the backing field state directly, which has the same effect as using this
    /// property.
    /// </summary>
    public PlayerState State { get => state; set => state = value; }

    [SerializeField]
    private float fleeDistance = 10;

    [SerializeField]
    private float enemyDetectDistance = 4;

    [SerializeField]
    private float runawayDistance = 8;

    public float interactTime = 1f;

    public PlayerState state = PlayerState.Search;

    [SerializeField]
    private bool respawnOnStart = true;

    private AIPath aiPath;

    [SerializeField]
    private Transform respawnPoint;

    public List<SingleNodeBlocker> obstacles;

    public BlockManager blockManager;
    /// <summary>
    /// Built in Start from blockManager with obstacles as the selector list of the
    /// AllExceptSelector mode, and used only as the traversal constraint of flee paths.
    /// </summary>
    private BlockManager.TraversalProvider traversalProvider;

    /// <summary>
    /// allEnemies holds every known enemy, rebuilt by tag on respawn and kept current by the global
    /// events. enemies holds only those that triggered fleeing and have not yet moved beyond
    /// runawayDistance.
    /// </summary>
    public List<GameObject> allEnemies;
    public List<GameObject> enemies;

    private Animations animations;
    private TriggerCollector triggerCollector;

    private CharacterController controller;
    private Rigidbody rb;

    private Finder finder;
    private BotInteract botInteract;
    private float deadTimeout;
    private float freezeTimeout;
    private float blinkTimeout;
    private Vector3 prevPosition;
    private GameObject renderers;
    /// <summary>
    /// Compared with State in UpdateState, so that entering Search starts a new search coroutine
    /// exactly once per transition.
    /// </summary>
    private PlayerState prevState;

    public float sqrSpeed;

    private void Start()
    {
        traversalProvider = new BlockManager.TraversalProvider(blockManager,
            BlockManager.BlockMode.AllExceptSelector, obstacles);

        renderers = transform.GetChild(0).gameObject;

        triggerCollector = GetComponentInChildren<TriggerCollector>();
        triggerCollector.TriggerEntered += TriggerEntered;

        animations = GetComponent<Animations>();
        controller = GetComponent<CharacterController>();
        rb = GetComponentInChildren<Rigidbody>();
        botInteract = GetComponent<BotInteract>();
        finder = GetComponent<Finder>();
        aiPath = GetComponent<AIPath>();
        // reachedDestination turns true within 3.2 units of the destination, and SearchForDig
        // starts digging at that point.
        aiPath.endReachedDistance = 3.2f;

        Events.EnemyAdded += AddEnemy;
        Events.EnemyRemoved += RemoveEnemy;

        // Starting from Dead guarantees the first UpdateState sees a change to Search and begins
        // searching.
        prevState = PlayerState.Dead;

        if(respawnOnStart)
        {
            Respawn();
        }
    }

    private void OnDestroy()
    {
        Events.EnemyAdded -= AddEnemy;
        Events.EnemyRemoved -= RemoveEnemy;
    }

    private void AddEnemy(GameObject obj)
    {
        Debug.Log("Enemy added: " + obj.name, obj);
        allEnemies.Add(obj);
    }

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

    private void Update()
    {
        if (State == PlayerState.Dead)
        {
            deadTimeout += Time.deltaTime;
            // Five seconds after death the bot respawns, and the counter resets for the next
            // death.
            if (deadTimeout > 5)
            {
                Respawn();
                deadTimeout = 0;
            }
            return;
        }

        if (State == PlayerState.Freeze)
        {
            freezeTimeout += Time.deltaTime;
            // The visible model toggles every 0.3 s. After three seconds it is forced visible, so
            // the bot never stays hidden whatever the toggle count.
            if (Time.time > blinkTimeout)
            {
                blinkTimeout = Time.time + 0.3f;
                renderers.SetActive(!renderers.activeSelf);
            }

            if (freezeTimeout > 3)
            {
                renderers.SetActive(true);
                State = PlayerState.Search;
                freezeTimeout = 0;
            }
            return;
        }

        // DetectEnemies runs first, so a switch to Flee or Search made this frame is handled by
        // UpdateState in the same frame.
        DetectEnemies();
        UpdateState();
        CalculateSpeed();
    }

    private void UpdateState()
    {
        // A coroutine starts only on the transition into Search. If SearchForDig finds no snow,
        // the bot stays in Search and idles until its state changes again.
        if (prevState != State)
        {
            prevState = State;
            if (State == PlayerState.Search)
            {
                StartCoroutine(SearchForDig());
            }
        }
    }

    private void Respawn()
    {
        transform.position = respawnPoint.position;
        // The first child holds the visible model. Its local pose is reset because physics may
        // have moved it while the bot was dead.
        var t = transform.GetChild(0);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        State = PlayerState.Search;

        rb.isKinematic = true;
        controller.enabled = true;
        aiPath.enabled = true;

        // Replaces the event-built list with a fresh tag search, so enemies added while dead are
        // included.
        allEnemies = GameObject.FindGameObjectsWithTag("Enemy").ToList();
    }

    IEnumerator SearchForDig()
    {
        GameObject snow = finder.FindTarget();
        if (snow == null)
        {
            Debug.LogError("Snow not found!");
            yield break;
        }
        // Navigate is set before the wait loop, so any later change of state (flee, freeze or
        // death) ends this coroutine instead of starting the dig.
        State = PlayerState.Navigate;
        aiPath.destination = snow.transform.position;
        aiPath.SearchPath();
        while (!aiPath.reachedDestination)
        {
            if (State != PlayerState.Navigate || State == PlayerState.Freeze)
            {
                yield break;
            }

            yield return null;
        }
        Debug.Log("StartDig : " + snow.name, snow);
        // StartDig switches the state to Digging. BotInteract then returns it to Search, which in
        // turn triggers the next search.
        botInteract.StartDig(snow);
    }

    private void DetectEnemies()
    {
        // Squared distances avoid square roots: the defaults 4 and 8 give 16 and 64. An enemy
        // starts tracking inside 4 units and stops only beyond 8, so one between the two stays
        // tracked.
        float sqrDistance = enemyDetectDistance * enemyDetectDistance;
        float sqrRunawayDistance = runawayDistance * runawayDistance;

        foreach (GameObject zombie in allEnemies)
        {
            float dist = (transform.position - zombie.transform.position).sqrMagnitude;
            // Only an enemy not already tracked starts a flee. The new flee cancels the search or
            // any previous flee and runs from this newest enemy.
            if (dist < sqrDistance && !enemies.Contains(zombie))
            {
                State = PlayerState.Flee;
                StopAllCoroutines();
                StartCoroutine(FleeFromZombie(zombie));
                enemies.Add(zombie);
                botInteract.Hide();
            }

            if (dist > sqrRunawayDistance && enemies.Contains(zombie))
            {
                enemies.Remove(zombie);
                // When the last tracked enemy drops out, the bot goes back to Search, and
                // UpdateState starts a new search.
                if (enemies.Count == 0)
                {
                    State = PlayerState.Search;
                }
            }
        }
    }

    IEnumerator FleeFromZombie(GameObject zombie)
    {
        // The flee length is scaled by 1000 and rounded, so the default 10 becomes 10000.
        FleePath path = FleePath.Construct(transform.position, zombie.transform.position, Mathf.RoundToInt(fleeDistance * 1000));

        path.traversalConstraint.traversalProvider = traversalProvider;

        path.aimStrength = 1;
        path.spread = 2000;
        AstarPath.StartPath(path);
        // The path is computed synchronously here, so path.error is valid on the very next line.
        path.BlockUntilCalculated();

        if (path.error)
        {
            Debug.Log("No path was found");
            yield break;
        }
        else
        {
            Debug.Log("A path was found with " + path.vectorPath.Count + " nodes");
            aiPath.SetPath(path);
        }

        while (!aiPath.reachedDestination)
        {
            if (State != PlayerState.Flee)
            {
                yield break;
            }

            yield return null;
        }

        // If the end is reached while still fleeing, the bot flees again from the same zombie as
        // long as any enemy is tracked. Otherwise it resumes searching.
        if(State == PlayerState.Flee)
        {
            if(enemies.Count > 0)
            {
                StartCoroutine(FleeFromZombie(zombie));
            }
            else
            {
                State = PlayerState.Search;
            }
        }
    }

    private void TriggerEntered(Collider other, Vector3 pos)
    {
        // A dead bot ignores triggers, so further zombie contacts cannot kill it twice or raise
        // PlayerDead again.
        if(State == PlayerState.Dead)
        {
            return;
        }

        Zombie z = other.GetComponent<Zombie>();
        
        if(z != null)
        {
            z.Catched(gameObject);
            Kill();
        }
    }

    public void Kill()
    {
        State = PlayerState.Dead;
        // Clearing the path and disabling AIPath stops movement at once. Respawn re-enables
        // aiPath.
        aiPath.SetPath(null);
        aiPath.canSearch = false;
        aiPath.enabled = false;
        botInteract.Hide();
        enemies.Clear();
        animations.Run(false);

        Events.PlayerDead?.Invoke(PlayerNum);
    }

    public int GetPlayerNumber()
    {
        return PlayerNum;
    }

    private void CalculateSpeed()
    {
        // This is the squared displacement per frame, not divided by time. The 0.0001 threshold
        // means "moved more than 0.01 units since last frame".
        float sqrMagnitude = (transform.position - prevPosition).sqrMagnitude;
        sqrSpeed = sqrMagnitude;
        prevPosition = transform.position;
        animations.Run(sqrMagnitude > 0.0001f);
    }

    public void KillImmediately(GameObject launchedObject)
    {
        Kill();
        // The bot is dead at once. After 1.5 s its rigidbody turns kinematic and the whole bot
        // sinks to y = -5 over two seconds.
        StartCoroutine(AnimateAndKill(launchedObject));
    }

    IEnumerator AnimateAndKill(GameObject launchedObject)
    {
        yield return new WaitForSeconds(1.5f);

        GetComponentInChildren<Rigidbody>().isKinematic = true;
        transform.DOMoveY(-5, 2);
    }

    public void SetInteractTime(float time)
    {
        interactTime = time;
    }

    public void Freeze()
    {
        // Stopping all coroutines cancels search and flee. Update then blinks the bot for three
        // seconds and puts it back in Search.
        StopAllCoroutines();
        state = PlayerState.Freeze;
        aiPath.destination = transform.position;
    }

    public PlayerState GetState()
    {
        return State;
    }

    public void Squash()
    {
    }

    public void FlagCaptured()
    {
    }

    public void Hit(float damage)
    {
    }
}
