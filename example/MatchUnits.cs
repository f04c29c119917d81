using Pathfinding;
using Unity.Netcode;
using UnityEngine;

/// <summary>What the match's MapConfigSO hides under the snow, as prefabs.</summary>
public static class MatchUnits
{
    private const int EnemyLayer = 10;

    /// <summary>
    /// The units and their counts. The map hides them in this order at random cells under standing snow; with the
    /// start's seed the tiles example/units.txt and example/plant.txt dig hide soft bonuses, a zombie, the shovel, a
    /// mushroom and a plant.
    /// </summary>
    public static MapConfigSO.Unit[] Units() => new[]
    {
        Unit(UnitType.PlantExplosion, 4, PlantExplosion()),
        Unit(UnitType.BonusGift, 3, Bonus("BonusGift", UnitType.BonusGift)),
        Unit(UnitType.BonusGiftTarget, 3, Bonus("BonusGiftTarget", UnitType.BonusGiftTarget)),
        Unit(UnitType.Zombie, 3, Zombie()),
        Unit(UnitType.BonusShovelSpeedUp, 1, Showel()),
        Unit(UnitType.BonusSoft, 5, Bonus("BonusSoft", UnitType.BonusSoft)),
        Unit(UnitType.PlantShooter, 3, PlantShooter()),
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

    private static GameObject Showel()
    {
        var showel = SceneKit.Prefab("Showel");
        showel.Add<NetworkObject>();
        showel.Add<BoxCollider>("isTrigger", true, "center", new Vector3(0, 0.5f, 0));
        showel.Add<Showel>();
        return showel;
    }

    /// <summary>
    /// A zombie: a ragdoll body (first child: its Rigidbody is the one pushed and frozen) with the animator and the
    /// head bone, and a fake head that flies off when it dies. Its manager is set when the snow opens.
    /// </summary>
    public static GameObject Zombie()
    {
        var zombie = SceneKit.Prefab("Zombie", "Enemy", EnemyLayer);
        var ragdoll = SceneKit.Obj("Ragdoll", zombie.transform, default, "Enemy", EnemyLayer);
        ragdoll.Add<Animator>();
        ragdoll.Add<Renderer>();
        ragdoll.Add<Rigidbody>("isKinematic", true);
        ragdoll.Add<BoxCollider>("center", new Vector3(0, 1, 0), "size", new Vector3(0.6f, 1.6f, 0.6f));
        ragdoll.Add<ColissionCollector>();
        var headIK = SceneKit.Obj("HeadIK", ragdoll.transform, new Vector3(0, 1.8f, 0));
        headIK.Add<Renderer>();
        var head = SceneKit.Obj("HeadFake", zombie.transform, new Vector3(0, 1.8f, 0));
        head.Add<SphereCollider>("radius", 0.2f);
        head.Add<SphereCollider>("isTrigger", true, "radius", 0.4f);
        head.Add<Rigidbody>("isKinematic", true);
        head.Add<ZombieHead>();
        head.SetActive(false);

        zombie.Add<NetworkObject>();
        zombie.Add<BoxCollider>("center", new Vector3(0, 1, 0), "size", new Vector3(0.8f, 2, 0.8f));
        zombie.Add<SphereCollider>("isTrigger", true, "center", new Vector3(0, 1, 0));
        zombie.Add<SingleNodeBlocker>();
        zombie.Add<AIPath>("maxSpeed", 1.5f);
        zombie.Add<Animations>("headIK", headIK, "headFake", head.GetComponent<ZombieHead>());
        zombie.Add<NetZombie>();
        return zombie;
    }

    /// <summary>A plant with four projectiles at chest height, facing the four ways, hidden until it shoots.</summary>
    private static GameObject PlantShooter()
    {
        var plant = SceneKit.Prefab("PlantShooter", "Enemy", EnemyLayer);
        plant.Add<NetworkObject>();
        SceneKit.Obj("Body", plant.transform).Add<Renderer>();
        var projectiles = new NetPlantProjectile[4];
        for (int i = 0; i < projectiles.Length; i++)
        {
            var projectile = SceneKit.Obj("PlantProjectile" + i, plant.transform, new Vector3(0, 1, 0));
            projectile.transform.localRotation = Quaternion.Euler(0, 90 * i, 0);
            projectile.Add<SphereCollider>("isTrigger", true, "radius", 0.2f);
            projectile.Add<Rigidbody>("useGravity", false);
            projectiles[i] = projectile.Add<NetPlantProjectile>();
            projectile.SetActive(false);
        }
        plant.Add<NetPlant>("projectiles", projectiles);
        return plant;
    }

    /// <summary>A mushroom whose blast box reaches the eight tiles around it, and the characters there.</summary>
    private static GameObject PlantExplosion()
    {
        var mushroom = SceneKit.Prefab("PlantExplosion", "Enemy", EnemyLayer);
        mushroom.Add<NetworkObject>();
        mushroom.Add<BoxCollider>("center", new Vector3(0, 0.5f, 0));
        SceneKit.Obj("Body", mushroom.transform).Add<Renderer>();
        var pfx = SceneKit.Obj("Explosion", mushroom.transform);
        pfx.Add<ParticleSystem>();
        pfx.SetActive(false);
        mushroom.Add<NetMushroom>("size", 1.5f, "pfx", pfx, "layerMask", (LayerMask)((1 << 6) | (1 << EnemyLayer)));
        return mushroom;
    }
}
