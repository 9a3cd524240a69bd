/*
 * Acts as a transition between scenes, and Scene, LevelNumber and IsLevel must be set before it
 * enters the tree. For a level, it wraps Scene in a new game scene, tweens the label through
 * completion and loading messages, and switches to the game when the tween finishes; otherwise it
 * switches straight to a new instance of Scene.
 */
using Godot;

namespace GameJam2026.scripts.scenes;

[GlobalClass]
public partial class NextScene : Node2D
{
    public PackedScene Scene { get; set; }
    public int LevelNumber { get; set; }
    public bool IsLevel { get; set; }
    [Export] private Label Label;

    public override void _Ready()
    {
        Label.Text = "";

        if (IsLevel)
        {
            var scene = GD.Load<PackedScene>("res://game.tscn");
            var game = scene.Instantiate<SceneManager>();
            game.Level = Scene;

            var tween = CreateTween();
            tween.TweenProperty(Label, "text", $"Level {LevelNumber}: complete", 1);
            tween.TweenInterval(1.5);
            tween.TweenProperty(Label, "text", $"Level {LevelNumber}: complete\nLevel {LevelNumber + 1}: loading", 1);
            tween.TweenInterval(1.5);
            tween.Finished += () =>
            {
                // Deferred, so the scene change runs after the tween's Finished callback returns.
                GetTree().CallDeferred(SceneTree.MethodName.ChangeSceneToNode, game);
            };


        }
        else
            GetTree().CallDeferred(SceneTree.MethodName.ChangeSceneToNode, Scene.Instantiate());
    }
}
