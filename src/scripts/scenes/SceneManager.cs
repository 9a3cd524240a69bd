using System.Collections.Generic;
using GameJam2026.scripts.windows;
using Godot;
using Godot.Collections;

namespace GameJam2026.scripts.scenes;

[GlobalClass]
public partial class SceneManager : Node2D
{
    [Export] public PackedScene Level;
    public SceneInstance Scene;
    [Export] public WindowOrchestrator Windows;
    public SceneTemplate Template;
    private AudioStreamPlayer2D deathSound;
    private AudioStreamPlayer2D winSound;
    public override void _EnterTree()
    {
        // Both null-conditionals yield a null Scene when Level is unset, and EndScene then fails
        // on Scene.Player.
        Scene = Level?.Instantiate<SceneTemplate>()?.Instantiate(this);
        AddChild(Scene);
        // The singleton outlives scene changes, so the handler is removed again in _ExitTree and
        // only the SceneManager in the tree ends the round.
        StaticSceneManager.instance.EndRound += OnEndRound;
        deathSound = new AudioStreamPlayer2D();
        winSound = new AudioStreamPlayer2D();
        AddChild(deathSound);
        AddChild(winSound);
    }

    
    public override void _ExitTree()
    {
        StaticSceneManager.instance.EndRound -= OnEndRound;
    }

    private void OnEndRound(object sender, System.EventArgs args) => EndScene(false);

    [Signal]
    public delegate void SceneEndEventHandler(float fade);

    [Signal]
    public delegate void SceneStartEventHandler(float fade);

    public override void _Ready()
    {
        StartScene();
    }

    public void StartScene()
    {
        // Bound to this node, so a scene left within the first second does not start.
        CreateTween().TweenInterval(1.0).Finished += () =>
        {
            EmitSignalSceneStart(2.0f);
        };
    }

    public void EndScene(bool successful)
    {
        // Locking first keeps the player from acting during the fade and the one-second wait.
        Scene.Player.Locked = true;
        EmitSignalSceneEnd(.75f);
        GetTree().CreateTween().TweenInterval(1.0).Finished += () =>
        {
            if (successful)
            {
                winSound.Play();
                // fetch and load next scene based on current scene's data
                GetTree().ChangeSceneToNode(Scene?.Template.CreateNextSceneLoader());
            }
            else
            {
                // reload current level
                deathSound.Play();
                // A fresh game scene gets the same Level, so a failed round restarts the current
                // level.
                var next = GD.Load<PackedScene>("res://game.tscn").Instantiate<SceneManager>();
                next.Level = Level;
                GetTree().ChangeSceneToNode(next);
            }
        };
    }

    /// <summary>
    /// Returns every Window's position and color.
    /// </summary>
    public List<(Rect2I area, WindowColor)> GetWindowBoundingBoxes()
    {
        var result = new List<(Rect2I, WindowColor)>();
        foreach (var windowManager in Windows.Windows)
        {
            // Managers whose window is not created yet are skipped, so the list can be shorter
            // than Windows.Windows.
            if (windowManager.Window != null)
            {
                var pos = DisplayServer.WindowGetPosition(windowManager.Window.GetWindowId());
                var size = DisplayServer.WindowGetSize(windowManager.Window.GetWindowId());
                var rect = new Rect2I(pos, size);
                result.Add((rect, windowManager.WindowColor));
            }
        }

        return result;
    }
}
