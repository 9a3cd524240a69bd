/*
 * Builds a playable copy of a level from the nodes wired into this template. Instantiate first
 * checks the required node references. It then copies the red, green and blue groups into separate
 * CanvasGroups, each with its own mask shader, and spawns the player. It connects the victory area
 * and each kill area to SceneManager.EndScene, passing true or false. Finally it scales and
 * centres the result on screen. CreateNextSceneLoader separately packages this template's
 * follow-up scene settings into a NextScene node.
 */
using Godot;
using GameJam2026.scripts.player;
using System;
using System.Runtime.CompilerServices;

namespace GameJam2026.scripts.scenes;

[GlobalClass]
public partial class SceneTemplate : Node2D
{
    #region nodes
    // Root nodes
    [ExportCategory("Nodes")]
    [Export] private Node2D _blueNodes;
    [Export] private Node2D _redNodes;
    [Export] private Node2D _greenNodes;
    [Export] private Node2D _allNodes;
    [Export] private Node2D _killNodes;

    /// <summary>
    /// Static, so the loader scene is loaded once and shared by every SceneTemplate.
    /// </summary>
    private static PackedScene _nextScenePacked = GD.Load<PackedScene>("res://nextscene.tscn");

    // Meta
    [ExportCategory("Meta")]
    [Export] public ReferenceRect Bounds;
    [Export] public Area2D VictoryBox;
    [Export] public PackedScene NextScene;
    [Export] public bool NextSceneIsLevel;
    [Export] public int LevelNumber;

    // default windows
    [ExportCategory("Default windows")]
    [Export] public ReferenceRect RedDefault;
    [Export] public ReferenceRect BlueDefault;
    [Export] public ReferenceRect GreenDefault;
    [Export] public Node2D Spawnpoint;

    #endregion
    #region calculated properties

    /// <summary>
    /// Fits Bounds inside the screen on its tighter axis, then shrinks to 98%. For example, a
    /// 1920x1080 screen and 1000x700 bounds give min(1.92, 1.543) * 0.98 ≈ 1.512.
    /// </summary>
    public float WorldScale => Mathf.Min(DisplayServer.ScreenGetSize().X / Bounds.Size.X, DisplayServer.ScreenGetSize().Y / Bounds.Size.Y)* 0.98F;

    /// <summary>
    /// Centres the scaled bounds. With the numbers above, X is (1920 - 1512) / 2 = 204 and Y is
    /// (1080 - 1058.4) / 2 = 10.8.
    /// </summary>
    public Vector2 SceneGlobalPos =>
        new((DisplayServer.ScreenGetSize().X - Bounds.Size.X * WorldScale) / 2,
                (DisplayServer.ScreenGetSize().Y - Bounds.Size.Y * WorldScale) / 2);
    #endregion

    #region constructors

    public SceneInstance Instantiate(SceneManager manager)
    {
        // These checks all run before any node is built, so a missing reference throws without
        // leaving a half-made instance.
        if (_redNodes == null)
        {
            throw new NullReferenceException("red nodes not set!");
        }
        if (_greenNodes == null)
        {
            throw new NullReferenceException("green nodes not set!");
        }
        if (_blueNodes == null)
        {
            throw new NullReferenceException("blue nodes not set!");
        }
        if (_allNodes == null)
        {
            throw new NullReferenceException("all nodes reference not set!");
        }

        if (_killNodes == null){
            throw new NullReferenceException("kill nodes not set");
        }

        // Each colour channel gets its own ShaderMaterial so its mask rectangle can be changed
        // independently. The materials are handed to the SceneInstance for that purpose.
        var redShader = new ShaderMaterial()
        {
            Shader = GD.Load<Shader>("res://shaders/mask.gdshader")
        };
        redShader.SetShaderParameter("rect_min", new Vector2(0f, 0f));
        redShader.SetShaderParameter("rect_max", new Vector2(1000f, 700f));

        var redChannel = new CanvasGroup
        {
            Material = redShader
        };
        // Flag value 15 copies signals, groups, scripts and instancing. The template's own nodes
        // stay untouched and can be instantiated again.
        redChannel.AddChild(_redNodes.Duplicate(15));

        var greenShader = new ShaderMaterial()
        {
            Shader = GD.Load<Shader>("res://shaders/mask.gdshader")
        };
        greenShader.SetShaderParameter("rect_min", new Vector2(0f, 0f));
        greenShader.SetShaderParameter("rect_max", new Vector2(1000f, 700f));

        var greenChannel = new CanvasGroup
        {
            Material = greenShader
        };
        greenChannel.AddChild(_greenNodes.Duplicate(15));

        var blueShader = new ShaderMaterial
        {
            Shader = GD.Load<Shader>("res://shaders/mask.gdshader")
        };
        blueShader.SetShaderParameter("rect_min", new Vector2(0f, 0f));
        blueShader.SetShaderParameter("rect_max", new Vector2(1000f, 700f));

        var blueChannel = new CanvasGroup
        {
            Material = blueShader
        };
        blueChannel.AddChild(_blueNodes.Duplicate(15));

        var physicsPlayer = new PhysicsPlayer(manager)
        {
            Position = Spawnpoint.Position
        };

        // The null-conditional lets a missing VictoryBox fall through to the throw below instead
        // of failing on the cast.
        var victoryBox = (Area2D)VictoryBox?.Duplicate(15);
        if (victoryBox == null)
        {
            throw new NullReferenceException("_vbox can't be null");
        }
        victoryBox.BodyEntered += (body) =>
        {
            // The exact type comparison means only a PhysicsPlayer itself, not a subclass, ends
            // the scene.
            if (body.GetType() == typeof(PhysicsPlayer))
            {
                // CallThreadSafe defers the call, and true marks the scene as won; kill areas pass
                // false instead.
                manager.CallThreadSafe(SceneManager.MethodName.EndScene, true);
            }
        };
        var cam = new Camera2D()
        {
            Position= new Vector2(9999999f, 9999999f)
        };
        var packed = GD.Load<PackedScene>("res://pause.tscn");
        var pauseNode = packed.Instantiate();
        // The pause scene is parented to the camera, so it is added to the instance together with
        // the camera.
        cam.AddChild(pauseNode);
        var instanced = new SceneInstance(this)
        {
            RedShader = redShader,
            GreenShader = greenShader,
            BlueShader = blueShader,
            Player = physicsPlayer,
            SceneManager = manager,
            Scale = new Vector2(WorldScale, WorldScale),
            Position = SceneGlobalPos
        };

        if (_killNodes != null) {
            // Only children whose exact type is Area2D become hazards, so subclasses and other
            // node types are skipped. Each one is duplicated, and its signal is wired on
            // that copy.
            foreach (var node in _killNodes.GetChildren()) {
                if (node.GetType() == typeof(Area2D)) {
                    Area2D killArea = (Area2D) node.Duplicate(15);
                    killArea.BodyEntered += (body) => {
                        if (body.GetType() == typeof(PhysicsPlayer)){
                            manager.CallThreadSafe(SceneManager.MethodName.EndScene, false);
                        }
                    };
                    instanced.AddChild(killArea);
                }
            }
        };

        // In Godot 2D, later children draw over earlier ones. The shared nodes sit under the
        // colour channels, and the player and victory box draw on top.
        instanced.AddChild(cam);
        instanced.AddChild(_allNodes.Duplicate(15));
        instanced.AddChild(redChannel);
        instanced.AddChild(greenChannel);
        instanced.AddChild(blueChannel);
        instanced.AddChild(physicsPlayer);
        instanced.AddChild(victoryBox);
        return instanced;
    }

    /// <summary>
    /// Returns an unattached node; the caller must add it to the tree for it to run.
    /// </summary>
    public Node CreateNextSceneLoader()
    {
        var nextScene = _nextScenePacked.Instantiate<NextScene>();
        nextScene.Scene = NextScene;
        nextScene.LevelNumber = LevelNumber;
        nextScene.IsLevel = NextSceneIsLevel;

        return nextScene;
    }

    #endregion
}
