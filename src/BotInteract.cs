/*
 * Carries out a bot's digging. StartDig highlights the target, shows the progress UI and puts the
 * Bot in Digging. Update then fills a timer toward bot.interactTime and, on completion, raises
 * OnSnowDestroyed with the tile's sibling index and the bot's player number. StopDig and Hide
 * return the bot to Search, hide the UI and restore the default material.
 */
using UnityEngine;

public class BotInteract : MonoBehaviour
{
    [SerializeField]
    private Material highlightMaterial;

    [SerializeField]
    private Material defaultMaterial;

    [SerializeField]
    private InteractUI interactUI;

    [SerializeField]
    private float raycastHeight = 0.5f;

    private float interactTimer;

    private GameObject currentTarget;
    private Renderer selectedRenderer;
    private Bot bot;

    private void Start()
    {
        bot = GetComponent<Bot>();
    }

    private void Update()
    {
        if (bot.State != PlayerState.Digging)
        {
            return;
        }

        // The UI gets the fraction done: with interactTime 1 and 0.5 s elapsed it shows 0.5. A
        // target that has gone inactive meanwhile ends the dig without raising the event.
        if (interactTimer < bot.interactTime)
        {
            interactTimer += Time.deltaTime;
            interactUI.UpdateUI(interactTimer / bot.interactTime);

            if(!currentTarget.activeSelf)
            {
                StopDig();
                return;
            }
        }
        else
        {
            // Completion raises the event with the tile's sibling index. Listeners that look tiles
            // up with GetChild therefore need the tile to be a direct child of the map root.
            StopDig();
            Events.OnSnowDestroyed?.Invoke(currentTarget.transform.GetSiblingIndex(), bot.PlayerNum);
        }
    }

    public void StartDig(GameObject target)
    {
        // A null target counts as a stop, so the bot returns to Search rather than digging
        // nothing.
        if(target == null)
        {
            StopDig();
            return;
        }

        currentTarget = target;
        interactTimer = 0;
        interactUI.Show(target.transform, transform.position + Vector3.up);
        selectedRenderer = target.GetComponent<Renderer>();
        selectedRenderer.material = highlightMaterial;
        bot.State = PlayerState.Digging;
    }

    private void StopDig()
    {
        if (currentTarget != null)
        {
            Debug.Log("StopDig : " + currentTarget.name, currentTarget);
        }
        // Leaving Digging for Search is the change Bot's UpdateState watches for, so the bot
        // starts hunting for its next tile.
        bot.State = PlayerState.Search;
        Hide();
    }

    public void Hide()
    {
        interactUI.Stop();
        // Hide can run when nothing is selected, for example when a flee or a death starts. The
        // material is restored only if a renderer was highlighted.
        if (selectedRenderer != null)
        {
            selectedRenderer.material = defaultMaterial;
        }
    }
}
