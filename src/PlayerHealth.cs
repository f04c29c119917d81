/*
 * Holds one public flag for other components; no code here reads or sets it.
 */
using UnityEngine;

public class PlayerHealth : MonoBehaviour
{
    public bool blockStaminaRecover = false;
}
