using Unity.Netcode;
using UnityEngine;

/// <summary>
/// A flag on the map: the first player to touch it captures it through NetFlagController.
/// </summary>
public class MapFlag : NetworkBehaviour
{
    /// <summary>
    /// This flag's place in NetFlagController's flags list, set in the scene to match that list.
    /// </summary>
    [SerializeField]
    private int flagIndex;

    public NetworkVariable<bool> CapturedFlag = new NetworkVariable<bool>();
    public int CapturedBy;

    public void Capture(Material mat, int playerNum)
    {
        // Only the authority writes the variable; the others get it through replication.
        if (HasAuthority)
        {
            CapturedFlag.Value = true;
        }
        CapturedBy = playerNum;

        foreach (var flagRenderer in GetComponentsInChildren<Renderer>())
        {
            flagRenderer.material = mat;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!HasAuthority || CapturedFlag.Value)
        {
            return;
        }

        IPlayer player = other.GetComponentInParent<IPlayer>();
        if (player == null)
        {
            return;
        }

        NetLogger.Log("MapFlag :: " + gameObject.name + " touched by player " + player.GetPlayerNumber(), "yellow");
        NetFlagController.Instance.CaptureFlagRpc(flagIndex, player.GetPlayerNumber());
        player.FlagCaptured();
    }
}
