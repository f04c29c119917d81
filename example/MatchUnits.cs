using Unity.Netcode;
using UnityEngine;

/// <summary>What the match's MapConfigSO hides under the snow, as prefabs.</summary>
public static class MatchUnits
{
    public static MapConfigSO.Unit[] Units() => new[]
    {
        Unit(UnitType.BonusSoft, 6, Bonus("BonusSoft", UnitType.BonusSoft)),
    };

    private static MapConfigSO.Unit Unit(UnitType type, int count, GameObject prefab) =>
        new MapConfigSO.Unit { type = type, count = count, prefab = prefab };

    private static GameObject Bonus(string name, UnitType type)
    {
        var bonus = SceneKit.Prefab(name);
        bonus.Add<NetworkObject>();
        bonus.Add<BoxCollider>("isTrigger", true, "center", new Vector3(0, 0.5f, 0));
        bonus.Add<MapBonus>("bonusType", type);
        return bonus;
    }
}
