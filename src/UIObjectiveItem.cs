using TMPro;
using UnityEngine;

/// <summary>
/// One objective or modifier on screen during a game: its title, reward and progress.
/// </summary>
public class UIObjectiveItem : MonoBehaviour
{
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text rewardText;
    [SerializeField] private TMP_Text progressText;

    public bool IsCompleted { get; private set; }

    private string title;

    public void Init(Objective objective)
    {
        title = objective.title;
        IsCompleted = false;
        titleText.text = objective.title;
        rewardText.text = objective.reward.ToString();
        progressText.text = "0%";
        NetLogger.Log($"Objective {title}: reward {objective.reward}");
    }

    /// <summary>
    /// Shows the share done (0 to 1) as a percentage; ignored once completed, so a later count
    /// cannot replace the done mark.
    /// </summary>
    public void Progress(float progress)
    {
        if (IsCompleted)
        {
            return;
        }

        progressText.text = Mathf.RoundToInt(progress * 100) + "%";
        NetLogger.Log($"Objective {title}: {progressText.text}");
    }

    public void Complete()
    {
        IsCompleted = true;
        progressText.text = "Done";
        NetLogger.Log($"Objective {title}: done");
    }
}
