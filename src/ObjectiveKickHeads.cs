/*
 * Counts head kicks toward the BasketHead objective. After each kick it reports the fraction of
 * count done, so the third of 5 kicks reports 0.6.
 */
using UnityEngine;

public class ObjectiveKickHeads : MonoBehaviour
{
    [SerializeField] private int count = 5;
    private int progressCount = 0;

    void Start()
    {
        Events.KickHead += OnKickHead;
        Events.EndGame += OnEndGame;
    }

    void OnDestroy()
    {
        Events.KickHead -= OnKickHead;
        Events.EndGame -= OnEndGame;
    }

    private void OnKickHead()
    {
        progressCount++;
        float progress = (float)progressCount / count;
        Events.ObjectiveProgress?.Invoke(ObjectiveType.BasketHead, progress);

        // The equality test fires completion only on the kick that reaches count; any later kicks
        // report progress above 1.
        if (progressCount == count)
        {
            Events.ObjectiveCompleted?.Invoke(ObjectiveType.BasketHead);
        }
    }

    private void OnEndGame()
    {
        Destroy(gameObject);
    }
}
