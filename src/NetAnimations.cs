/*
 * On the server, derives a running flag from the character's horizontal velocity and writes it to
 * the Animator every frame; a Shoot call on the owning instance raises a trigger through
 * NetworkAnimator so it replicates.
 */
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine;

public class NetAnimations : NetworkBehaviour
{
    [SerializeField] GameObject headIK;
    [SerializeField] ZombieHead headFake;
    CharacterController controller;
    NetworkAnimator networkAnimator;
    
    Animator animator;
    
    int isRun = Animator.StringToHash("Run");
    int isWalk = Animator.StringToHash("Walk");
    int isShoot = Animator.StringToHash("Shoot");

    private void Awake()
    {
        networkAnimator = GetComponent<NetworkAnimator>();
        controller = GetComponent<CharacterController>();
        animator = GetComponentInChildren<Animator>();
    }

    void Update()
    {
        if (!IsSpawned) return;

        if (IsServer)
        {
            // Vertical velocity is dropped so falling does not count as running; the 0.00001
            // squared threshold means any horizontal speed above about 0.0032 units per second.
            var sqrSpeed = new Vector3(controller.velocity.x, 0, controller.velocity.z).sqrMagnitude;
            animator.SetBool(isRun, sqrSpeed > 0.00001f);
        }
    }
    
    public void Shoot()
    {
        if (IsOwner)
        {
            networkAnimator.SetTrigger(isShoot);
        }
    }
}
