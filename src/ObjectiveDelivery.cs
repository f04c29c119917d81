/*
 * Runs a single delivery objective. It spawns a gift pickup on a free map cell; when a player
 * takes it, a gift is placed on that player's head and a target appears. Taking the target reports
 * Delivery complete and destroys this component's object. If the carrier dies, the pickup
 * reappears at ground level under the carrier and the target is hidden until the gift is taken
 * again. EndGame removes every object spawned here.
 */
using UnityEngine;

public class ObjectiveDelivery : MonoBehaviour
{
    [SerializeField] private GameObject objectivePrefab;
    [SerializeField] private GameObject targetObjectivePrefab;
    [SerializeField] private GameObject giftPrefab;
    
    private GameObject objective;
    private GameObject delivery;
    private GameObject target;

    void Start()
    {
        Events.TakeMapItem += OnItemTaken;
        Events.PlayerDead += OnPlayerDead;
        Events.EndGame += OnEndGame;

        CreateObjective();
    }

    void OnDestroy()
    {
        Events.TakeMapItem -= OnItemTaken;
        Events.PlayerDead -= OnPlayerDead;      
        Events.EndGame -= OnEndGame;        
    }

    private void CreateObjective()
    {
        objective = Instantiate(objectivePrefab);
        objective.transform.position = NetMapController.Instance.GetFreeIndex(true);        
    }
    
    private void CreateTarget()
    {
        // Reactivates a target hidden by the carrier's death instead of spawning a second one on a
        // new cell.
        if (target != null)
        {
            target.SetActive(true);
            return;
        }
        
        target = Instantiate(targetObjectivePrefab);
        target.transform.position = NetMapController.Instance.GetFreeIndex(true);       
    }
    
    private void OnItemTaken(UnitType type, GameObject player)
    {
        if (type == UnitType.BonusGift)
        {
            PutOnPlayerHead(player);
            CreateTarget();
        }
        else if (type == UnitType.BonusGiftTarget)
        {
            Events.ObjectiveCompleted?.Invoke(ObjectiveType.Delivery);
            Destroy(delivery);
            // Destroying this object runs OnDestroy, which unsubscribes from all three events.
            Destroy(gameObject);
        }
    }

    private void PutOnPlayerHead(GameObject player)
    {
        delivery = Instantiate(giftPrefab);
        PlayerSlots slots = player.GetComponent<PlayerSlots>();
        // Parenting to the head lets OnPlayerDead find the carrier through GetComponentInParent.
        // The next line then sets the exact world position.
        delivery.transform.SetParent(slots.head.transform, false);
        delivery.transform.position = slots.head.position;
    }

    /// <summary>
    /// Fires for any player's death; only the carrier's drops the gift, and without a carried gift
    /// the pickup stays.
    /// </summary>
    private void OnPlayerDead(int playerNum)
    {
        if (delivery == null || delivery.GetComponentInParent<IPlayer>().GetPlayerNumber() != playerNum)
        {
            return;
        }

        if (objective != null)
        {
            Destroy(objective);
        }
        objective = Instantiate(objectivePrefab);
        Vector3 point = delivery.transform.position;
        // Drops the new pickup to ground height under the carrier's head.
        point.y = 0;
        objective.transform.position = point;
        
        // deactivate target
        target.SetActive(false);
        
        Destroy(delivery);
    }
    
    private void OnEndGame()
    {
        if (target != null)
        {
            Destroy(target);
        }

        if (delivery != null)
        {
            Destroy(delivery);
        }

        if (objective != null)
        {
            Destroy(objective);
        }

        Destroy(gameObject);
    }
}
