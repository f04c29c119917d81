using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objectives (or the modifiers) a round can be given: title, reward and the object each one
/// makes when the game starts.
/// </summary>
public class ObjectivesSO : ScriptableObject
{
    public List<Objective> objectives = new ();
    /// <summary>
    /// Added to the multiplier for each objective after the first (see ObjectiveController).
    /// </summary>
    public float countMultiplier;

    public Objective GetObjective(ObjectiveType type)
    {
        return objectives.Find(objective => objective.type == type);
    }

    public int GetReward(ObjectiveType type)
    {
        return GetObjective(type).reward;
    }
}

[Serializable]
public class Objective
{
    public ObjectiveType type;
    public string title;
    public int reward;
    /// <summary>
    /// The objective's own object (e.g. one with ObjectiveDelivery), made when the game starts; may
    /// be null.
    /// </summary>
    public GameObject prefab;
}
