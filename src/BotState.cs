/*
 * Bot behaviour states; BlackboardEnum lets Unity Behavior blackboards hold them.
 */
using Unity.Behavior;
using UnityEngine;

[BlackboardEnum]
public enum BotState
{
    
    Dig,
    Escape,
    Dead,
    Shoot,
    Freeze
}
