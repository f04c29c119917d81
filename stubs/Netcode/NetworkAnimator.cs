// Stand-in for Unity Netcode for GameObjects (NetworkAnimator): not the real library.
using UnityEngine;

namespace Unity.Netcode.Components
{
    public class NetworkAnimator : NetworkBehaviour
    {
        /// <summary>Sets the trigger on the first Animator on its object or below it; with one process there is no peer to send it to.</summary>
        public void SetTrigger(int hash)
        {
            var animator = GetComponentInChildren<Animator>();
            if (animator == null)
            {
                Debug.LogError("NetworkAnimator on " + name + " has no Animator");
                return;
            }
            animator.SetTrigger(hash);
        }
    }
}
