/*
 * Builds the solo scene entirely in code: the network objects, a ground, the A* object, spawn
 * points, the player with its following camera, one zombie, one knight, a bot and a networked map,
 * then the menu. The order of calls matters: the BlockManager is made first because the zombie,
 * the bot and the map all take it, and the spawn points exist before the player and the bot are
 * placed on them. Body fills a one-slot array with the character's SkinnedMeshRenderer, so the
 * caller can hand that renderer on to PlayerEmotions, Zombie or Knight.
 */
using System.Collections.Generic;
using Pathfinding;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The solo scene: a camera following the player (PlayerController3D with a melee swing), a Zombie and a Knight
/// near it, a digging Bot, and a map that hides zombies, plants and mushrooms; started with Host for the map.
/// </summary>
public static class SoloScene
{
    /// <summary>
    /// Grid size shared by GridGenerator and SceneKit.Tiles so both lay out the same 6 by 3 cells;
    /// with a cell size of 1 the tiles' local x runs from -2.5 to 2.5 and z from -1 to 1 around the
    /// map's centre.
    /// </summary>
    public const int Width = 6;
    public const int Height = 3;
    public static readonly Vector3 MapCenter = new Vector3(5, 0, 4);

    public static void Build()
    {
        // NetworkManager, NetManager and UnityTransport share one object.
        var network = SceneKit.Obj("NetworkManager");
        network.Add<NetworkManager>();
        network.Add<NetManager>();
        network.Add<UnityTransport>();
        // A box one unit tall centred at y = -0.5, so its top face is at y = 0 where the
        // characters stand.
        var ground = SceneKit.Obj("Ground", null, new Vector3(0, -0.5f, 0));
        ground.Add<BoxCollider>("size", new Vector3(40, 1, 40));
        // AstarPath sits on the same object as the BlockManager.
        var blocks = SceneKit.Obj("A*").Add<BlockManager>();
        blocks.gameObject.Add<AstarPath>();

        var spawns = SceneKit.Obj("SpawnManager");
        var playerSpawn = SceneKit.Obj("PlayerSpawn", spawns.transform, new Vector3(-8, 0, -3)).transform;
        var botSpawn = SceneKit.Obj("BotSpawn", spawns.transform, new Vector3(4.5f, 0, 0)).transform;
        // Index 0 is the player's point and index 1 the bot's, matching the bot's PlayerNum of 1
        // when spawn points are looked up by player number.
        spawns.Add<SpawnManager>("spawnPoints", new[] { playerSpawn, botSpawn });

        var player = Player(playerSpawn);
        var camera = SceneKit.Obj("Main Camera", null, new Vector3(-8, 8, -12), "MainCamera");
        camera.transform.rotation = Quaternion.Euler(40, 0, 0);
        camera.Add<Camera>();
        // The camera needs the player's transform, so the player is built first.
        camera.Add<PlayerCamera>("target", player.transform);

        // The scene zombie gets the real BlockManager; the map's zombie prefab gets null.
        Zombie(SceneKit.Obj("Zombie", null, new Vector3(-3, 0, -3), "Enemy", 10), blocks);
        Knight(new Vector3(-8, 0, 6));
        Bot(botSpawn, blocks);
        Map(blocks);
        SoloMenu.Build();
    }

    /// <summary>A character's root: solid body, a first child "Body" (renderers, ragdoll) and Animations.</summary>
    private static GameObject Body(GameObject root, SkinnedMeshRenderer[] skins = null)
    {
        // The controller's centre is raised one unit so its capsule stands on the root's position
        // instead of being centred on it.
        root.Add<CharacterController>("center", new Vector3(0, 1, 0));
        var body = SceneKit.Obj("Body", root.transform);
        body.Add<Rigidbody>("isKinematic", true);
        body.Add<Animator>();
        var skin = body.Add<SkinnedMeshRenderer>();
        // Bot passes no array; other callers pass one of length 1 and read slot 0 back.
        if (skins != null)
        {
            skins[0] = skin;
        }
        return body;
    }

    private static GameObject Player(Transform spawn)
    {
        var player = SceneKit.Obj("Player", null, spawn.position, "Player", 10);
        var skins = new SkinnedMeshRenderer[1];
        Body(player, skins);
        player.Add<PlayerInput>();
        player.Add<Animations>();
        player.Add<AbilityMelee>();
        // skins[0] was filled by Body just above, so this must come after it.
        player.Add<PlayerEmotions>("meshRenderer", skins[0], "normal", MatchScene.Mat("Normal"), "scared", MatchScene.Mat("Scared"));
        player.Add<PlayerController3D>("respawnPoint", spawn);
        return player;
    }

    /// <summary>A zombie (scene object or prefab): wakes, chases, catches; its fake head flies off when it dies.</summary>
    public static GameObject Zombie(GameObject zombie, BlockManager blocks)
    {
        var skins = new SkinnedMeshRenderer[1];
        // The ragdoll's body collider: its collision when the dead body lands sinks the zombie.
        Body(zombie, skins).Add<ColissionCollector>().gameObject.Add<BoxCollider>("center", new Vector3(0, 1, 0), "size", new Vector3(0.6f, 2, 0.6f));
        // Both the IK target and the head start at 1.8 units, the top of the two-unit-tall body
        // collider.
        var headIK = SceneKit.Obj("HeadIK", zombie.transform, new Vector3(0, 1.8f, 0));
        var head = SceneKit.Obj("Head", zombie.transform, new Vector3(0, 1.8f, 0));
        head.Add<BoxCollider>("size", Vector3.one * 0.3f);
        head.Add<SphereCollider>("isTrigger", true, "radius", 0.6f);
        head.Add<Rigidbody>("isKinematic", true);
        var zombieHead = head.Add<ZombieHead>();
        // The head object, with its solid box, its 0.6-radius trigger and its kinematic body, is
        // built inactive.
        head.SetActive(false);
        // Enemy returns the zombie itself, so Animations lands on the root with the head IK target
        // and the ZombieHead.
        Enemy(zombie, 0.8f).Add<Animations>("headIK", headIK, "headFake", zombieHead);
        // For the map's zombie prefab blocks is null, so its blocker has no manager set here.
        zombie.Add<SingleNodeBlocker>("manager", blocks);
        zombie.Add<Blocker>();
        zombie.Add<Zombie>("renderers", skins, "matNormal", MatchScene.Mat("Zombie"), "matHitted", MatchScene.Mat("Hitted"));
        return zombie;
    }

    private static GameObject Enemy(GameObject enemy, float speed)
    {
        // Each enemy gets a solid 1 by 2 by 1 box, a 0.7-radius trigger sphere raised one unit,
        // and an AIPath capped at the given speed: 0.8 for the zombie, 1.2 for the knight.
        enemy.Add<BoxCollider>("center", new Vector3(0, 1, 0), "size", new Vector3(1, 2, 1));
        enemy.Add<SphereCollider>("isTrigger", true, "center", new Vector3(0, 1, 0), "radius", 0.7f);
        enemy.Add<AIPath>("maxSpeed", speed);
        return enemy;
    }

    private static void Knight(Vector3 position)
    {
        var knight = SceneKit.Obj("Knight", null, position, "Enemy", 10);
        var skins = new SkinnedMeshRenderer[1];
        Body(knight, skins);
        // The knight's Animations gets no head IK and no fake head.
        Enemy(knight, 1.2f).Add<Animations>();
        knight.Add<Knight>("renderers", skins, "matNormal", MatchScene.Mat("Knight"), "matHitted", MatchScene.Mat("Hitted"));
    }

    private static void Bot(Transform spawn, BlockManager blocks)
    {
        var bot = SceneKit.Obj("Bot", null, spawn.position, "Player", 10);
        Body(bot);
        // On Ignore Raycast, so sight rays reach the bot itself.
        var trigger = SceneKit.Obj("Trigger", bot.transform, default, null, 2);
        trigger.Add<SphereCollider>("isTrigger", true, "center", new Vector3(0, 1, 0), "radius", 0.6f);
        trigger.Add<TriggerCollector>();
        var ui = SceneKit.Obj("InteractUI", bot.transform, new Vector3(0, 2.2f, 0));
        // The Image is added on the same object and passed in as the bar's fill; the bar floats
        // 2.2 units above the bot.
        var interactUI = ui.Add<InteractUI>("fill", ui.Add<Image>());
        // Hidden until InteractUI.Show is called.
        ui.SetActive(false);
        bot.Add<AIPath>("maxSpeed", 2f);
        bot.Add<Animations>();
        bot.Add<Finder>();
        bot.Add<BotInteract>("interactUI", interactUI, "highlightMaterial", MatchScene.Mat("Highlight"), "defaultMaterial", MatchScene.Mat("Snow"));
        // Kept so the bot's own blocker can be listed among its obstacles.
        var blocker = bot.Add<SingleNodeBlocker>("manager", blocks);
        bot.Add<Blocker>();
        // PlayerNum 1 matches spawnPoints[1]; enemies starts as an empty list.
        bot.Add<Bot>("PlayerNum", 1, "respawnPoint", spawn, "blockManager", blocks,
            "obstacles", new List<SingleNodeBlocker> { blocker }, "enemies", new List<GameObject>());
    }

    private static void Map(BlockManager blocks)
    {
        var snow = MatchScene.Mat("Snow");
        var map = SceneKit.Obj("Map", null, MapCenter);
        map.Add<NetworkObject>();
        // The prefab's local y of 0.5 is copied by GridGenerator onto every tile.
        var snowPrefab = SceneKit.Prefab("Snow", "Snow", 6);
        snowPrefab.transform.localPosition = new Vector3(0, 0.5f, 0);
        map.Add<GridGenerator>("snowPrefab", snowPrefab, "width", Width, "height", Height);
        var config = ScriptableObject.CreateInstance<MapConfigSO>();
        // Two of each unit type, six units in all, for the 18 cells of a 6 by 3 grid.
        config.units = new[]
        {
            new MapConfigSO.Unit { type = UnitType.PlantShooter, count = 2, prefab = Plant() },
            new MapConfigSO.Unit { type = UnitType.Zombie, count = 2, prefab = Zombie(Unit("Zombie"), null) },
            new MapConfigSO.Unit { type = UnitType.PlantExplosion, count = 2, prefab = Mushroom() },
        };
        // With randomizeMap false the map is given a fixed layout instead of a random one.
        map.Add<NetMapController>("mapConfig", config, "blockManager", blocks, "randomizeMap", false);
        SceneKit.Tiles(map.transform, Width, Height, snow, false);
    }

    private static GameObject Unit(string name)
    {
        // Every map unit is a prefab carrying a NetworkObject.
        var unit = SceneKit.Prefab(name, "Enemy", 10);
        unit.Add<NetworkObject>();
        return unit;
    }

    /// <summary>A plant that shoots four projectiles, one each way, at the height of a character's middle.</summary>
    private static GameObject Plant()
    {
        var plant = Unit("Plant");
        plant.Add<BoxCollider>("center", new Vector3(0, 0.5f, 0));
        var projectiles = new Projectile[4];
        // Four shots turned 0, 90, 180 and 270 degrees about y, one per direction.
        for (int i = 0; i < 4; i++)
        {
            var shot = SceneKit.Obj("Projectile", plant.transform, new Vector3(0, 1, 0));
            shot.transform.rotation = Quaternion.Euler(0, 90 * i, 0);
            shot.Add<SphereCollider>("isTrigger", true, "radius", 0.2f);
            // No gravity, so a launched shot keeps a straight line; at speed 6 and lifetime 2 it
            // covers 12 units before it is destroyed.
            shot.Add<Rigidbody>("useGravity", false);
            projectiles[i] = shot.Add<Projectile>("speed", 6f, "lifetime", 2f);
            // Kept inactive until Projectile.Launch unparents and activates it.
            shot.SetActive(false);
        }
        plant.Add<Plant>("projectiles", projectiles);
        return plant;
    }

    private static GameObject Mushroom()
    {
        var mushroom = Unit("Mushroom");
        mushroom.Add<BoxCollider>("center", new Vector3(0, 0.5f, 0));
        SceneKit.Obj("Cap", mushroom.transform).Add<Renderer>();
        var burst = SceneKit.Obj("Burst", mushroom.transform);
        // The burst object starts inactive.
        burst.SetActive(false);
        mushroom.Add<Mushroom>("pfx", burst, "size", 1.5f);
        return mushroom;
    }
}
