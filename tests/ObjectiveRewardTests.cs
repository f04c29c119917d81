using UnityEngine;
using Xunit;

public class ObjectiveRewardTests
{
    [Fact]
    public void AddObjectiveAndAddModifierReturnTheTotalReward()
    {
        Engine.Reset();
        ObjectivesSO objectivesData = ScriptableObject.CreateInstance<ObjectivesSO>();
        objectivesData.countMultiplier = 0.5f;
        objectivesData.objectives.Add(new Objective { type = ObjectiveType.Delivery, title = "Delivery", reward = 10 });
        objectivesData.objectives.Add(new Objective { type = ObjectiveType.BreakAllBoxes, title = "Boxes", reward = 20 });
        ObjectivesSO modifiersData = ScriptableObject.CreateInstance<ObjectivesSO>();
        modifiersData.objectives.Add(new Objective { type = ObjectiveType.ModSound, title = "Sound", reward = 7 });

        ObjectiveController controller = new GameObject("Objectives").AddComponent<ObjectiveController>();
        controller.objectivesData = objectivesData;
        controller.modifiersData = modifiersData;

        // 10, then 10 * (1 + 0.5) + 20 = 35; the modifier adds its 7 flat, unscaled.
        Assert.Equal(10, controller.AddObjective(ObjectiveType.Delivery, true));
        Assert.Equal(35, controller.AddObjective(ObjectiveType.BreakAllBoxes, true));
        Assert.Equal(42, controller.AddModifier(ObjectiveType.ModSound, true));
        Assert.Equal(27, controller.AddObjective(ObjectiveType.Delivery, false));
        Assert.Equal(20, controller.AddModifier(ObjectiveType.ModSound, false));
    }
}
