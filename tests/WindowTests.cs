/*
 * Checks the two coloured windows a level opens: placement from the level's default rects, the
 * overlay that fades out and back in, keyboard focus and movement, mouse dragging, refused
 * maximizing, the shader rect, camera and tint that follow the red window and the configuration,
 * and how the player's collision mask follows the windows until it suffocates.
 */
using System.IO;
using System.Linq;
using GameJam2026.scripts.config;
using GameJam2026.scripts.scenes;
using GameJam2026.Host;
using Godot;
using MessagePack;
using Xunit;

namespace GameJam2026.Tests;

using WindowManager = scripts.windows.WindowManager;

public class WindowTests : Game
{
    /// <summary>
    /// Single fails unless exactly one manager has that colour.
    /// </summary>
    private static Window Red => All<WindowManager>().Single(manager => manager.WindowColor == WindowColor.Red).Window;
    private static Window Green => All<WindowManager>().Single(manager => manager.WindowColor == WindowColor.Green).Window;

    [Fact]
    public void GameStartOpensAWindowPerDefaultRectWhoseOverlayFadesOutAndBackIn()
    {
        Run("press Start");
        var managers = All<WindowManager>();
        Assert.Equal(new[] { WindowColor.Red, WindowColor.Green }, managers.Select(manager => manager.WindowColor));
        // Level1's red default rect is at (100, 400), its green one at (1100, 0); scale 0.756, offset (204, 10.8).
        Assert.Equal(new Vector2I(279, 313), Red.Position);
        Assert.Equal(new Vector2I(1035, 10), Green.Position);
        Assert.All(managers, manager => Assert.Equal(new Vector2I(756, 529), manager.Window.Size));
        Assert.All(managers, manager => Assert.Equal(1, manager.Overlay.Color.A));
        Program.Wait(3.1);
        // After 3.1 s the overlay is fully transparent; 0.8 s after Reset it is opaque again.
        Assert.All(managers, manager => Assert.Equal(0, manager.Overlay.Color.A));
        Run("press Reset");
        Program.Wait(0.8);
        Assert.All(managers, manager => Assert.Equal(1, manager.Overlay.Color.A));
    }

    [Fact]
    public void KeysFocusAndMoveTheFocusedWindowAndTheMouseDragsIt()
    {
        // Key1 focuses the red window, Key2 the green one.
        Run("press Start", "key Key1 down", "key Key1 up");
        Assert.True(Red.HasFocus());
        Run("key L down");
        Program.Wait(1.5);
        Run("key L up");
        // Holding L moves only the focused red window, which stops at the right edge: 1920 − 756 =
        // 1164.
        Assert.Equal(new Vector2I(1920 - 756, 313), Red.Position);
        Assert.Equal(new Vector2I(1035, 10), Green.Position);
        Run("key Key2 down", "key I down", "key I up");
        Assert.True(Green.HasFocus());
        Assert.Equal(new Vector2I(1035, 0), Green.Position);
        Run("mouse 1200 500 down", "mouse 1000 700 move", "mouse 1000 700 up", "mouse 900 700 move");
        // The drag moves red by (−200, 200): (1164 − 200, 313 + 200); the move after release
        // changes nothing.
        Assert.Equal(new Vector2I(964, 513), Red.Position);
        // A Maximized request is undone: the window stays windowed, keeps its size and remains
        // unresizable.
        Run($"mode {Green.GetWindowId()} Maximized");
        Assert.Equal(DisplayServer.WindowMode.Windowed, DisplayServer.WindowGetMode(Green.GetWindowId()));
        Assert.Equal(new Vector2I(756, 529), Green.Size);
        Assert.True(Green.Unresizable);
        // "Bonk!" is expected to have been printed by some step of this test.
        Assert.Contains("Bonk!", Output.ToString());
    }

    [Fact]
    public void CameraShaderRectAndTintFollowTheWindowAndTheConfiguration()
    {
        File.WriteAllBytes("config.bin", MessagePackSerializer.Serialize(new Configuration { tint = 0.5 }));
        Run("press Start", "mouse 300 330 down", "mouse 400 430 move");
        var shader = ((SceneManager)Scene).Scene.RedShader;
        // Mid-drag, red sits 100 further on each axis: (379, 413), and rect_max adds its 756 × 529
        // size.
        Assert.Equal(new Vector2(379, 413), shader.GetShaderParameter("rect_min"));
        Assert.Equal(new Vector2(379 + 756, 413 + 529), shader.GetShaderParameter("rect_max"));
        Assert.Equal(new Vector2(379, 413), Red.GetChildren().OfType<Camera2D>().Single().Position);
        var tint = All<ColorRect>().First(rect => rect.GetWindow() == Red);
        // The red window's tint alpha equals the tint saved in config.bin.
        Assert.Equal(0.5f, tint.Color.A);
        Assert.Equal(new Color(0x960C0CFFu), tint.Modulate);
    }

    [Fact]
    public void ThePlayerCollidesWithTheColoursOfItsWindowsAndSuffocatesOutsideThem()
    {
        Run("press Start", "wait 0.1");
        // The mask changes from 0b11 to 0b101 to 1 as the drags move the windows relative to the
        // player.
        Assert.Equal(0b11u, Player.CollisionMask);
        Run("mouse 300 330 down", "mouse 1400 900 move", "mouse 1400 900 up");
        Run("mouse 1100 100 down", "mouse 400 300 move", "mouse 400 300 up");
        Assert.Equal(0b101u, Player.CollisionMask);
        Run("mouse 400 300 down", "mouse 1400 50 move", "mouse 1400 50 up");
        Assert.Equal(1u, Player.CollisionMask);
        var game = Scene;
        Program.Wait(1.1);
        // With only bit 1 left, the warning sound plays after 1.1 s.
        Assert.True(Playing("warning.ogg"));
        Program.Wait(5);
        // Five seconds later "Suffocated" is printed and a new SceneManager replaces the old one.
        Assert.Contains("Suffocated", Output.ToString());
        Assert.NotSame(game, Scene);
        Assert.IsType<SceneManager>(Scene);
    }
}
