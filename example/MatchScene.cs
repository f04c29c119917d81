using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The match scene: a NetworkManager whose player prefab digs and shoots, the snow map, spawn points, pathfinding,
/// a GameController, the mode buttons and a ground.
/// </summary>
public static class MatchScene
{
    public const int Width = 8;
    public const int Height = 8;

    public static void Build()
    {
        var colors = ScriptableObject.CreateInstance<ColorConfigSO>();
        // Four player materials: one for each spawn point and for each score slot in
        // GameController.
        SceneKit.Set(colors, "playerMaterials", new[] { Mat("Red"), Mat("Blue"), Mat("Green"), Mat("Yellow") });

        var network = SceneKit.Obj("NetworkManager");
        // The prefab carries a NetworkObject, which hosting needs in order to spawn it as each
        // client's player.
        network.Add<NetworkManager>().NetworkConfig.PlayerPrefab = PlayerPrefab(colors);
        network.Add<NetManager>();
        network.Add<UnityTransport>();

        var ground = SceneKit.Obj("Ground", null, new Vector3(0, -0.5f, 0));
        ground.isStatic = true;
        // The top face is at y 0, so characters stand on the origin plane.
        ground.Add<BoxCollider>("size", new Vector3(30, 1, 30));

        var astar = SceneKit.Obj("A*");
        astar.Add<AstarPath>();
        var blockManager = astar.Add<Pathfinding.BlockManager>();

        var spawns = SceneKit.Obj("SpawnManager");
        var points = new Transform[4];
        for (int i = 0; i < points.Length; i++)
        {
            // These are the corners of a 7-unit square around the origin: 0 is (-3.5, -3.5), 1 is
            // (3.5, -3.5), 2 is (-3.5, 3.5) and 3 is (3.5, 3.5). GameController picks a point by
            // the player number it sets from the client id.
            float x = i % 2 == 0 ? -3.5f : 3.5f;
            float z = i < 2 ? -3.5f : 3.5f;
            points[i] = SceneKit.Obj("SpawnPoint" + i, spawns.transform, new Vector3(x, 0, z)).transform;
        }
        spawns.Add<SpawnManager>("spawnPoints", points);

        BuildMap(blockManager);
        SceneKit.Obj("GameController").Add<GameController>();

        var modes = SceneKit.Obj("ModeMenu");
        modes.Add<UIMainMenu>();
        foreach (var mode in new[] { GameMode.Score, GameMode.Flags, GameMode.Football })
        {
            var button = SceneKit.Obj(mode.ToString(), modes.transform);
            button.Add<UIModeSelect>("buttonStart", button.Add<Button>(), "gameMode", mode);
        }
        MatchBots.Build(colors);
        MatchMenu.Build();
    }

    /// <summary>The map with its standing snow tiles: all but the first row, where the first two spawn points are.</summary>
    private static void BuildMap(Pathfinding.BlockManager blockManager)
    {
        var snowMaterial = Mat("Snow");
        var map = SceneKit.Obj("Map");
        map.Add<NetworkObject>();
        var snowPrefab = SceneKit.Snow(SceneKit.Prefab("Snow", "Snow", 6), snowMaterial);
        snowPrefab.transform.localPosition = new Vector3(0, 0.5f, 0);
        map.Add<GridGenerator>("snowPrefab", snowPrefab, "width", Width, "height", Height);
        var config = ScriptableObject.CreateInstance<MapConfigSO>();
        config.units = MatchUnits.Units();
        map.Add<NetMapController>("mapConfig", config, "blockManager", blockManager, "randomizeMap", false);
        SceneKit.Tiles(map.transform, Width, Height, snowMaterial, true);
    }

    private static GameObject PlayerPrefab(ColorConfigSO colors)
    {
        var player = SceneKit.Prefab("Player", "Player", 10);
        var body = SceneKit.Obj("Body", player.transform);
        body.Add<Rigidbody>("isKinematic", true);
        body.Add<Animator>();
        body.Add<Renderer>();
        var ui = SceneKit.Obj("InteractUI", player.transform, new Vector3(0, 2.2f, 0));
        var interactUI = ui.Add<InteractUI>("fill", ui.Add<Image>());
        // The prompt starts hidden.
        ui.SetActive(false);
        // The muzzle sits 0.6 ahead of the player at height 1.
        var muzzle = SceneKit.Obj("Muzzle", player.transform, new Vector3(0, 1, 0.6f));

        player.Add<NetworkObject>();
        player.Add<CharacterController>("center", new Vector3(0, 1, 0));
        player.Add<PlayerInput>();
        player.Add<Animations>();
        player.Add<PlayerController>();
        player.Add<NetInteract>("interactUI", interactUI, "highlightMaterial", Mat("Highlight"), "defaultMaterial", Mat("Snow"));
        player.Add<AbilityShoot>("projectilePrefab", ProjectilePrefab(), "spawnPoint", muzzle.transform);
        player.Add<PlayerColor>("colorConfig", colors);
        return player;
    }

    private static Projectile ProjectilePrefab()
    {
        var projectile = SceneKit.Prefab("Projectile");
        // A trigger, so hits arrive through Projectile.OnTriggerEnter.
        projectile.Add<SphereCollider>("isTrigger", true, "radius", 0.2f);
        // Without gravity the shot keeps the straight velocity Launch gives it: 10 units a second,
        // for up to 3 seconds.
        projectile.Add<Rigidbody>("useGravity", false);
        return projectile.Add<Projectile>("speed", 10f, "lifetime", 3f);
    }

    /// <summary>
    /// Each call makes a new material, so two materials with the same name are never the same
    /// instance.
    /// </summary>
    public static Material Mat(string name) => new Material { name = name };
}
