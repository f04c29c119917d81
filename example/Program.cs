using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The start: does the engine's part only. Builds the named scene, then reads an input script (the keyboard and
/// mouse), one command a line, steps frames and lets the game print its log.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "empty";
        if (!Scenes.Build(scene))
        {
            Console.Error.WriteLine("Unknown scene: " + scene + ". Scenes: " + string.Join(", ", Scenes.Names));
            return 2;
        }
        Console.WriteLine("Scene " + scene + " loaded.");
        if (!Console.IsInputRedirected)
        {
            Engine.Run(1);
            return 0;
        }
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            Execute(line);
        }
        return 0;
    }

    /// <summary>One command: click NAME, press ACTION, hold ACTION SECONDS, move X Y SECONDS, wait SECONDS, look.</summary>
    public static void Execute(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            case "click":
                Engine.Click(string.Join(" ", words, 1, words.Length - 1));
                // The click is seen in the next frame; the one after shows its result.
                Engine.Run(2 * Engine.FrameTime);
                break;
            case "press":
                InputActionAsset.Get(words[1]).Press();
                Engine.Step();
                InputActionAsset.Get(words[1]).Release();
                break;
            case "hold":
                InputActionAsset.Get(words[1]).Press();
                Engine.Run(F(2));
                InputActionAsset.Get(words[1]).Release();
                break;
            case "move":
                InputActionAsset.Get("Move").SetValue(new Vector2(F(1), F(2)));
                Engine.Run(F(3));
                InputActionAsset.Get("Move").SetValue(Vector2.zero);
                break;
            case "wait":
                Engine.Run(F(1));
                break;
            case "look":
                Engine.Look();
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
    }
}
