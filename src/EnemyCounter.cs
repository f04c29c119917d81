/*
 * Holds a private static self reference and a shared static enemy array.
 */
using UnityEngine;

public class EnemyCounter : MonoBehaviour
{
    private static EnemyCounter instance;
    public static GameObject[] allEnemies;
}
