using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The scenes the start can build, by name, as a scene file and its prefabs would hold them.</summary>
public static class Scenes
{
    private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>
    {
        ["empty"] = () => { },
        ["match"] = MatchScene.Build,
        ["solo"] = SoloScene.Build,
        ["football"] = RoundsScene.Football, ["mines"] = RoundsScene.Mines, ["bricks"] = RoundsScene.Bricks, ["reveal"] = RoundsScene.Reveal,
    };

    public static IEnumerable<string> Names => s_Scenes.Keys;

    public static bool Build(string name)
    {
        if (!s_Scenes.TryGetValue(name, out var build))
        {
            return false;
        }
        Engine.Reset();
        // Every start of a scene draws the same random numbers.
        UnityEngine.Random.InitState(1);
        Engine.Load(build);
        // The scene's first frame: Start runs everywhere.
        Engine.Step();
        return true;
    }
}
