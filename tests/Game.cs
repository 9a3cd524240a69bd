using System;
using System.IO;
using System.Linq;
using GameJam2026.Host;
using GameJam2026.scripts.player;
using Godot;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameJam2026.Tests;

/// <summary>Starts the host afresh in a folder of its own, so config.bin is written there.</summary>
public abstract class Game
{
    /// <summary>What the game and the host print.</summary>
    protected readonly StringWriter Output = new();

    protected Game()
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("game").FullName);
        Console.SetOut(Output);
        Program.Start();
    }

    protected static void Run(params string[] lines)
    {
        foreach (var line in lines) Program.Run(line);
    }

    protected static Node Scene => Program.Tree.CurrentScene;

    protected static PhysicsPlayer Player => All<PhysicsPlayer>().Single();

    protected static bool Playing(string sound) =>
        Player.GetChildren().OfType<AudioStreamPlayer>().Single(player => player.Stream.ResourcePath.EndsWith(sound)).Playing;

    /// <summary>Runs frames until done is true, for at most 10 s.</summary>
    protected static void WaitUntil(Func<bool> done)
    {
        for (var frame = 0; frame < 600 && !done(); frame++) Program.Wait(1 / 60.0);
    }

    protected static T Find<T>(string name) where T : Node => (T)Program.Tree.Root.FindChild(name);

    protected static T[] All<T>() where T : Node => Nodes(Program.Tree.Root).OfType<T>().ToArray();

    private static Node[] Nodes(Node node) => node.GetChildren().SelectMany(child => Nodes(child).Prepend(child)).ToArray();
}
