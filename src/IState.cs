/*
 * Player states, and an interface for freezing, damaging and killing a unit.
 */
using UnityEngine;

public enum PlayerState
{
    None, Search, Navigate, Digging, Flee, Dead, Freeze
}
public interface IState
{
    void Freeze();
    void Squash();
    void Kill();
    void Hit(float damage); 
    void KillImmediately(GameObject launchedObject);
    PlayerState GetState();
}
