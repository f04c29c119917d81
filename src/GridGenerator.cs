using UnityEngine;

/// <summary>
/// Lays the snow tiles out as this map's children, width by height cells centred on the map; tile
/// i sits at column i % width, row i / width, so a tile's sibling index is its cell.
/// </summary>
public class GridGenerator : MonoBehaviour
{
    [SerializeField]
    private GameObject snowPrefab;
    [SerializeField]
    private int width = 10;
    [SerializeField]
    private int height = 10;
    [SerializeField]
    private float cellSize = 1f;

    /// <summary>
    /// Leaves each tile standing with the given chance and writes which ones stand into map.
    /// </summary>
    public void GenerateRandomGrid(float density, ref bool[] map)
    {
        LayOut();
        map = new bool[transform.childCount];
        for (int i = 0; i < map.Length; i++)
        {
            map[i] = Random.value < density;
            transform.GetChild(i).gameObject.SetActive(map[i]);
        }
        NetLogger.Log("GridGenerator :: random grid " + width + "x" + height + ", density " + density);
    }

    /// <summary>
    /// Leaves standing just the tiles that map marks: the map the host sends a joining client.
    /// </summary>
    public void GenerateCustomGrid(bool[] map)
    {
        LayOut();
        int count = Mathf.Min(map.Length, transform.childCount);
        for (int i = 0; i < count; i++)
        {
            transform.GetChild(i).gameObject.SetActive(map[i]);
        }
        NetLogger.Log("GridGenerator :: custom grid of " + map.Length + " cells");
    }

    private void LayOut()
    {
        if (transform.childCount > 0)
        {
            return;
        }

        // The tile keeps the prefab's own height; tag, layer and collider come from the prefab.
        float y = snowPrefab.transform.localPosition.y;
        float originX = -(width - 1) * cellSize / 2f;
        float originZ = -(height - 1) * cellSize / 2f;
        for (int row = 0; row < height; row++)
        {
            for (int column = 0; column < width; column++)
            {
                GameObject tile = Instantiate(snowPrefab, transform);
                tile.name = snowPrefab.name + "_" + (row * width + column);
                tile.transform.localPosition = new Vector3(originX + column * cellSize, y, originZ + row * cellSize);
            }
        }
    }
}
