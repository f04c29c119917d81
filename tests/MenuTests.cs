/*
 * Drives the solo scene's preparation menu, objectives, results, shop and pause screens by
 * clicking named buttons, then reads the outcome back by searching every live object for named
 * transforms and TMP texts. Play hosts, clicks each chosen objective or mod in order, then clicks
 * Play. KickHead is the shared way to complete the BasketHead objective, and the reward texts it
 * leads to depend on which choices are still selected when play starts.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The solo scene's menu and objectives, driven as the start drives them.</summary>
public class MenuTests
{
    /// <summary>
    /// The name-based helpers below scan every object of the type: Shown is true if any transform
    /// with that name exists anywhere, and Text takes the first match, throwing if none exists.
    /// </summary>
    private static T[] All<T>() where T : Object => Object.FindObjectsByType<T>(FindObjectsSortMode.None);
    private static PlayerController3D Player => All<PlayerController3D>().First();
    private static string Text(string name) => All<TMP_Text>().First(t => t.name == name).text;
    private static bool Shown(string name) => All<Transform>().Any(t => t.name == name);
    private static UIObjectiveItem Item => All<UIObjectiveItem>().First();

    private static void Host()
    {
        GameController.Mode = GameMode.None;
        Scenes.Build("solo");
        Program.Execute("click Host");
    }

    /// <summary>
    /// Choices are clicked in the given order, so a name given twice is clicked twice.
    /// </summary>
    private static void Play(params string[] choices)
    {
        Host();
        foreach (string choice in choices)
        {
            Program.Execute("click " + choice);
        }
        Program.Execute("click Play");
    }

    /// <summary>Kills the scene's zombie and walks the player into its head.</summary>
    private static void KickHead()
    {
        // The zombie is killed with a null argument and after one second its head is looked up.
        All<Zombie>().First().KillImmediately(null);
        Program.Execute("wait 1");
        var head = All<ZombieHead>().First().transform.position;
        // The player is put 1.5 units west of the head, on its z, then walks east for 0.4 s into
        // it.
        Player.transform.position = new Vector3(head.x - 1.5f, 0, head.z);
        Program.Execute("move 1 0 0.4");
    }

    [Fact]
    public void PreparationShowsRewardAndPlayStartsTheGame()
    {
        Host();
        Program.Execute("click Delivery");
        Program.Execute("click BreakAllBoxes");
        Program.Execute("click ModSound");
        // With Delivery, BreakAllBoxes and ModSound chosen, the preparation screen shows a reward
        // of 40.
        Assert.Equal("Reward: 40", Text("Reward"));
        // The player is moved to the origin first, so the final check shows that Play puts it back
        // at (-8, 0, -3).
        Player.transform.position = Vector3.zero;
        Program.Execute("click Play");
        Assert.False(Shown("Background") || Shown("Preparation"));
        // Three choices give three objective items, with one delivery and one box objective
        // created.
        Assert.Equal(3, All<UIObjectiveItem>().Length);
        Assert.Single(All<ObjectiveDelivery>());
        Assert.Single(All<ObjectiveDestroyBoxes>());
        Assert.Equal(new Vector3(-8, 0, -3), Player.transform.position);
    }

    [Fact]
    public void DeliveryIsCarriedAndDroppedOnDeath()
    {
        Play("Delivery");
        // The bot's deaths, before the pickup and while the player carries the gift, leave the gift alone.
        var bot = All<Bot>().First();
        bot.Kill();
        Engine.Step();
        var gift = All<MapBonus>().Single(b => b.name == "Gift(Clone)").transform.position;
        // The gift dropped by the bot's death lies on the x and z of one of the map's tiles.
        Assert.Contains(NetMapController.Instance.transform.Cast<Transform>(), t => t.position.x == gift.x && t.position.z == gift.z);
        Player.transform.position = gift;
        Engine.Step();
        // Stepping onto the gift puts one child under the player's head slot.
        Assert.Equal(1, Player.GetComponent<PlayerSlots>().head.childCount);
        var target = All<MapBonus>().Single(b => b.name == "GiftTarget(Clone)");
        Assert.NotEqual(gift, target.transform.position);
        bot.Kill();
        Assert.True(target.gameObject.activeSelf);
        // The player dies one unit east of where it picked the gift up; the gift lands there and
        // the target hides.
        Player.transform.position = gift + Vector3.right;
        Player.Kill();
        Engine.Step();
        Assert.False(target.gameObject.activeSelf);
        Assert.Equal(gift + Vector3.right, All<MapBonus>().Single(b => b.name == "Gift(Clone)").transform.position);
    }

    [Fact]
    public void DeliveryCompletesWhenTheCarriedGiftReachesTheTarget()
    {
        Play("Delivery");
        Player.transform.position = All<MapBonus>().Single(b => b.name == "Gift(Clone)").transform.position;
        Engine.Step();
        // Carrying the gift onto the target's position for one step completes the objective.
        Player.transform.position = All<MapBonus>().Single(b => b.name == "GiftTarget(Clone)").transform.position;
        Engine.Step();
        Assert.True(Item.IsCompleted);
    }

    [Fact]
    public void BreakAllBoxesShowsTheShareDugAndCompletesOnTheLast()
    {
        Play("BreakAllBoxes");
        Program.Execute("wait 1.2");
        // After 1.2 s the box objective shows 6% progress.
        Assert.Equal("6%", ((TMP_Text)SceneKit.Get(Item, "progressText")).text);
        // Every tile except sibling 8 is hidden directly, and the objective completes within the
        // next 3 s.
        foreach (Transform tile in NetMapController.Instance.transform.Cast<Transform>().Where(t => t.GetSiblingIndex() != 8))
        {
            tile.gameObject.SetActive(false);
        }
        Program.Execute("wait 3");
        Assert.True(Item.IsCompleted);
    }

    [Fact]
    public void KickedHeadCompletesKickHeads()
    {
        Play("BasketHead", "Delivery");
        KickHead();
        // The kick marks BasketHead done, but with Delivery still open the Results screen stays
        // hidden.
        Assert.Equal("Done", ((TMP_Text)SceneKit.Get(Item, "progressText")).text);
        Assert.False(Shown("Results"));
    }

    [Fact]
    public void ResultsPayTheRewardAndEndTheGame()
    {
        // Delivery's second click takes it out again.
        Play("Delivery", "BasketHead", "ModSound", "Delivery");
        KickHead();
        // With BasketHead and ModSound left selected, the results show a reward of 20 and the coin
        // count matches it.
        Assert.Equal(("Reward: 20", "x 20"), (Text("ResultsReward"), Text("Coins")));
        Program.Execute("click Continue");
        // Continue returns to the background and preparation screens and removes every objective
        // and its item.
        Assert.True(Shown("Background") && Shown("Preparation"));
        Assert.Empty(All<ObjectiveKickHeads>());
        Assert.Empty(All<UIObjectiveItem>());
    }

    [Fact]
    public void ShopZoomsInAndBackZoomsOut()
    {
        Host();
        Program.Execute("click Shop");
        Program.Execute("wait 0.3");
        var preparation = All<UIPreparation>().Single().transform;
        // After the 0.3 s zoom, the preparation screen is at half scale and the shop is at full
        // scale and fully opaque.
        Assert.Equal((0.5f, 1f, 1f), (preparation.localScale.x, All<UIShop>().Single().transform.localScale.x, All<UIShop>().Single().canvasGroup.alpha));
        Program.Execute("click Back");
        // Back starts the zoom out; the shop screen is still present until the next 0.3 s have
        // passed.
        Assert.True(Shown("ShopScreen"));
        Program.Execute("wait 0.3");
        Assert.False(Shown("ShopScreen"));
        Assert.Equal(1f, preparation.localScale.x);
    }

    [Fact]
    public void PauseStopsThePlayerAndExitIsAGameOver()
    {
        Host();
        Program.Execute("press Pause");
        // Pause has no effect on the preparation screen.
        Assert.False(Shown("PauseMenu"));
        Program.Execute("click BasketHead");
        Program.Execute("click Delivery");
        Program.Execute("click Play");
        KickHead();
        Program.Execute("press Pause");
        // Pausing during play sets the player's state to None.
        Assert.Equal(PlayerState.None, Player.State);
        Program.Execute("click Exit");
        // Exit counts as a game over: with only BasketHead done, the results still pay 15.
        Assert.Equal(("Reward: 15", "x 15"), (Text("ResultsReward"), Text("Coins")));
        Assert.False(Shown("PauseMenu"));
        // Closing the game sets the player back to Search and hides the pause menu.
        Assert.Equal(PlayerState.Search, Player.State);
    }

    [Fact]
    public void SoftBonusesCount()
    {
        Play();
        // Walking west for 1.6 s collects two soft bonuses.
        Program.Execute("move -1 0 1.6");
        Assert.Equal("x 2", Text("Soft"));
    }
}
