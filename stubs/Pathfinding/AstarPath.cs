// Stand-in for the A* Pathfinding Project (AstarPath: the scene's pathfinder): not the real library.
using Pathfinding;
using UnityEngine;

/// <summary>The pathfinder of the scene. There is no graph here: paths are worked out on their own.</summary>
public class AstarPath : MonoBehaviour
{
    /// <summary>The AstarPath in the scene (set in Awake, cleared on Engine.Resetting).</summary>
    public static AstarPath active;

    static AstarPath()
    {
        Engine.Resetting += () => active = null;
    }

    /// <summary>How many times Scan has run.</summary>
    [field: System.NonSerialized]
    public int ScanCount { get; private set; }

    private void Awake()
    {
        active = this;
    }

    /// <summary>Finishes the path at once.</summary>
    public static void StartPath(Path path)
    {
        path.BlockUntilCalculated();
    }

    /// <summary>No graph to rebuild: counts and logs the scan.</summary>
    public void Scan()
    {
        ScanCount++;
        Debug.Log("AstarPath :: Scan");
    }
}
