// Does Godot's part for the game: registers the scenes, starts the main scene res://menu.tscn and runs frames on
// commands typed one a line (see README.md). Prints each scene change, what the game prints, and quit.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using GameJam2026.scripts.player;
using GameJam2026.scripts.scenes;
using Godot;

namespace GameJam2026.Host;

public static class Program
{
    /// <summary>
    /// Set only by Start; Run, Wait and Frame all read it, so Start has to come before any command.
    /// </summary>
    public static SceneTree Tree { get; private set; }
    /// <summary>
    /// The scene last printed; Frame compares the current scene against it so that each change
    /// prints once.
    /// </summary>
    private static Node _shown;

    public static void Main()
    {
        Start();
        string line;
        // Stops at end of input, when ReadLine gives null, or as soon as a command reports that
        // the game has quit.
        while ((line = Console.ReadLine()) != null && !Run(line)) { }
        Console.WriteLine("quit");
    }

    public static void Start()
    {
        Scenes.Register();
        Tree = new SceneTree();
        Tree.ChangeSceneToFile("res://menu.tscn");
        // ChangeSceneToFile only queues the scene; this first frame adds the menu to the root
        // before any command runs.
        Frame();
    }

    /// <summary>Carries out one command; true once the game has quit.</summary>
    public static bool Run(string line)
    {
        // Anything after # is dropped, so "press Start # begin" gives the words press and Start.
        var words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return false;
        // A command counts as a press only when its last word is "down"; for example, "key J down"
        // presses and "key J up" releases.
        var down = words[^1] == "down";
        switch (words[0])
        {
            // FindChild searches the whole tree by exact node name, and the cast needs a button
            // there.
            case "press": ((BaseButton)Tree.Root.FindChild(words[1])).EmitSignalPressed(); break;
            // Numbers are parsed with the invariant culture, so "0.5" reads the same on any system
            // locale.
            case "set": ((Godot.Range)Tree.Root.FindChild(words[1])).SetValue(Number(words[2])); break;
            case "action" when down: Input.ActionPress(words[1]); break;
            case "action": Input.ActionRelease(words[1]); break;
            case "key": Input.ParseInputEvent(new InputEventKey { PhysicalKeycode = Enum.Parse<Key>(words[1]), Pressed = down }); break;
            case "mouse":
                // The mouse is moved before the event is sent, so handlers that read the mouse
                // position see the new point; "mouse 300 200 click down" presses the left button
                // there.
                DisplayServer.WarpMouse(new Vector2I((int)Number(words[1]), (int)Number(words[2])));
                Input.ParseInputEvent(words[3] == "move" ? new InputEventMouseMotion() : new InputEventMouseButton { ButtonIndex = MouseButton.Left, Pressed = down });
                break;
            // The window id comes before the mode, as in "mode 0 Fullscreen".
            case "mode": DisplayServer.WindowSetMode(Enum.Parse<DisplayServer.WindowMode>(words[2]), int.Parse(words[1])); break;
            // Wait runs its own frames and returns their result, so it skips the single frame
            // below.
            case "wait": return Wait(Number(words[1]));
            case "tree": Print(Tree.Root, ""); return false;
            default: Console.WriteLine($"unknown command: {words[0]}"); return false;
        }
        // Every other input command is followed by one frame, so that the game sees it.
        return Frame();
    }

    /// <summary>Frames of 1/60 s, paced to the wall clock, as the game's timers read it.</summary>
    public static bool Wait(double seconds)
    {
        var clock = Stopwatch.StartNew();
        // Rounds to whole frames: wait 0.5 runs 30 frames, and wait 0.005 runs none.
        for (var frame = 1; frame <= Math.Round(seconds * 60); frame++)
        {
            if (Frame()) return true;
            // Frame n is due n/60 s after the start. The loop sleeps only while it is ahead, so
            // slow frames are made up by skipping sleeps.
            var ahead = TimeSpan.FromSeconds(frame / 60.0) - clock.Elapsed;
            if (ahead > TimeSpan.Zero) Thread.Sleep(ahead);
        }
        return false;
    }

    private static bool Frame()
    {
        // The delta is a fixed 1/60 s, whatever the real time between calls.
        var quit = Tree.Iteration(1 / 60.0);
        if (Tree.CurrentScene != _shown)
        {
            _shown = Tree.CurrentScene;
            var level = (_shown as SceneManager)?.Level?.ResourcePath;
            Console.WriteLine($"scene: {_shown.Name}{(level == null ? "" : " " + level)}");
        }
        return quit;
    }

    private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

    private static void Print(Node node, string indent)
    {
        // A node with no name is listed under its type name.
        Console.WriteLine($"{indent}{node.Name ?? node.GetType().Name} ({node.GetType().Name}){Describe(node)}");
        foreach (var child in node.GetChildren()) Print(child, indent + "  ");
    }

    /// <summary>What a person would see of the node.</summary>
    private static string Describe(Node node) => node switch
    {
        Window window => $" id {window.GetWindowId()} at {window.Position} size {window.Size} {DisplayServer.WindowGetMode(window.GetWindowId())}" +
                         (window.HasFocus() ? " focused" : ""),
        PhysicsPlayer player => $" at {player.GlobalPosition} velocity {player.Velocity} floor {player.IsOnFloor()} mask {player.CollisionMask}",
        CanvasGroup { Material: ShaderMaterial shader } => $" rect {shader.GetShaderParameter("rect_min")} to {shader.GetShaderParameter("rect_max")}",
        Node2D node2D => $" at {node2D.GlobalPosition}" + (node2D.RotationDegrees == 0 ? "" : $" rotation {node2D.RotationDegrees}"),
        Label label => $" text \"{label.Text?.Replace("\n", " / ")}\"",
        Godot.Range range => $" value {range.Value}",
        ColorRect rect => $" color {rect.Color} modulate {rect.Modulate}",
        _ => ""
    };
}
