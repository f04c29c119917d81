using UnityEngine;

/// <summary>
/// The players' materials, one per player number.
/// </summary>
public class ColorConfigSO : ScriptableObject
{
    [SerializeField]
    private Material[] playerMaterials;

    public Material GetPlayerMaterial(int playerNum)
    {
        // More players than materials reuse them from the start.
        return playerMaterials[playerNum % playerMaterials.Length];
    }
}
