/*
 * Plays levels through host commands: "action" presses and releases input actions, "mouse" drags
 * windows, and Program.Wait or "wait" advances frames. The tests check walking, facing, jumping
 * and their sounds, platforms split into strips, restarts from the kill area, the reset action and
 * the pause menu, the victory transition and the win screen. Expected speeds and positions are
 * level values multiplied by Scale.
 */
using System.Linq;
using GameJam2026.Host;
using GameJam2026.scripts.scenes;
using GameJam2026.scripts.utils;
using Godot;
using Xunit;

namespace GameJam2026.Tests;

public class PlayTests : Game
{
    /// <summary>
    /// Level factor: speeds and heights scale by it, jump speed by its square root.
    /// </summary>
    private const float Scale = 0.756f;

    [Fact]
    public void ThePlayerWalksFacesJumpsAndLands()
    {
        Run("press Start");
        Program.Wait(0.5);
        var sprite = All<AnimatedSprite2D>().Single();
        // FlipH stays true after playerLeft is released.
        Run("action playerLeft down", "action playerLeft up");
        Assert.True(sprite.FlipH);
        Run("action playerRight down");
        Program.Wait(0.1);
        // 300 × 0.756 = 226.8, within three decimal places.
        Assert.Equal(300 * Scale, Player.Velocity.X, 3);
        Assert.False(sprite.FlipH);
        Assert.True(Playing("walking.ogg"));
        Run("action playerRight up");
        Program.Wait(0.3);
        Assert.Equal(0, Player.Velocity.X);
        Assert.True(Player.IsOnFloor());
        Run("action playerJump down");
        // −800 × √0.756 ≈ −695.6, read straight after the press.
        Assert.Equal(-800 * Mathf.Sqrt(Scale), Player.Velocity.Y, 3);
        Run("action playerJump up");
        Assert.True(Playing("jumping.ogg"));
        // 1.6 s is long enough for the jump to land and the landing sound to play.
        Program.Wait(1.6);
        Assert.True(Player.IsOnFloor());
        Assert.True(Playing("landing.ogg"));
    }

    [Fact]
    public void ARedPlatformHoldsThePlayerOnlyInsideTheRedWindow()
    {
        Run("press Start");
        Program.Wait(0.5);
        // The level's one FragmentedCollider holds StaticBody2D strips 32, 32 and 16 wide, each on
        // collision layer 0b10.
        var strips = All<FragmentedCollider>().Single().GetChildren().OfType<StaticBody2D>().ToArray();
        Assert.Equal(new[] { 32f, 32f, 16f }, strips.Select(strip => ((RectangleShape2D)strip.GetChildren().OfType<CollisionShape2D>().Single().Shape).Size.X));
        Assert.All(strips, strip => Assert.Equal(0b10u, strip.CollisionLayer));
        // The platform's shape is centred on y 800 of the level, so its top is at 790 and the player's centre 40 above.
        Assert.Equal(10.8f + 750 * Scale, Player.GlobalPosition.Y, 2);
        // The press at (300, 330) falls inside the red window, so the drag carries it away from
        // the platform.
        Run("mouse 300 330 down", "mouse 1400 900 move", "mouse 1400 900 up");
        Program.Wait(1);
        // With the red strips no longer holding, the player lands at level y 960: 10.8 + 960 ×
        // 0.756 = 736.56.
        Assert.Equal(10.8f + 960 * Scale, Player.GlobalPosition.Y, 2);
        Assert.True(Player.IsOnFloor());
    }

    [Fact]
    public void TheKillAreaAndTheResetActionRestartTheLevel()
    {
        Run("press Start");
        var game = (SceneManager)Scene;
        Run("action playerRight down");
        // WaitUntil polls for at most 600 frames, and the kill area is expected to lock the player
        // within them.
        WaitUntil(() => game.Scene.Player.Locked);
        Program.Wait(1);
        var next = Assert.IsType<SceneManager>(Scene);
        Assert.NotSame(game, next);
        // A restart builds a new SceneManager but keeps the same Level resource.
        Assert.Same(game.Level, next.Level);
        Run("action playerRight up", "action reset down", "action reset up");
        Program.Wait(1.1);
        Assert.NotSame(next, Scene);
        Assert.Same(game.Level, ((SceneManager)Scene).Level);
    }

    [Fact]
    public void TheVictoryBoxShowsTheTransitionAndOpensTheNextLevel()
    {
        Run("press Start");
        var game = (SceneManager)Scene;
        Run("action playerLeft down");
        // Walking left reaches the victory box; the game's last AudioStreamPlayer2D is expected to
        // be playing.
        WaitUntil(() => Scene is NextScene);
        Assert.True(game.GetChildren().OfType<AudioStreamPlayer2D>().Last().Playing);
        var label = Scene.GetChildren().OfType<Label>().Single();
        Program.Wait(1.1);
        Assert.Equal("Level 1: complete", label.Text);
        Program.Wait(2.5);
        // The label gains one line at a time: first after 1.1 s, the second after 3.6 s in all.
        Assert.Equal("Level 1: complete\nLevel 2: loading", label.Text);
        Program.Wait(1.5);
        // Level1's next level resolves to Level6.tscn.
        Assert.Equal("res://scenes/Level6.tscn", Assert.IsType<SceneManager>(Scene).Level.ResourcePath);
    }

    [Fact]
    public void PauseMenuResetsTheLevelAgainAndAgainAndExitsToTheMenu()
    {
        Run("press Start");
        // Two rounds show that Reset works again on the scene it made.
        for (var round = 0; round < 2; round++)
        {
            var game = Scene;
            Run("press Reset");
            Program.Wait(1.1);
            Assert.NotSame(game, Assert.IsType<SceneManager>(Scene));
        }
        Run("press Exit");
        Assert.Equal("menu", Scene.Name.ToString());
    }

    [Fact]
    public void TheLastLevelOpensTheWinScreenWhoseButtonsLeadOn()
    {
        var level6 = GD.Load<PackedScene>("res://scenes/Level6.tscn");
        // The game scene is built by hand with Level6 as its level, so the test starts on the last
        // level.
        var game = GD.Load<PackedScene>("res://game.tscn").Instantiate<SceneManager>();
        game.Level = level6;
        Program.Tree.ChangeSceneToNode(game);
        Run("action playerLeft down");
        WaitUntil(() => Scene is Node2D { Name.Value: "win" });
        Run("action playerLeft up");
        var confetti = Assert.IsType<SpinningConfetti>(Scene.GetChildren().Single(child => child is SpinningConfetti));
        Assert.Equal(15, confetti.RotationDegrees);
        Program.Wait(1.1);
        // The confetti swings from 15 to −15 degrees within 1.1 s.
        Assert.Equal(-15, confetti.RotationDegrees);
        Run("press Menu");
        Assert.Equal("menu", Scene.Name.ToString());
        // Level6's NextScene is instantiated and put up directly; "wait 0.02" lets it run before
        // Next is pressed.
        Program.Tree.ChangeSceneToNode(level6.Instantiate<SceneTemplate>().NextScene.Instantiate());
        Run("wait 0.02", "press Next");
        var label = Assert.IsType<NextScene>(Scene).GetChildren().OfType<Label>().Single();
        Program.Wait(4);
        // The Next button leads through the transition text back into Level6.
        Assert.Equal("Level 5: complete\nLevel 6: loading", label.Text);
        Program.Wait(1.1);
        Assert.Same(level6, Assert.IsType<SceneManager>(Scene).Level);
    }
}
