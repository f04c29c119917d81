/*
 * Reports progress on the break-all-boxes objective each time snow is destroyed, as the broken
 * share of the map's boxes. For example, 3 of 12 boxes left gives 1 - 0.25 = 0.75. Completion is
 * reported when no boxes remain.
 */
using UnityEngine;

public class ObjectiveDestroyBoxes : MonoBehaviour
{
    void Start()
    {
        Events.OnSnowDestroyed += OnSnowDestroyed;
        Events.EndGame += OnEndGame;
    }

    void OnDestroy()
    {
        Events.OnSnowDestroyed -= OnSnowDestroyed;
        Events.EndGame -= OnEndGame;
    }

    private void OnSnowDestroyed(int index, int playerNum)
    {
        int leftBoxes = NetMapController.Instance.BoxOnMap;
        int totalBoxes = NetMapController.Instance.TotalBoxes;
        float progress = 1 - ((float)leftBoxes / totalBoxes);
        Events.ObjectiveProgress?.Invoke(ObjectiveType.BreakAllBoxes, progress);

        if (leftBoxes == 0)
        {
            Events.ObjectiveCompleted?.Invoke(ObjectiveType.BreakAllBoxes);
        }
    }

    private void OnEndGame()
    {
        Destroy(gameObject);
    }
}
