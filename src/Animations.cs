/*
 * Sets the Run and Walk bools on the child Animator and swaps the IK head for a launched fake
 * head. RunRpc forwards run-state changes to the server, which sets the bool on its own animator.
 */
using UnityEngine;

public class Animations : Unity.Netcode.NetworkBehaviour
{
    [SerializeField]
    private GameObject headIK;

    [SerializeField]
    private ZombieHead headFake;

    /// <summary>
    /// The parameter hashes are computed once per instance, so SetBool needs no string lookup on
    /// each call.
    /// </summary>
    private int isRun = Animator.StringToHash("Run");
    private int isWalk = Animator.StringToHash("Walk");
    private Animator animator;
    private bool lastRunState;

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
    }

    public void Run(bool state)
    {
        animator.SetBool(isRun, state);
    }

    public void Walk(bool state)
    {
        animator.SetBool(isWalk, state);
    }

    public void PullHead(GameObject launchedObject)
    {
        headIK.SetActive(false);
        headFake.Launch(launchedObject);
    }
    
    public void RunRpc(bool run)
    {
        // Only changes are sent, so a caller can pass its state every frame without flooding RPCs.
        // Because lastRunState starts false, a first call with false sends nothing.
        if (lastRunState == run)
        {
            return;
        }
        
        lastRunState = run;
        RunServerRpc(run);
    }

    [Unity.Netcode.Rpc(Unity.Netcode.SendTo.Server)]
    private void RunServerRpc(bool run)
    {
        NetLogger.Log($"RunServerRpc : ", color:"green");
        animator.SetBool(isRun, run);
    }
}
