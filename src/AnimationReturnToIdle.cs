/*
 * Raises Events.AnimationReturnToIdle whenever the animator enters the state carrying this
 * behaviour.
 */
using UnityEngine;

public class AnimationReturnToIdle : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Events.AnimationReturnToIdle?.Invoke();
    }
}
