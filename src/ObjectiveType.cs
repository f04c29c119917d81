/*
 * Objective kinds; the objectives take implicit values 0 to 4, and the modifiers are pinned to 101
 * to 104.
 */
using Unity.Netcode;
using UnityEngine;
using TMPro;
using DG.Tweening;
using Unity.Collections;

public enum ObjectiveType
{
    Delivery,
    BreakAllBoxes,
    BasketHead,
    
    Treasure,
    Artefacts,
    
    ModUntouched = 101,
    ModSound = 102,
    ModMoreEnemies = 103,
    ModBoxRepawn = 104
}
