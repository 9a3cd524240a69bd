/*
 * Creates a WindowManager for each colour that the current scene's template gives a default rect
 * for, and keeps those managers in Windows. Keys 1, 2 and 3 focus the red, green and blue windows,
 * and Hit is passed on to every manager. SceneManager must be assigned before the node enters the
 * tree, because the managers are built in _EnterTree.
 */
using System.Collections.Generic;
using Godot;
using GameJam2026.scripts.scenes;

namespace GameJam2026.scripts.windows;

[GlobalClass]
public partial class WindowOrchestrator : Node
{
    public readonly List<WindowManager> Windows = [];
    /// <summary>
    /// Key states from the previous frame, so a press focuses a window once instead of on every
    /// frame the key is held.
    /// </summary>
    private bool _was1Pressed;
    private bool _was2Pressed;
    private bool _was3Pressed;
    [Export] public required SceneManager SceneManager;

    public override void _EnterTree()
    {
        WindowColor[] colors = [WindowColor.Red, WindowColor.Green, WindowColor.Blue];
      
        foreach (var winCol in colors)
        {
            var defaultRect = winCol switch
            {
                WindowColor.Red => SceneManager.Scene?.Template?.RedDefault,
                WindowColor.Green => SceneManager.Scene?.Template?.GreenDefault,
                WindowColor.Blue => SceneManager.Scene?.Template?.BlueDefault,
                _ => throw new System.ArgumentOutOfRangeException()
            };

            // A colour with no default rect, or a missing scene or template, gets no manager, so
            // Windows may hold fewer than three entries.
            if (defaultRect == null)
                continue;
            
            var winMan = new WindowManager
            {
                WindowColor = winCol,
                SceneManager = SceneManager,
                DefaultRect = defaultRect,
            };
            AddChild(winMan);
            Windows.Add(winMan);
        }
    }

    private void FocusWindow(WindowColor color)
    {
        foreach (var win in Windows)
        {
            if (win.WindowColor != color)
                continue;
            // A manager without a Window is skipped, and the search goes on to later entries.
            if (win.Window == null)
                continue;

            win.Window.GrabFocus();
            break;
        }
    }
    public override void _Process(double delta)
    {
        var _1Pressed = Input.IsPhysicalKeyPressed(Key.Key1);
        if (_1Pressed && !_was1Pressed)
        {
            FocusWindow(WindowColor.Red);
        }
        _was1Pressed = _1Pressed;

        var _2Pressed = Input.IsPhysicalKeyPressed(Key.Key2);
        if (_2Pressed && !_was2Pressed)
        {
            FocusWindow(WindowColor.Green);
        }
        _was2Pressed = _2Pressed;

        var _3Pressed = Input.IsPhysicalKeyPressed(Key.Key3);
        if (_3Pressed && !_was3Pressed)
        {
            FocusWindow(WindowColor.Blue);
        }
        _was3Pressed = _3Pressed;
    }

    public void Hit()
    {
        Windows.ForEach(x=>x.Hit());
    }
}
