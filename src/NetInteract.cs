/*
 * Lets the owning player dig the snow tile straight ahead by holding the Interact action. Every
 * instance that isn't dead raycasts forward each frame and swaps the hit tile's material to
 * highlight it, but only the owner reads input. A press fixes the highlighted tile as the dig
 * target and restarts the timer, and holding advances the timer and the progress UI. Reaching
 * interactTime raises OnSnowDestroyed with the tile's sibling index and this player's number.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Serialization;

public class NetInteract : NetworkBehaviour
{
    public bool isInteracting;
    public float interactTime = 1f;

    [SerializeField]
    private Material highlightMaterial;
    [SerializeField]
    private Material defaultMaterial;
    [SerializeField]
    private float raycastHeight=0.5f;
    [SerializeField]
    private InteractUI interactUI;

    private InputAction interactAction;

    private GameObject selectedObject;
    private Renderer selectedRenderer;

    private GameObject diggedObject;
    /// <summary>
    /// Starts above interactTime, so holding the action without a fresh press on a tile counts
    /// nothing.
    /// </summary>
    private float interactTimer=100f;

    private Vector3 raycastOrigin=> transform.position + new Vector3(0, raycastHeight, 0);

    private IState state;
    private IPlayer player;

    private void Start()
    {
        state = GetComponent<IState>();
        player = GetComponent<IPlayer>();
        var playerInput = GetComponent<PlayerInput>();
        interactAction = playerInput.actions.FindAction("Interact");
    }

    /// <summary>
    /// Highlighting runs before the owner check, so tiles in front of remote players are
    /// highlighted locally too.
    /// </summary>
    void Update()
    {
        if (state.GetState() == PlayerState.Dead)
        {
            return;
        }
        CheckForInteractible();
        if (!IsOwner)
        {
            return;
        }
        CheckForInteract();
    }

    private void CheckForInteract()
    {
        if (interactAction.WasPressedThisFrame())
        {
            Interact();
        }
        else if (interactAction.WasReleasedThisFrame())
        {
            isInteracting = false;
            interactUI.Stop();
            diggedObject = null;
        }

        if (interactAction.IsPressed())
        {
            InteractTimer();
        }
    }

    /// <summary>
    /// Only a hit within one unit on the raycast's layer mask counts; a new tile first restores the
    /// old one's material, and losing the hit clears the selection.
    /// </summary>
    private void CheckForInteractible()
    {
        float interactDistance = 1f;
        if (Physics.Raycast(raycastOrigin, transform.forward, out RaycastHit hit, interactDistance, 64))
        {
            if (selectedObject != hit.collider.gameObject)
            {
                if (selectedRenderer != null)
                {
                    selectedRenderer.material = defaultMaterial;
                }
                
                // With no dig time, the tile is reported at once for player number 1 and is never
                // selected.
                if (interactTime == 0) // Cheat mode: когда время копания равно 0
                {
                    // Закапываем снег без интеракции
                    Events.OnSnowDestroyed?.Invoke(hit.collider.gameObject.transform.GetSiblingIndex(), 1);
                    return;
                }
                
                selectedObject = hit.collider.gameObject;
                selectedRenderer = selectedObject.GetComponent<Renderer>();
                selectedRenderer.material = highlightMaterial;
            }
        }
        else if (selectedRenderer != null)
        {
            selectedRenderer.material = defaultMaterial;
            selectedRenderer = null;
            selectedObject = null;
        }
        Debug.DrawRay(raycastOrigin, transform.forward * interactDistance, Color.blue);
    }

    private void Interact()
    {
        if (selectedObject != null)
        {
            isInteracting = true;
            interactTimer = 0f;
            interactUI.Show(selectedObject.transform, raycastOrigin);
            diggedObject = selectedObject;
        }
    }

    /// <summary>
    /// Runs each held frame: with interactTime 1 and 0.25 s frames, the UI gets 0.25, 0.5, 0.75 and
    /// 1, and the next frame digs the tile chosen at press time, even if the player has turned
    /// away. Clearing diggedObject afterwards stops further digs until the next press.
    /// </summary>
    private void InteractTimer()
    {
        if (interactTimer < interactTime)
        {
            interactTimer += Time.deltaTime;
            interactUI.UpdateUI(interactTimer / interactTime);
        }
        else if (diggedObject != null)
        {
            HideInteract();
            DestroySnow(diggedObject.transform.GetSiblingIndex(), player.GetPlayerNumber());
            diggedObject = null;
        }
    }

    /// <summary>
    /// Clears the selection, so the next raycast re-highlights whatever tile is then ahead.
    /// </summary>
    private void DestroySnow(int idx, int playerId)
    {
        Events.OnSnowDestroyed?.Invoke(idx, playerId);
        selectedObject = null;
        diggedObject = null;
        isInteracting = false;
    }

    /// <summary>
    /// Restores the material but keeps selectedRenderer, so the raycast logic can still reset or
    /// clear it later.
    /// </summary>
    public void HideInteract()
    {
        interactUI.Stop();
        isInteracting = false;
        if (selectedRenderer != null)
        {
            selectedRenderer.material = defaultMaterial;
        }
    }
}
