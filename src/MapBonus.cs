/*
 * A pickup for a living object tagged "Player" that enters its trigger. It raises TakeMapItem with
 * its bonus type and the player, also raises AddSoft for BonusSoft, then destroys itself.
 */
using DG.Tweening;
using UnityEngine;

public class MapBonus : MonoBehaviour
{
    [SerializeField]
    private UnitType bonusType;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            // The entering object must have an IState component. A dead player passes through and
            // leaves the pickup in place.
            if(other.GetComponent<IState>().GetState() == PlayerState.Dead)
            {
                return;
            }

            Events.TakeMapItem?.Invoke(bonusType, other.gameObject);

            if(bonusType == UnitType.BonusSoft)
            {
                Events.AddSoft?.Invoke();
            }

            Destroy(gameObject);
        }
    }
}
