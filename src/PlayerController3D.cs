/*
 * Uses the same dead and freeze timers as the 2D-style controller, plus a None state in which
 * Update does nothing. None is entered on EndGame and while UI is shown. Movement is
 * camera-relative on the ground plane with smoothed turning. Click triggers AbilityMelee, and
 * movement pauses while the ability reports IsShooting. Respawn runs on StartGame rather than on
 * Start and raises PlayerRespawned. Repeated kills are ignored.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerController3D : MonoBehaviour, IState, IPlayer
{
    public int PlayerNum;
    [SerializeField] private float moveSpeed = 2f;
    [SerializeField] private float rotationSpeed = 500f;
    public PlayerState State = PlayerState.Search;
    [SerializeField] private bool respawnOnStart = true;

    public Transform respawnPoint;

    private CharacterController controller;
    private Vector3 moveInput;
    private InputAction moveAction;
    private InputAction clickAction;
    private Rigidbody rb;
    private float freezeTimeout = 0f;
    private float blinkTimeout = 0f;
    private GameObject renderers;
    private float deadTimeout = 0f;
    private Animations animations;
    private AbilityMelee abilityMelee;
    private Transform cameraTransform;
    private PlayerState stateBeforeUI;

    void Start()
    {
        Events.StartGame += OnStartGame;
        Events.EndGame += OnEndGame;
        Events.OnShowUI += OnShowUI;
        
        Init();
    }

    void OnDestroy()
    {
        Events.StartGame -= OnStartGame;
        Events.EndGame -= OnEndGame;
        Events.OnShowUI -= OnShowUI;
    }

    private void Init()
    {
        animations = GetComponentInChildren<Animations>();
        controller = GetComponent<CharacterController>();
        rb = GetComponentInChildren<Rigidbody>();
        abilityMelee = GetComponent<AbilityMelee>();
        renderers = transform.GetChild(0).gameObject;
            
        var playerInput = GetComponent<PlayerInput>();
        moveAction = playerInput.actions.FindAction("Move");
        clickAction = playerInput.actions.FindAction("Click");
        
        // Camera.main.transform throws if no camera is tagged MainCamera. The null branch in
        // GetMoveDirection is therefore reached only if that camera is destroyed later.
        cameraTransform = Camera.main.transform;
    }

    void OnStartGame()
    {
        if (respawnOnStart)
        {
            Respawn();
        }        
    }

    void OnEndGame()
    {
        // Update stays idle until a later StartGame respawns the player.
        State = PlayerState.None;
        animations.Run(false);
    }
    
    void OnShowUI(bool show)
    {
        // Hiding the UI gives the player back the state it had when the UI was shown, so a dead
        // or frozen player stays so.
        if (show && State != PlayerState.None)
        {
            // A show while already None leaves the saved state untouched, so a second show cannot
            // overwrite it with None.
            stateBeforeUI = State;
        }
        State = show ? PlayerState.None : stateBeforeUI;
    }

    void Update()
    {
        if (State == PlayerState.None)
        {
            return;
        }
        
        if (State == PlayerState.Dead)
        {
            deadTimeout += Time.deltaTime;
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

        // Click is checked before IsShooting, so a press during a shot still reaches Shoot.
        if (clickAction.WasPressedThisFrame())
        {
            abilityMelee.Shoot();
        }
        if (abilityMelee.IsShooting)
        {
            return;
        }
        Move3D();
    }

    public void Respawn()
    {
        transform.position = respawnPoint.position;
        
        Transform t = transform.GetChild(0);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        
        State = PlayerState.Search;
        rb.isKinematic = true;
        controller.enabled = true;
        GetComponentInChildren<Animator>().applyRootMotion = false;
        
        Events.PlayerRespawned?.Invoke(PlayerNum);
    }

    void Move3D()
    {
        moveInput = moveAction.ReadValue<Vector2>();
        // Stick input under 0.1 in length counts as no movement.
        if (moveInput.magnitude < 0.1f)
        {
            animations.Run(false);
            return;
        }
        
        Vector3 moveDirection = GetMoveDirection();
        
        controller.Move(moveDirection * (moveSpeed * Time.deltaTime));
        
        if (moveDirection.magnitude > 0.1f)
        {
            animations.Run(true);
            Quaternion targetRotation = Quaternion.LookRotation(moveDirection);
            // With rotationSpeed 500 at 60 fps, t is about 8. Slerp clamps t to 1, so turning
            // effectively snaps to the move direction.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
        }
    }

    Vector3 GetMoveDirection()
    {
        Vector3 direction;

        if (cameraTransform != null)
        {
            // Если используем камеру, то относительно камеры
            Vector3 forward = cameraTransform.forward;
            Vector3 right = cameraTransform.right;
            
            // Flattening and renormalising stops camera pitch from slowing movement. A camera
            // tilted 45° down has forward (0, -0.71, 0.71), which becomes (0, 0, 1).
            forward.y = 0;
            right.y = 0;
            forward.Normalize();
            right.Normalize();

            direction = forward * moveInput.y + right * moveInput.x;
        }
        else
        {
            direction = new Vector3(moveInput.x, 0, moveInput.y);
        }

        // Normalising gives full speed for any input past the dead zone, so half tilt moves as
        // fast as full tilt.
        return direction.normalized;        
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

    public void Kill()
    {
        // The Dead guard raises PlayerDead once per death, and the sink starts here even without a
        // launched object.
        if (State == PlayerState.Dead)
        {
            return;
        }
        
        State = PlayerState.Dead;
        animations.Run(false);
        Events.PlayerDead?.Invoke(PlayerNum);
        StartCoroutine(AnimateAndKill(null));
    }

    public int GetPlayerNumber()
    {
        return PlayerNum;
    }

    public void KillImmediately(GameObject launchedObject)
    {
        // The dead check returns before Kill, so a player already dead is not killed again.
        if (State == PlayerState.Dead)
        {
            return;
        }
        
        Kill();
        StartCoroutine(AnimateAndKill(launchedObject));
    }
    
    System.Collections.IEnumerator AnimateAndKill(GameObject launchedObject)
    {
        yield return new WaitForSeconds(1.8f);
        
        GetComponentInChildren<Rigidbody>().isKinematic = true;
        transform.DOMoveY(-5, 2);
    }

    public void Freeze()
    {
        StopAllCoroutines();
        State = PlayerState.Freeze;
    }

    public void SetInteractTime(float time)
    {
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
