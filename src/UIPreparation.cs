using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen before a game: its buttons choose objectives and modifiers on the ObjectiveController
/// and show the total reward; Play starts the game.
/// </summary>
public class UIPreparation : MonoBehaviour
{
    /// <summary>
    /// A button that adds its objective (or modifier) on one click and removes it on the next.
    /// </summary>
    [Serializable]
    public class Entry
    {
        public Button button;
        public ObjectiveType type;
        public bool modifier;
    }

    [SerializeField] private ObjectiveController objectiveController;
    [SerializeField] private Entry[] entries;
    [SerializeField] private TMP_Text rewardText;
    [SerializeField] private Button buttonPlay;

    void Start()
    {
        foreach (Entry entry in entries)
        {
            entry.button.onClick.AddListener(() => Toggle(entry));
        }

        buttonPlay.onClick.AddListener(Play);
        rewardText.text = "Reward: 0";
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // The controller clears its choices when a round's results are shown, so the total is 0 again.
        rewardText.text = "Reward: 0";
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Whether the entry is chosen is read from the controller, so a cleared round starts unchosen.
    /// </summary>
    private void Toggle(Entry entry)
    {
        int reward;
        bool add;
        if (entry.modifier)
        {
            add = !objectiveController.modifiers.ContainsKey(entry.type);
            reward = objectiveController.AddModifier(entry.type, add);
        }
        else
        {
            add = !objectiveController.objectives.ContainsKey(entry.type);
            reward = objectiveController.AddObjective(entry.type, add);
        }

        rewardText.text = "Reward: " + reward;
        NetLogger.Log($"{(add ? "Added" : "Removed")} {entry.type}, reward: {reward}");
    }

    private void Play()
    {
        NetLogger.Log("Play");
        Events.StartGame?.Invoke();
    }
}
