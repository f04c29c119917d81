/*
 * Times the bot's digging while its State is Digging, shows progress on interactUI and highlights
 * the target's material. It ends early if the target is deactivated. When time is up it raises
 * OnSnowDestroyed, and every stop returns the bot to Search.
 */
using Unity.Netcode;
using UnityEngine;

public class NetBotInteract : NetworkBehaviour
{
    [SerializeField] private Material highlightMaterial;
    [SerializeField] private Material defaultMaterial;

    [SerializeField] private float raycastHeight = 0.5f;

    [SerializeField] private InteractUI interactUI;

    private float interactTimer;
    private GameObject currentTarget;
    private Renderer selectedRenderer;
    private NetBot bot;

    void Start()
    {
        bot = GetComponent<NetBot>();
    }

    /// <summary>
    /// Authority only. Progress is timer / interactTime, so 0.5 s of 1 s shows 0.5. StopDig runs
    /// before the event, so the bot is already in Search when the event fires.
    /// </summary>
    void Update()
    {
        if (!HasAuthority)
        {
            return;
        }

        if (bot.State.Value != PlayerState.Digging)
        {
            return;
        }
        
        if (interactTimer < bot.interactTime)
        {
            interactTimer += Time.deltaTime;
            interactUI.UpdateUI(interactTimer / bot.interactTime);

            if (currentTarget.activeSelf == false)
            {
                StopDig();
            }
        }
        else
        {
            StopDig();
            Events.OnSnowDestroyed?.Invoke(currentTarget.transform.GetSiblingIndex(), bot.PlayerNum);
        }
    }

    /// <summary>
    /// A null target ends digging immediately. Otherwise the timer resets and the UI appears one
    /// unit above the bot.
    /// </summary>
    public void StartDig(GameObject target)
    {
        if (target == null)
        {
            StopDig();
            return;
        }

        currentTarget = target;
        interactTimer = 0;

        interactUI.Show(target.transform, transform.position + Vector3.up);

        selectedRenderer = target.GetComponent<Renderer>();
        selectedRenderer.material = highlightMaterial;
    }

    /// <summary>
    /// Returning the bot to Search restarts its search through NetBot.OnStateChanged.
    /// </summary>
    private void StopDig()
    {
        if (currentTarget != null)
        {
            Debug.Log("StopDig : " + currentTarget.name, currentTarget);
        }

        bot.StopDigging();
        Hide();
    }

    /// <summary>
    /// Restores the default material on the last highlighted renderer only.
    /// </summary>
    public void Hide()
    {
        interactUI.Stop();

        if (selectedRenderer != null)
        {
            selectedRenderer.material = defaultMaterial;
        }
    }
}
