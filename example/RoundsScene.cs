using Unity.Netcode;
using UnityEngine;

/// <summary>
/// The rounds, each the match scene with its round's objects: football, mines, bricks and coins, and the map reveal.
/// The player starts at the west end of the empty first row (z = -3.5).
/// </summary>
public static class RoundsScene
{
    private const float Row = -3.5f;

    /// <summary>Two balls on the first row, a zombie beyond each, and a goal at the row's east end.</summary>
    public static void Football()
    {
        Match();
        var ball = SceneKit.Prefab("Ball");
        ball.Add<NetworkObject>();
        ball.Add<SphereCollider>("isTrigger", true, "radius", 0.3f, "center", new Vector3(0, 0.3f, 0));
        // Kinematic while it lies on the pitch; a kick hands it to physics.
        ball.Add<Rigidbody>("isKinematic", true);
        ball.Add<NetBall>();
        Place(ball, -2.5f, "Ball A");
        Place(ball, 1.5f, "Ball B");
        Place(MatchUnits.Zombie(), 0.5f, "Zombie 1");
        Place(MatchUnits.Zombie(), 2.5f, "Zombie 2");
        SceneKit.Obj("Goal", null, new Vector3(4.5f, 0, Row), "Finish").Add<BoxCollider>("isTrigger", true, "size", new Vector3(1, 4, 2));
    }

    /// <summary>A mine launcher at the first row's east end, facing west, and a zombie where mines land.</summary>
    public static void Mines()
    {
        Match();
        var mine = SceneKit.Prefab("Mine", null, 10);
        mine.Add<NetworkObject>();
        mine.Add<BoxCollider>("size", new Vector3(0.3f, 0.2f, 0.3f));
        mine.Add<SphereCollider>("isTrigger", true, "radius", 0.4f);
        mine.Add<Rigidbody>();
        var lamp = SceneKit.Obj("Lamp", mine.transform, new Vector3(0, 0.15f, 0)).Add<Light>();
        var body = SceneKit.Obj("Body", mine.transform);
        var fx = SceneKit.Obj("Explosion", mine.transform).Add<ParticleSystem>();
        fx.gameObject.SetActive(false);
        mine.Add<NetMine>("lamp", lamp, "fx", fx, "renderers", new[] { body });

        var launcher = SceneKit.Obj("MineLauncher", null, new Vector3(3.5f, 0.25f, Row));
        launcher.transform.rotation = Quaternion.Euler(0, -90, 0);
        SceneKit.Obj("MineSpawner").Add<NetworkObject>().gameObject.Add<NetMineSpawner>("prefab", mine.GetComponent<NetMine>(),
            "launchSpeed", 3f, "spawnTime", 2f, "spwnPoints", new[] { launcher.transform }, "lifetime", 0.5f);
        Place(MatchUnits.Zombie(), 2.5f, "Zombie");
    }

    /// <summary>Bricks dropped over random map tiles, coins dropped along the first row.</summary>
    public static void Bricks()
    {
        Match();
        var map = Object.FindObjectsByType<NetMapController>(FindObjectsSortMode.None)[0].transform;
        var brick = SceneKit.Prefab("Brick");
        brick.Add<NetworkObject>();
        brick.Add<BoxCollider>("size", new Vector3(0.5f, 0.3f, 0.5f));
        brick.Add<Rigidbody>();
        brick.Add<Renderer>();
        var fx = SceneKit.Obj("Dust", brick.transform);
        fx.SetActive(false);
        brick.Add<NetBrick>("fx", fx);
        Spawner("BrickSpawner", new Vector3(0, 6, 0), brick, 1f, Vector3.zero, map);

        var coin = SceneKit.Prefab("Coin");
        coin.Add<NetworkObject>();
        coin.Add<SphereCollider>("isTrigger", true, "radius", 0.3f);
        coin.Add<NetCoin>();
        Spawner("CoinSpawner", new Vector3(0, 5.5f, Row), coin, 0.5f, new Vector3(7, 0, 0), null);
    }

    /// <summary>The match with a debug map in place of its map: a bonus under the third tile of the second row and a zombie in the far corner.</summary>
    public static void Reveal()
    {
        Match();
        var matchMap = Object.FindObjectsByType<NetMapController>(FindObjectsSortMode.None)[0];
        matchMap.gameObject.SetActive(false);
        var config = ScriptableObject.CreateInstance<MapConfigSO>();
        config.units = MatchUnits.Units();
        var map = SceneKit.Obj("DebugMap");
        map.Add<NetworkObject>();
        int width = MatchScene.Width, count = width * MatchScene.Height;
        var units = new UnitType[count];
        units[width + 2] = UnitType.BonusSoft;
        units[count - 1] = UnitType.Zombie;
        map.Add<NetMapDebug>("mapConfig", config, "timeout", 5f, "blockManager", matchMap.blockManager, "mapUnits", units);
        SceneKit.Tiles(map.transform, width, MatchScene.Height, MatchScene.Mat("Snow"), true);
    }

    /// <summary>The match without its bots and flags, which would walk into the round or end it.</summary>
    private static void Match()
    {
        MatchScene.Build();
        Object.FindObjectsByType<BotController>(FindObjectsSortMode.None)[0].gameObject.SetActive(false);
        Object.FindObjectsByType<NetFlagController>(FindObjectsSortMode.None)[0].gameObject.SetActive(false);
        foreach (var flag in Object.FindObjectsByType<MapFlag>(FindObjectsSortMode.None))
        {
            flag.gameObject.SetActive(false);
        }
    }

    private static GameObject Place(GameObject prefab, float x, string name)
    {
        var go = Object.Instantiate(prefab);
        if (go.TryGetComponent(out Pathfinding.SingleNodeBlocker blocker))
        {
            blocker.manager = Object.FindObjectsByType<Pathfinding.BlockManager>(FindObjectsSortMode.None)[0];
        }
        go.name = name;
        go.transform.position = new Vector3(x, 0, Row);
        return go;
    }

    /// <summary>A spawner over the map's tiles when a map is given, else over its zone.</summary>
    private static void Spawner(string name, Vector3 position, GameObject prefab, float spawnTime, Vector3 zone, Transform map)
    {
        var spawner = SceneKit.Obj(name, null, position);
        spawner.Add<NetworkObject>();
        spawner.Add<NetObjectSpawner>("prefab", prefab, "spawnTime", spawnTime, "spawnZone", zone, "gridAllign", map != null, "map", map);
    }
}
