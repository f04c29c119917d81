using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The solo scene's menu: UIMenu with its background, coins and soft counts, the preparation screen (a button for
/// each objective and modifier, the reward, Play), the shop, the pause menu and the results; an ObjectiveController
/// with the objectives' and the modifiers' data; the player's head slot; soft bonuses on the ground.
/// </summary>
public static class SoloMenu
{
    public static void Build()
    {
        // This takes only Player-tagged objects that have no slots yet, so a second Build adds no
        // second head. The bot is tagged Player too, so it also gets one.
        foreach (var character in GameObject.FindGameObjectsWithTag("Player").Where(p => p.GetComponent<PlayerSlots>() == null))
        {
            character.Add<PlayerSlots>("head", SceneKit.Obj("Head", character.transform, new Vector3(0, 2, 0)).transform);
        }

        // Each screen is a canvas of its own (a root object), so that the host's look shows which are on screen.
        var menu = SceneKit.Obj("Menu").transform;
        var background = SceneKit.Obj("Background");
        var results = SceneKit.Obj("Results");
        var uiResults = results.Add<UIResults>("resultsText", Text(results.transform, "ResultsText"),
            "rewardText", Text(results.transform, "ResultsReward"), "button", Button(results.transform, "Continue"));
        // The results screen starts hidden.
        results.SetActive(false);

        var objectives = Data("Objectives", 0.5f,
            Objective(ObjectiveType.Delivery, "Deliver the gift", 10, DeliveryPrefab()),
            Objective(ObjectiveType.BreakAllBoxes, "Break all boxes", 20, Prefab<ObjectiveDestroyBoxes>("BreakAllBoxes")),
            Objective(ObjectiveType.BasketHead, "Kick heads", 15, Prefab<ObjectiveKickHeads>("BasketHead", "count", 1)));
        // The one modifier has no prefab.
        var modifiers = Data("Modifiers", 0, Objective(ObjectiveType.ModSound, "No sound", 5, null));
        var controller = SceneKit.Obj("ObjectiveController").Add<ObjectiveController>("objectivesData", objectives,
            "modifiersData", modifiers, "objectivesRoot", SceneKit.Obj("ObjectiveItems").transform,
            "objectivePrefab", ItemPrefab(), "uiResults", uiResults);

        var preparation = SceneKit.Obj("Preparation");
        // An entry counts as a modifier when its type's numeric value is above 100.
        var entries = new[] { ObjectiveType.Delivery, ObjectiveType.BreakAllBoxes, ObjectiveType.BasketHead, ObjectiveType.ModSound }
            .Select(type => new UIPreparation.Entry { button = Button(preparation.transform, type.ToString()), type = type, modifier = (int)type > 100 })
            .ToArray();
        var uiPreparation = preparation.Add<UIPreparation>("objectiveController", controller, "entries", entries,
            "rewardText", Text(preparation.transform, "Reward"), "buttonPlay", Button(preparation.transform, "Play"));

        var shop = SceneKit.Obj("ShopScreen");
        var uiShop = shop.Add<UIShop>();
        uiShop.canvasGroup = shop.Add<CanvasGroup>();
        var buttonBack = Button(shop.transform, "Back");
        // The shop starts hidden, and so does the pause menu below.
        shop.SetActive(false);

        var pauseMenu = SceneKit.Obj("PauseMenu");
        var buttonExit = Button(pauseMenu.transform, "Exit");
        pauseMenu.SetActive(false);

        // Single() throws unless exactly one PlayerController3D exists, so the scene's player must
        // be built before this runs. The Shop button sits on the preparation screen.
        menu.gameObject.Add<UIMenu>("uiPreparation", uiPreparation, "coinsText", Text(menu, "Coins"), "softText", Text(menu, "Soft"),
            "uiShop", uiShop, "buttonShop", Button(preparation.transform, "Shop"), "background", background, "buttonBack", buttonBack,
            "pauseMenu", pauseMenu, "buttonPauseExit", buttonExit, "playerInput", Object.FindObjectsByType<PlayerController3D>(FindObjectsSortMode.None).Single().GetComponent<PlayerInput>());

        // Two soft bonuses, two and three units along -x from the player's spawn at (-8, 0, -3).
        foreach (var x in new[] { -10f, -11f })
        {
            Bonus(SceneKit.Obj("Soft", null, new Vector3(x, 0, -3)), UnitType.BonusSoft);
        }
    }

    private static ObjectivesSO Data(string name, float countMultiplier, params Objective[] objectives)
    {
        var data = ScriptableObject.CreateInstance<ObjectivesSO>();
        data.name = name;
        data.countMultiplier = countMultiplier;
        data.objectives.AddRange(objectives);
        return data;
    }

    private static Objective Objective(ObjectiveType type, string title, int reward, GameObject prefab) =>
        new Objective { type = type, title = title, reward = reward, prefab = prefab };

    /// <summary>
    /// Extra arguments go to Add as field name and value pairs, as in the other builders.
    /// </summary>
    private static GameObject Prefab<T>(string name, params object[] fields) where T : Component
    {
        var prefab = SceneKit.Prefab(name);
        prefab.Add<T>(fields);
        return prefab;
    }

    /// <summary>The Delivery objective: the gift to pick up and the target (map bonuses), and the gift carried on the head.</summary>
    private static GameObject DeliveryPrefab() => Prefab<ObjectiveDelivery>("Delivery",
        "objectivePrefab", Bonus(SceneKit.Prefab("Gift"), UnitType.BonusGift),
        "targetObjectivePrefab", Bonus(SceneKit.Prefab("GiftTarget"), UnitType.BonusGiftTarget),
        "giftPrefab", SceneKit.Prefab("CarriedGift"));

    private static GameObject Bonus(GameObject bonus, UnitType type)
    {
        // A trigger, so characters pass through the bonus; its center is raised half a unit.
        bonus.Add<BoxCollider>("isTrigger", true, "center", new Vector3(0, 0.5f, 0));
        bonus.Add<MapBonus>("bonusType", type);
        return bonus;
    }

    private static UIObjectiveItem ItemPrefab()
    {
        var item = SceneKit.Prefab("ObjectiveItem");
        return item.Add<UIObjectiveItem>("titleText", Text(item.transform, "Title"), "rewardText", Text(item.transform, "Reward"),
            "progressText", Text(item.transform, "Progress"));
    }

    private static TMP_Text Text(Transform parent, string name) => SceneKit.Obj(name, parent).Add<TMP_Text>();

    private static Button Button(Transform parent, string name) => SceneKit.Obj(name, parent).Add<Button>();
}
