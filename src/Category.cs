/*
 * Four categories, numbered 0 to 3 in declared order.
 */
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using TMPro;

public enum Category
{
    Weapon, Upgrades, Abilities, Skins
}
