using UnityEngine;

/// <summary>
/// Holds the scene's spawn points; player N spawns at spawnPoints[N].
/// </summary>
public class SpawnManager : MonoBehaviour
{
    public static SpawnManager Instance;

    public Transform[] spawnPoints;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public Transform GetSpawnPoint(int playerNum)
    {
        return spawnPoints[playerNum];
    }
}
