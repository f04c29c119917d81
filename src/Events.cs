/*
 * Static delegates that link game systems without direct references: senders invoke a field and
 * listeners attach handlers with +=. The fields are plain public delegates, not events, so any
 * code can invoke them, or replace every listener by assigning with =. A field with no listeners
 * is null.
 */
using UnityEngine;

public static class Events
{
    public static System.Action<int, int> OnSnowDestroyed;
    public static System.Action<GameObject> EnemyAdded;
    public static System.Action<GameObject> EnemyRemoved;
    public static System.Action<int> PlayerDead;
    public static System.Action<int> PlayerRespawned;
    public static System.Action<int, UnitType> BonusTaken;
    public static System.Action<int, UnitType> BonusEnded;
    public static System.Action<UnitType, GameObject> TakeMapItem;
    public static System.Action<int, float> SetReload;
    public static System.Action<int> OpenSnow;
    public static System.Action<PlayerCamera> SetNewCamera;
    /// <summary>
    /// The int array is passed by reference, so every handler sees the same array as the caller.
    /// </summary>
    public static System.Action<int[]> RoundOver;
    public static System.Action<bool> StartRound;
    /// <summary>
    /// Unlike PlayerDead and PlayerRespawned, this takes no player index.
    /// </summary>
    public static System.Action AddPointToPlayer;
    public static System.Action AddPointToZombie;
    public static System.Action FlagCaptured;
    public static System.Action<int[]> PointsUpdated;
    public static System.Action AnimationReturnToIdle;
    public static System.Action StartGame;
    public static System.Action EndGame;
    public static System.Action GameOver;
    public static System.Action<int> AddCoins;
    public static System.Action AddSoft;
    public static System.Action<ObjectiveType> ObjectiveCompleted;
    public static System.Action<ObjectiveType, float> ObjectiveProgress;
    public static System.Action<bool> OnShowUI;
    public static System.Action<Vector3> EmptyBoxOpened;
    public static System.Action KickHead;
    public static System.Action<Zombie, bool> ChasePlayer;
}
