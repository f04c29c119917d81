using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Added to a player by a Showel pickup: faster digging for a while, then it removes itself.
/// </summary>
public class ModifierSuperShowel : MonoBehaviour
{
    // Players dig in 1 s (NetInteract.interactTime, NetBot.interactTime); the bonus makes it shorter.
    private const float NormalInteractTime = 1f;

    [SerializeField]
    private float interactTime = 0.3f;
    [SerializeField]
    private float duration = 10f;

    private bool ended;

    private IEnumerator Start()
    {
        IPlayer player = GetComponent<IPlayer>();
        int playerNum = player.GetPlayerNumber();
        player.SetInteractTime(interactTime);
        NetLogger.Log("ModifierSuperShowel :: player " + playerNum + " digs in " + interactTime + " s for " + duration + " s");
        Events.BonusTaken?.Invoke(playerNum, UnitType.BonusShovelSpeedUp);

        yield return new WaitForSeconds(duration);

        // With another pickup still running, the fast digging stays until the last one ends.
        ended = true;
        if (gameObject.GetComponents<ModifierSuperShowel>().All(modifier => modifier.ended))
        {
            player.SetInteractTime(NormalInteractTime);
        }
        NetLogger.Log("ModifierSuperShowel :: player " + playerNum + " bonus ended");
        Events.BonusEnded?.Invoke(playerNum, UnitType.BonusShovelSpeedUp);
        Destroy(this);
    }
}
