/*
 * Exposes the head transform under which ObjectiveDelivery parents the carried gift.
 */
using UnityEngine;

public class PlayerSlots : MonoBehaviour
{
    public Transform head;
}
