using System.Collections.Generic;
using Pathfinding;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The match's bots (BotController) and flags (NetFlagController).</summary>
public static class MatchBots
{
    public const int BotCount = 1;

    /// <summary>Where the scene puts the flags: in the open first row, east of the player's spawn point.</summary>
    public static readonly Vector3[] FlagPlaces = { new Vector3(1.5f, 0.5f, -3.5f), new Vector3(0.5f, 0.5f, -3.5f) };

    /// <summary>The bots and flags, in the players' colours: the one config the player prefab uses.</summary>
    public static void Build(ColorConfigSO colors)
    {
        var bots = SceneKit.Obj("BotController");
        bots.Add<NetworkObject>();
        bots.Add<BotController>("botPrefab", BotPrefab(colors), "botCount", BotCount);

        var flags = new List<MapFlag>();
        for (int i = 0; i < FlagPlaces.Length; i++)
        {
            var flag = SceneKit.Obj("Flag" + i, null, FlagPlaces[i]);
            flag.Add<NetworkObject>();
            flag.Add<BoxCollider>("isTrigger", true, "size", new Vector3(0.6f, 1, 0.6f));
            SceneKit.Obj("Cloth", flag.transform, new Vector3(0, 1, 0)).Add<Renderer>("m_Material", MatchScene.Mat("Flag"));
            flags.Add(flag.Add<MapFlag>("flagIndex", i));
        }
        var controller = SceneKit.Obj("FlagController");
        controller.Add<NetworkObject>();
        controller.Add<NetFlagController>("mapController", Object.FindObjectsByType<NetMapController>(FindObjectsSortMode.None)[0], "colorConfig", colors, "flags", flags);
    }

    /// <summary>A bot: its body (child 0) with the animator and a ragdoll, its dig bar, and a trigger that feels what touches it.</summary>
    private static GameObject BotPrefab(ColorConfigSO colors)
    {
        var bot = SceneKit.Prefab("Bot", "Player", 10);
        var body = SceneKit.Obj("Body", bot.transform);
        body.Add<Animator>();
        body.Add<Renderer>();
        SceneKit.Obj("Ragdoll", body.transform, new Vector3(0, 1, 0)).Add<Rigidbody>("isKinematic", true);
        var ui = SceneKit.Obj("InteractUI", bot.transform, new Vector3(0, 2.2f, 0));
        var interactUI = ui.Add<InteractUI>("fill", ui.Add<Image>());
        ui.SetActive(false);
        var trigger = SceneKit.Obj("Trigger", bot.transform);
        trigger.Add<BoxCollider>("isTrigger", true, "center", new Vector3(0, 1, 0), "size", new Vector3(0.9f, 2, 0.9f));
        trigger.Add<TriggerCollector>();

        bot.Add<NetworkObject>();
        bot.Add<CharacterController>("center", new Vector3(0, 1, 0));
        bot.Add<AIPath>("maxSpeed", 2f);
        bot.Add<Animations>();
        bot.Add<Finder>();
        bot.Add<NetBot>("obstacles", new List<SingleNodeBlocker>());
        bot.Add<NetBotInteract>("interactUI", interactUI, "highlightMaterial", MatchScene.Mat("Highlight"), "defaultMaterial", MatchScene.Mat("Snow"));
        bot.Add<PlayerColor>("colorConfig", colors);
        return bot;
    }
}
