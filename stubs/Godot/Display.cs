// Stand-in for Godot's windows, DisplayServer and Input (see DESIGN.md): one 1920x1080 screen, desktop windows
// known by id, one of them focused, and the keys, actions and mouse that the host types in.
using System.Collections.Generic;
using System.Linq;

namespace Godot;

public class Window : Node
{
    internal static readonly Dictionary<int, Window> ById = new();
    internal static Window Focused;
    internal DisplayServer.WindowMode Mode;
    private int _id;

    public Vector2I Position { get; set; }
    public Vector2I Size { get; set; } = new(100, 100);
    public bool Unresizable { get; set; }
    public int CurrentScreen { get; set; }

    public int GetWindowId() => _id;
    public void GrabFocus() => Focused = this;
    public bool HasFocus() => Focused == this;

    internal void Register()
    {
        _id = ById.Count;
        ById[_id] = this;
    }
}

public static class DisplayServer
{
    public enum WindowMode { Windowed, Maximized, Fullscreen }

    private static Vector2I _mouse;

    public static Vector2I ScreenGetPosition(int screen = -1) => new(0, 0);
    public static Vector2I ScreenGetSize(int screen = -1) => new(1920, 1080);
    public static Rect2I ScreenGetUsableRect(int screen = -1) => new(ScreenGetPosition(), ScreenGetSize());
    public static Vector2I MouseGetPosition() => _mouse;
    public static void WarpMouse(Vector2I position) => _mouse = position;
    public static Vector2I WindowGetPosition(int windowId = 0) => Window.ById[windowId].Position;
    public static Vector2I WindowGetSize(int windowId = 0) => Window.ById[windowId].Size;
    public static WindowMode WindowGetMode(int windowId = 0) => Window.ById[windowId].Mode;

    /// <summary>A window that is not windowed fills the screen, as the desktop would make it.</summary>
    public static void WindowSetMode(WindowMode mode, int windowId = 0)
    {
        var window = Window.ById[windowId];
        window.Mode = mode;
        if (mode != WindowMode.Windowed) window.Size = ScreenGetSize();
    }
}

/// <summary>
/// Only these keys exist, so "key" accepts no other names.
/// </summary>
public enum Key { J, L, I, K, Key1, Key2, Key3 }
public enum MouseButton { Left }

public class InputEvent { }
public class InputEventMouseMotion : InputEvent { }

public class InputEventKey : InputEvent
{
    public Key PhysicalKeycode { get; set; }
    public bool Pressed { get; set; }
}

public class InputEventMouseButton : InputEvent
{
    public MouseButton ButtonIndex { get; set; }
    public bool Pressed { get; set; }
}

public static class Input
{
    private static readonly HashSet<StringName> Actions = new();
    private static readonly HashSet<StringName> JustPressed = new();
    private static readonly HashSet<Key> Keys = new();

    internal static void Reset()
    {
        Actions.Clear();
        JustPressed.Clear();
        Keys.Clear();
    }

    internal static void ClearJustPressed() => JustPressed.Clear();

    public static bool IsActionJustPressed(StringName action) => JustPressed.Contains(action);
    public static bool IsPhysicalKeyPressed(Key keycode) => Keys.Contains(keycode);

    /// <summary>
    /// Actions are either fully pressed or not, so each axis is -1, 0 or 1, and a diagonal is
    /// scaled to length 1. Godot also uses action strengths and a deadzone.
    /// </summary>
    public static Vector2 GetVector(StringName negativeX, StringName positiveX, StringName negativeY, StringName positiveY)
    {
        var vector = new Vector2(Strength(positiveX) - Strength(negativeX), Strength(positiveY) - Strength(negativeY));
        return vector.Length() > 1 ? vector.Normalized() : vector;
    }

    private static float Strength(StringName action) => Actions.Contains(action) ? 1 : 0;

    public static void ActionPress(StringName action)
    {
        if (Actions.Add(action)) JustPressed.Add(action);
    }

    public static void ActionRelease(StringName action) => Actions.Remove(action);

    public static void ParseInputEvent(InputEvent inputEvent)
    {
        if (inputEvent is InputEventKey key && key.Pressed) Keys.Add(key.PhysicalKeycode);
        else if (inputEvent is InputEventKey released) Keys.Remove(released.PhysicalKeycode);
        // Every node in the tree gets the event, starting from the root, and nothing stops it. In
        // Godot, a node can mark an event handled so that it goes no further.
        foreach (var node in SceneTree.Main.Nodes().Where(node => node.GetTree() != null)) node._Input(inputEvent);
    }
}
