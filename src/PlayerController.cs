/*
 * Drives a player through the Input System Move action and a CharacterController, with behaviour
 * chosen by state. A dead player respawns after 5 seconds. A frozen player blinks every half
 * second for 3 seconds, then returns to Search. Any other state moves. Touching a Zombie trigger
 * notifies the zombie and kills the player, raising PlayerDead with PlayerNum. Init must run
 * before Update; Start calls it only when no NetworkManager singleton exists.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController : MonoBehaviour, IState, IPlayer
{
    public int PlayerNum;
    [SerializeField] private float moveSpeed = 2f;
    [SerializeField] private float rotationSpeed = 500f;
    public PlayerState State = PlayerState.Search;
    public Transform respawnPoint;
    /// <summary>
    /// Gravity accumulates into playerVelocity.y each frame.
    /// </summary>
    private float gravityValue = -9.81f;
    [SerializeField] private bool respawnOnStart = true;

    [SerializeField] private GameObject root;
    [SerializeField] private GameObject ragdoll;

    private CharacterController controller;
    private Vector3 playerVelocity;
    private Vector3 moveInput;
    private InputAction moveAction;
    private Rigidbody rb;
    private float freezeTimeout = 0f;
    private float blinkTimeout = 0f;
    private GameObject renderers;
    private float deadTimeout = 0f;
    private Animations animations;
    private NetInteract interact;

    void Start()
    {
        // check multiplayer start
        if (Unity.Netcode.NetworkManager.Singleton == null)
        {
            Init();
        }
    }

    public void Init()
    {
        animations = GetComponentInChildren<Animations>();
        controller = GetComponent<CharacterController>();
        rb = GetComponentInChildren<Rigidbody>();
        interact = GetComponentInChildren<NetInteract>();
        // The first child is the visible body: Freeze blinks it, and Respawn resets its local
        // pose.
        renderers = transform.GetChild(0).gameObject;
            
        var playerInput = GetComponent<PlayerInput>();
        moveAction = playerInput.actions.FindAction("Move");
        
        if (respawnOnStart)
        {
            Respawn();
        }
    }

    void Update()
    {
        if (State == PlayerState.Dead)
        {
            deadTimeout += Time.deltaTime;
            // deadTimeout grows only while Dead and is reset after respawning.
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
            if (Time.time > blinkTimeout)
            {
                // blinkTimeout is an absolute time, so visibility toggles at most once per 0.5 s.
                // Ending the freeze forces the body visible so it never stays hidden.
                blinkTimeout = Time.time + 0.5f;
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

        Move();
    }

    public void Respawn()
    {
        transform.position = respawnPoint.position;
        
        // The child's local offset and rotation are zeroed so the body lines up with the root
        // again after dying.
        Transform t = transform.GetChild(0);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        
        State = PlayerState.Search;
        // A kinematic rigidbody, an enabled controller and no root motion leave movement to Move
        // alone.
        rb.isKinematic = true;
        controller.enabled = true;
        GetComponentInChildren<Animator>().applyRootMotion = false;
    }

    void Move()
    {
        Vector2 input = moveAction.ReadValue<Vector2>();
        moveInput = new Vector3(input.x, 0, input.y);
        // Clamping keeps diagonals from being faster: input (1,1) has length 1.41 and becomes
        // about (0.71, 0, 0.71).
        moveInput = Vector3.ClampMagnitude(moveInput, 1f);

        // Gravity builds from rest once the player stands on the ground, and is only applied when
        // the player actually moves.
        if (controller.isGrounded && playerVelocity.y < 0)
        {
            playerVelocity.y = 0;
        }
        playerVelocity.y += gravityValue * Time.deltaTime;
        // Interacting or having no input stops both movement and the run animation.
        if (interact.isInteracting || moveInput == Vector3.zero)
        {
            animations.Run(false);
            return;
        }
  
        animations.Run(true);
        
        // Facing snaps straight to the input direction.
        transform.forward = moveInput;
        // With input (0.71, 0, 0.71), moveSpeed 2 and y velocity -1, move is (1.41, -1, 1.41) per
        // second before scaling by deltaTime.
        Vector3 move = moveInput * moveSpeed + Vector3.up * playerVelocity.y;
        controller.Move(move * Time.deltaTime);
    }

    void OnTriggerEnter(Collider other)
    {
        // check dead
        if (State == PlayerState.Dead)
        {
            return;
        }
        
        Zombie zombie = other.GetComponent<Zombie>();
        if (zombie != null)
        {
            zombie.Catched(gameObject);
            Kill();
        }
    }

    /// <summary>
    /// There is no Dead check here, so each call raises PlayerDead again.
    /// </summary>
    public void Kill()
    {
        State = PlayerState.Dead;
        interact.HideInteract();
        animations.Run(false);
        Events.PlayerDead?.Invoke(PlayerNum);
    }

    public int GetPlayerNumber()
    {
        return PlayerNum;
    }

    public void KillImmediately(GameObject launchedObject)
    {
        Kill();
        // After 1.5 s the coroutine makes the body kinematic and sinks the root to y -5 over 2 s.
        // The 5 s dead timer's Respawn then moves the player back.
        StartCoroutine(AnimateAndKill(launchedObject));
    }
    
    IEnumerator AnimateAndKill(GameObject launchedObject)
    {
        yield return new WaitForSeconds(1.5f);
        
        gameObject.GetComponentInChildren<Rigidbody>().isKinematic = true;
        transform.DOMoveY(-5, 2);
    }

    public void Freeze()
    {
        // Stopping coroutines cancels any pending sink from AnimateAndKill.
        StopAllCoroutines();
        State = PlayerState.Freeze;
    }

    public void SetInteractTime(float time)
    {
        interact.interactTime = time;
    }

    public PlayerState GetState()
    {
        return State;
    }

    /// <summary>
    /// These three are left empty, so squashing, flag capture and hits have no effect on this
    /// player.
    /// </summary>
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
