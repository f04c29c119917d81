using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dig's progress bar: shown at the digger, filled from 0 to 1, hidden when the dig stops.
/// </summary>
public class InteractUI : MonoBehaviour
{
    [SerializeField]
    private Image fill;

    private Transform target;
    private int shownQuarter;

    public void Show(Transform target, Vector3 position)
    {
        this.target = target;
        shownQuarter = 0;
        gameObject.SetActive(true);
        transform.position = position;
        fill.fillAmount = 0;
        NetLogger.Log("InteractUI :: dig " + target.name + " started", "white");
    }

    public void UpdateUI(float progress)
    {
        progress = Mathf.Clamp01(progress);
        fill.fillAmount = progress;

        // Logged once per quarter passed, so a console run shows the dig without a line per frame.
        int quarter = (int)(progress * 4);
        if (quarter > shownQuarter && target != null)
        {
            shownQuarter = quarter;
            NetLogger.Log("InteractUI :: dig " + target.name + " " + quarter * 25 + "%", "white");
        }
    }

    public void Stop()
    {
        if (target != null)
        {
            NetLogger.Log("InteractUI :: dig " + target.name + " stopped at " + shownQuarter * 25 + "%", "white");
            target = null;
        }
        gameObject.SetActive(false);
    }
}
