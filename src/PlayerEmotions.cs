/*
 * Swaps the face material between normal and scared. The face is scared while any zombie chases
 * this player or while the player is dead. ChasePlayer events build a duplicate-free list of
 * chasing zombies, so the face returns to normal only after every one reports stopping and the
 * player is alive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerEmotions : MonoBehaviour
{
    [SerializeField] private SkinnedMeshRenderer meshRenderer;
    [SerializeField] private Material normal;
    [SerializeField] private Material scared;
    
    /// <summary>
    /// Contains checks keep each zombie listed once, so a repeated start or stop event does not
    /// skew the count.
    /// </summary>
    private List<Zombie> chasedZombies = new ();
    
    private bool isDead = false;
    void Start()
    {
        // Death and respawn events carry a player number: the face reacts only to its own player.
        Events.PlayerDead += OnPlayerDead;
        Events.PlayerRespawned += OnPlayerRespawned;
        Events.ChasePlayer += Chased;
    }

    void OnDestroy()
    {
        Events.PlayerDead -= OnPlayerDead;
        Events.PlayerRespawned -= OnPlayerRespawned;        
        Events.ChasePlayer -= Chased;
    }

    private void OnPlayerRespawned(int num)
    {
        // Each event looks up IPlayer on this same object to read the player number.
        if (num != GetComponent<IPlayer>().GetPlayerNumber())
            return;
        isDead = false;
        // A respawn while zombies still chase keeps the scared face.
        SetScared(chasedZombies.Count > 0);        
    }

    private void OnPlayerDead(int num)
    {
        if (num != GetComponent<IPlayer>().GetPlayerNumber())
            return;
        isDead = true;
        SetScared(true);    
    }

    private void Chased(Zombie zombie, bool state)
    {
        if (state)
        {
            if (!chasedZombies.Contains(zombie))
            {
                chasedZombies.Add(zombie);
            }
        }
        else
        {
            if (chasedZombies.Contains(zombie))
            {
                chasedZombies.Remove(zombie);
            }
        }
        
        SetScared(chasedZombies.Count > 0);
    }

    private void SetScared(bool isScared)
    {
        meshRenderer.material = (isDead || isScared) ? scared : normal;
    }
}
