// Builds in C# the node trees that Godot would load from the game's scenes (.tscn), from the game's own classes
// with their [Export] fields set, and takes over the res:// paths that the code loads.
using System;
using GameJam2026.scripts.config;
using GameJam2026.scripts.menu;
using GameJam2026.scripts.scenes;
using GameJam2026.scripts.utils;
using GameJam2026.scripts.windows;
using Godot;

namespace GameJam2026.Host;

public static class Scenes
{
    public static void Register()
    {
        Take("res://menu.tscn", () => With(new MenuController { Name = "menu" },
            ("_startGame", new Button { Name = "Start" }), ("_options", new Button { Name = "Options" }),
            ("_exit", new Button { Name = "Exit" })));
        Take("res://options.tscn", () => With(new ConfigurationManager { Name = "options" },
            ("_return", new Button { Name = "Return" }), ("_resetToDefault", new Button { Name = "ResetToDefault" }),
            ("_MASTER", new Slider { Name = "Master" }), ("_SFX", new Slider { Name = "SFX" }),
            ("_music", new Slider { Name = "Music" }), ("_tint", new Slider { Name = "Tint" })));
        Take("res://pause.tscn", () => With(new PauseMenu { Name = "pause" },
            ("reset", new Button { Name = "Reset" }), ("exit", new Button { Name = "Exit" })));
        Take("res://nextscene.tscn", () => With(new NextScene { Name = "nextscene" }, ("Label", new Label { Name = "Label" })));
        var win = new PackedScene { Build = WinScreen };
        var level6 = Take("res://scenes/Level6.tscn", () => Level(6, win, false));
        var level1 = Take("res://scenes/Level1.tscn", () => Level(1, level6, true));
        Take("res://game.tscn", () =>
        {
            var manager = new SceneManager { Name = "game", Level = level1 };
            manager.Windows = new WindowOrchestrator { Name = "windows", SceneManager = manager };
            manager.AddChild(manager.Windows);
            return manager;
        });
    }

    private static PackedScene Take(string path, Func<Node> build)
    {
        var scene = new PackedScene { Build = build };
        scene.TakeOverPath(path);
        return scene;
    }

    /// <summary>Adds each node as a child and sets the export field of that name to it.</summary>
    private static Node With(Node root, params (string field, Node node)[] exports)
    {
        foreach (var (field, node) in exports)
        {
            root.AddChild(node);
            root.Set(field, node);
        }
        return root;
    }

    private static Node2D Box<T>(string name, float x, float y, float width, float height) where T : Node2D, new()
    {
        var box = new T { Name = name, Position = new Vector2(x, y) };
        box.AddChild(new CollisionShape2D { Position = new Vector2(width, height) / 2, Shape = new RectangleShape2D { Size = new Vector2(width, height) } });
        return box;
    }

    private static ReferenceRect Rect(float x, float y) => new() { Position = new Vector2(x, y), Size = new Vector2(1000, 700) };

    /// <summary>
    /// A 2000x1400 level: a floor at y 1000, a red 80x20 platform centred on (600, 800) under the spawn point, a kill area
    /// on the floor to the right, the victory box on the floor to the left, and default windows for red and green.
    /// </summary>
    private static Node Level(int number, PackedScene next, bool nextIsLevel)
    {
        var platform = new FragmentedCollider { Name = "RedPlatform", Position = new Vector2(600, 800) };
        var area = new CollisionShape2D { Shape = new RectangleShape2D { Size = new Vector2(80, 20) } };
        platform.AddChild(area);
        platform.Set("_area", area);
        platform.Set("_layer", 2);
        var template = With(new SceneTemplate { Name = $"Level{number}" },
            ("_allNodes", new Node2D { Name = "All" }), ("_redNodes", new Node2D { Name = "Red" }),
            ("_greenNodes", new Node2D { Name = "Green" }), ("_blueNodes", new Node2D { Name = "Blue" }),
            ("_killNodes", new Node2D { Name = "Kill" }), ("Bounds", new ReferenceRect { Size = new Vector2(2000, 1400) }),
            ("VictoryBox", Box<Area2D>("Victory", 100, 850, 100, 150)), ("Spawnpoint", new Node2D { Position = new Vector2(640, 700) }),
            ("RedDefault", Rect(100, 400)), ("GreenDefault", Rect(1100, 0)));
        template.FindChild("All").AddChild(Box<StaticBody2D>("Floor", 0, 1000, 2000, 100));
        template.FindChild("Red").AddChild(platform);
        template.FindChild("Kill").AddChild(Box<Area2D>("Spikes", 1200, 900, 100, 100));
        template.Set("NextScene", next);
        template.Set("NextSceneIsLevel", nextIsLevel);
        template.Set("LevelNumber", number);
        return template;
    }

    private static Node WinScreen()
    {
        var confetti = With(new SpinningConfetti { Name = "Confetti" }, ("btn", new Button { Name = "Next" }));
        confetti.Set("InitialRotation", 15);
        var screen = new Node2D { Name = "win" };
        screen.AddChild(confetti);
        screen.AddChild(new ResetToStart { Name = "Menu" });
        return screen;
    }
}
