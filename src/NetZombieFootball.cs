using DG.Tweening;
using Pathfinding;
using Unity.Netcode;

/// <summary>
/// The football mode's zombie: a caught one stops and sinks into the ground.
/// </summary>
public class NetZombieFootball : NetworkBehaviour, IZombie
{
    public void Catched()
    {
        GetComponent<AIPath>().simulateMovement = false;
        transform.DOMoveY(-4, 2);
    }
}
