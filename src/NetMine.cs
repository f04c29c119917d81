/*
 * Runs one networked mine. The spawner launches it. On the authority, the first touch by a player-
 * or enemy-tagged object kicks the mine along that object's facing; from then on it counts down
 * and blinks until it explodes, and a second touch sets it off at once. Touching a static tagged
 * object instead scores a point and removes the mine a second later. Every removal path takes the
 * mine out of the spawner's Mines list before despawning it, and kills, scoring and teardown reach
 * every client through RPCs.
 */
using System.Collections;
using Unity.Netcode;
using UnityEngine;

public class NetMine : NetworkBehaviour
{
    [SerializeField]
    private Light lamp;
    [SerializeField]
    private ParticleSystem fx;

    [SerializeField]
    private float pushForceKicked = 10f;
    [SerializeField]
    private float blinkPeriod = 1;
    [SerializeField]
    private GameObject[] renderers;
    [SerializeField]
    private float timer = 3f;

    [Header("Explosion")]
    [SerializeField]
    private float explosionRange = 3f;
    [SerializeField]
    private float pushForce = 25f;
    [SerializeField]
    private float spinSpeed = 360f;
    [SerializeField]
    private Vector3 spinAxis = Vector3.forward;

    public bool Started;
    /// <summary>
    /// Network-synced so every peer starts the countdown and blinking together; only the authority
    /// writes it, in OnTriggerEnter.
    /// </summary>
    private NetworkVariable<bool> IsKicked = new(false);

    private float blinkTimeout;
    private float launchSpeed;
    private Rigidbody rb;

    private bool isDestroyed = false;

    /// <summary>
    /// Sizes the OverlapSphereNonAlloc buffer, so an explosion sees at most 10 colliders and any
    /// extra ones in range are not reported.
    /// </summary>
    private const int maxColliders = 10;
    private Collider[] hitColliders;

    private NetMineSpawner mineSpawner;

    void Awake()
    {
        hitColliders = new Collider[maxColliders];
    }
    /// <summary>
    /// Must run before the NetworkObject is spawned, since it stores the spawner that every
    /// teardown path uses and sets the first velocity; lifetime replaces the serialized timer and
    /// becomes the countdown after a kick.
    /// </summary>
    public void Launch(NetMineSpawner spawner, Vector3 direction, float speed, float lifetime)
    {
        mineSpawner = spawner;

        timer = lifetime;
        launchSpeed = speed;
        rb = GetComponent<Rigidbody>();
        rb.linearVelocity = direction * speed;

        StartCoroutine(WaitAndStart());
    }
    IEnumerator WaitAndStart()
    {
        yield return new WaitForSeconds(0.5f);
        Started = true;
    }

    void Update()
    {
        if (!IsKicked.Value)
            return;

        if (isDestroyed)
            return;

        // The countdown runs on every peer so all lamps blink, but only the authority explodes;
        // with lifetime 5 the mine goes off about 5 s after the kick.
        timer -= Time.deltaTime;
        if (timer <= 0 && HasAuthority)
        {
            Explode();
        }
        Blink();
    }

    void Blink()
    {
        // blinkTimeout starts at 0, so the first call toggles at once; with blinkPeriod 1 the lamp
        // flips each second, a full on-off cycle taking 2 s.
        if (Time.time > blinkTimeout)
        {
            blinkTimeout = Time.time + blinkPeriod;
            lamp.enabled = !lamp.enabled;
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Only the authority decides what a contact does; other peers learn the outcome through
        // IsKicked and the RPCs.
        if (!HasAuthority)
            return;

        if (isDestroyed)
            return;

        bool isPlayer = other.gameObject.CompareTag("Player");
        bool isEnemy = other.gameObject.CompareTag("Enemy");

        if (isPlayer || isEnemy)
        {
            // A static tagged object ends the mine without a blast: points go to everyone, and
            // isDestroyed stops further triggers here.
            if (other.gameObject.isStatic)
            {
                DestroyDelayedRpc(isPlayer, isEnemy);
                isDestroyed = true;
            }
            else if (!IsKicked.Value)
            {
                // The first touch by a moving character kicks the mine along that character's
                // forward at the original launch speed.
                rb = GetComponent<Rigidbody>();
                rb.linearVelocity = other.transform.forward * launchSpeed;
                IsKicked.Value = true;
            }
            else
            {
                // A touch after the kick sets the mine off before its timer runs out.
                Explode();
            }

        }
    }

    void Explode()
    {
        // 1 << 10 limits the query to layer 10, and trigger colliders are skipped.
        int numColliders = Physics.OverlapSphereNonAlloc(transform.position, explosionRange, hitColliders, 1 << 10, QueryTriggerInteraction.Ignore);
        for (var i = 0; i < numColliders; i++)
        {
            var obj = hitColliders[i].gameObject;
            if (obj.TryGetComponent<IState>(out var state))
            {
                Debug.Log($"--- PushRpc --- {hitColliders[i].name}", obj);
                // Characters already dead are left alone, so they are not killed and pushed a
                // second time.
                if (state.GetState() != PlayerState.Dead)
                    PushRpc(obj);
            }
            else if (obj.TryGetComponent<NetMine>(out var mine))
            {
                // Other mines in range go into their own delayed teardown on every peer rather
                // than exploding in turn.
                DestroyRpc(obj);
            }
        }
        // Removed from the spawner's list before the despawn, so the list holds only live mines.
        mineSpawner.Mines.Remove(this);
        GetComponent<NetworkObject>().Despawn();
    }

    [Rpc(SendTo.ClientsAndHost)]
    void PushRpc(NetworkObjectReference target)
    {
        if (target.TryGet(out NetworkObject prey))
        {
            NetLogger.Log($"PushRpc {prey.name}", "orange");
            // Read before the kill, which may untag the prey.
            var isPlayer = prey.CompareTag("Player");
            var isEnemy = prey.CompareTag("Enemy");
            if (prey.CompareTag("Enemy"))
            {
                // Enemies get KillImmediately with this mine as the source; players get a plain
                // Kill.
                prey.GetComponent<IState>().KillImmediately(gameObject);
            }
            else
                prey.GetComponent<IState>().Kill();

            Utils.Push(prey.gameObject, gameObject, pushForce, 45, true, spinAxis, spinSpeed, true);

            if (isPlayer)
            {
                // Killing a player scores for the zombie side, killing an enemy for the player
                // side.
                Events.AddPointToZombie?.Invoke();
            }
            if (isEnemy)
            {
                Events.AddPointToPlayer?.Invoke();
            }
        }
        else
        {
            NetLogger.Log("PushRpc Target not found on server", "green");
        }

    }

    [Rpc(SendTo.ClientsAndHost)]
    void DestroyRpc(NetworkObjectReference target)
    {
        if (target.TryGet(out NetworkObject prey))
        {
            // Destroy returns early once isDestroyed is set, so a mine caught by several
            // explosions is torn down once.
            prey.GetComponent<NetMine>().Destroy();
        }
        else
        {
            NetLogger.Log("PushRpc Target not found on server", "green");
        }

    }

    [Rpc(SendTo.ClientsAndHost)]
    void DestroyDelayedRpc(bool isPlayer, bool isEnemy)
    {
        if (isPlayer)
        {
            Events.AddPointToZombie?.Invoke();
        }
        if (isEnemy)
        {
            Events.AddPointToPlayer?.Invoke();
        }

        DestroyDelayed();
    }
    public void DestroyDelayed()
    {
        StartCoroutine(WaitAndDespawn());
    }
    IEnumerator WaitAndDespawn()
    {
        yield return new WaitForSeconds(1f);
        mineSpawner.Mines.Remove(this);
        GetComponent<NetworkObject>().Despawn();
    }

    public void Destroy()
    {
        if (isDestroyed)
            return;

        isDestroyed = true;
        // Unparented so the effect stays visible after this object despawns; it is destroyed on
        // its own 2 s later.
        fx.transform.SetParent(null);
        fx.gameObject.SetActive(true);
        Destroy(fx.gameObject, 2f);
        StartCoroutine(WaitAndDestroy());
    }

    IEnumerator WaitAndDestroy()
    {
        // Renderers hide at once, and the despawn follows a second later.
        foreach (var obj in renderers)
        {
            obj.SetActive(false);
        }

        yield return new WaitForSeconds(1f);
        mineSpawner.Mines.Remove(this);
        GetComponent<NetworkObject>().Despawn();
    }
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explosionRange);
    }
}
