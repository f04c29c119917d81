using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The results screen at the end of a round; its button ends the game.
/// </summary>
public class UIResults : MonoBehaviour
{
    [SerializeField] private TMP_Text resultsText;
    [SerializeField] private TMP_Text rewardText;
    [SerializeField] private Button button;

    void Start()
    {
        button.onClick.AddListener(OnClick);
    }

    /// <summary>
    /// The text is built here at once, because the caller clears both collections right after.
    /// </summary>
    public void Show(Dictionary<ObjectiveType, bool> objectives, Dictionary<ObjectiveType, bool> modifiers, int reward)
    {
        gameObject.SetActive(true);

        string text = "";
        foreach (var item in objectives)
        {
            text += Line(item.Key, item.Value);
        }

        foreach (var item in modifiers)
        {
            text += Line(item.Key, item.Value);
        }

        resultsText.text = text;
        rewardText.text = "Reward: " + reward;
        NetLogger.Log("Results:\n" + text + rewardText.text);
    }

    private string Line(ObjectiveType type, bool done)
    {
        return type + (done ? ": done" : ": not done") + "\n";
    }

    private void OnClick()
    {
        gameObject.SetActive(false);
        Events.EndGame?.Invoke();
    }
}
