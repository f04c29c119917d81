using System;
using UnityEngine;

/// <summary>
/// What hides under the snow: how many of each unit the map holds, and the prefab that opens.
/// </summary>
public class MapConfigSO : ScriptableObject
{
    [Serializable]
    public class Unit
    {
        public UnitType type;
        public int count;
        public GameObject prefab;
    }

    public Unit[] units;

    public GameObject GetPrefab(UnitType type)
    {
        foreach (var unit in units)
        {
            if (unit.type == type)
            {
                return unit.prefab;
            }
        }
        Debug.LogError("MapConfigSO :: no prefab for " + type);
        return null;
    }
}
