// Stand-in for Unity Netcode for GameObjects (NetworkAnimator): not the real library.
using UnityEngine;

namespace Unity.Netcode.Components
{
    public class NetworkAnimator : NetworkBehaviour
    {
        [SerializeField] private Animator m_Animator;

        /// <summary>The Animator it drives: the one set here, else the first on its object or below it.</summary>
        public Animator Animator
        {
            get => m_Animator != null ? m_Animator : GetComponentInChildren<Animator>();
            set => m_Animator = value;
        }

        /// <summary>Sets the trigger on the Animator; with one process there is no peer to send it to.</summary>
        public void SetTrigger(int hash)
        {
            var animator = Animator;
            if (animator == null)
            {
                Debug.LogError("NetworkAnimator on " + name + " has no Animator");
                return;
            }
            animator.SetTrigger(hash);
        }
    }
}
