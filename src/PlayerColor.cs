using UnityEngine;

/// <summary>
/// Paints a player's renderers with that player's material.
/// </summary>
public class PlayerColor : MonoBehaviour
{
    [SerializeField]
    private ColorConfigSO colorConfig;

    public void SetColor(int playerNum)
    {
        Material mat = colorConfig.GetPlayerMaterial(playerNum);
        foreach (var playerRenderer in GetComponentsInChildren<Renderer>(true))
        {
            playerRenderer.material = mat;
        }
    }
}
