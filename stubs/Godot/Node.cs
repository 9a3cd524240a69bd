// Stand-in for Godot's object and node classes (see DESIGN.md): the node tree, its callbacks, and the plain
// canvas, control, sprite and sound nodes, with only the members that the game, the host and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Godot.Collections;

namespace Godot;

public class GodotObject
{
    private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

    public void CallDeferred(StringName method, params object[] args) => SceneTree.Deferred.Add(() => CallThreadSafe(method, args));

    public void CallThreadSafe(StringName method, params object[] args) =>
        GetType().GetMethod(method.ToString(), Members & ~BindingFlags.DeclaredOnly).Invoke(this, args);

    public void Set(StringName property, object value)
    {
        for (var type = GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(property.ToString(), Members);
            var prop = type.GetProperty(property.ToString(), Members);
            if (field != null) { field.SetValue(this, value); return; }
            if (prop != null) { prop.SetValue(this, value); return; }
        }
    }
}

public class Node : GodotObject
{
    private List<Node> _children = new();
    private Node _parent;
    private SceneTree _tree;
    private bool _isReady;

    public StringName Name { get; set; }

    public virtual void _EnterTree() { }
    public virtual void _ExitTree() { }
    public virtual void _Ready() { }
    public virtual void _Process(double delta) { }
    public virtual void _PhysicsProcess(double delta) { }
    public virtual void _Input(InputEvent @event) { }

    /// <summary>
    /// No check is made that the node already has a parent, where Godot refuses to add it.
    /// </summary>
    public void AddChild(Node node)
    {
        node._parent = this;
        _children.Add(node);
        if (_tree == null) return;
        node.Enter(_tree);
        // A child added while this node is still entering gets _Ready with this node's own pass.
        if (_isReady) node.Ready();
    }

    public void RemoveChild(Node node)
    {
        _children.Remove(node);
        node._parent = null;
        if (node._tree != null) node.Exit();
    }

    internal void Enter(SceneTree tree)
    {
        _tree = tree;
        if (this is Window window) window.Register();
        _EnterTree();
        foreach (var child in _children.ToList().Where(child => child._tree == null)) child.Enter(tree);
    }

    internal void Ready()
    {
        foreach (var child in _children.ToList()) child.Ready();
        if (_isReady || _tree == null) return;
        _isReady = true;
        _Ready();
    }

    private void Exit()
    {
        foreach (var child in _children.ToList()) child.Exit();
        _ExitTree();
        _tree = null;
    }

    public Array<Node> GetChildren()
    {
        var children = new Array<Node>();
        children.AddRange(_children);
        return children;
    }

    public Node GetParent() => _parent;
    public SceneTree GetTree() => _tree;

    public Window GetWindow()
    {
        for (var node = this; node != null; node = node._parent)
            if (node is Window window) return window;
        return null;
    }

    /// <summary>
    /// Matches the exact name only, checking all direct children before going deeper. Godot's
    /// FindChild also takes * and ? wildcards and by default looks only at owned nodes.
    /// </summary>
    public Node FindChild(string pattern)
    {
        foreach (var child in _children)
            if (child.Name?.ToString() == pattern) return child;
        return _children.Select(child => child.FindChild(pattern)).FirstOrDefault(found => found != null);
    }

    /// <summary>A copy of the node and its children, outside the tree; fields are copied as they are.</summary>
    public Node Duplicate(int flags = 15)
    {
        // The flags argument is passed down but never read, where Godot uses it to choose what
        // gets copied.
        var copy = (Node)MemberwiseClone();
        copy._children = new();
        copy._parent = null;
        copy._tree = null;
        copy._isReady = false;
        foreach (var child in _children) copy.AddChild(child.Duplicate(flags));
        return copy;
    }

    public Tween CreateTween()
    {
        var tween = _tree.CreateTween();
        tween.Bound = this;
        return tween;
    }

    internal IEnumerable<Node> Descendants() => _children.ToList().SelectMany(child => child.Descendants().Prepend(child));
}

public class CanvasLayer : Node { }

public class CanvasItem : Node
{
    public enum TextureFilterEnum { Nearest }

    public Material Material { get; set; }
    public TextureFilterEnum TextureFilter { get; set; }
    public Color Modulate { get; set; } = new(1, 1, 1);
}

public class Node2D : CanvasItem
{
    public Vector2 Position { get; set; }
    public Vector2 Scale { get; set; } = new(1, 1);
    public float RotationDegrees { get; set; }

    private Node2D Parent2D => GetParent() as Node2D;
    public Vector2 GlobalScale => Parent2D == null ? Scale : Parent2D.GlobalScale * Scale;

    /// <summary>
    /// Only position and scale are combined. RotationDegrees never enters the result, unlike in
    /// Godot, where a rotated parent also turns its children's positions.
    /// </summary>
    public Vector2 GlobalPosition
    {
        get => Parent2D == null ? Position : Parent2D.GlobalPosition + Position * Parent2D.GlobalScale;
        set => Position = Parent2D == null ? value : (value - Parent2D.GlobalPosition) / Parent2D.GlobalScale;
    }
}

public class Sprite2D : Node2D { }
public class CanvasGroup : Node2D { }

public class AnimatedSprite2D : Node2D
{
    public SpriteFrames SpriteFrames { get; set; }
    public string Autoplay { get; set; }
    public StringName Animation { get; set; }
    public bool FlipH { get; set; }
}

public class Camera2D : Node2D
{
    public enum AnchorModeEnum { FixedTopLeft, DragCenter }

    public AnchorModeEnum AnchorMode { get; set; } = AnchorModeEnum.DragCenter;
}

public class Control : CanvasItem
{
    public Vector2 Position { get; set; }
    public Vector2 Size { get; set; }
}

public class ReferenceRect : Control { }
public class Label : Control { public string Text { get; set; } }
public class ColorRect : Control { public Color Color { get; set; } = new(1, 1, 1); }

public class BaseButton : Control
{
    public event Action Pressed;

    public virtual void _Pressed() { }

    /// <summary>Stand-in only: the host's click.</summary>
    public void EmitSignalPressed()
    {
        _Pressed();
        Pressed?.Invoke();
    }
}

public class Button : BaseButton { }

public class Range : Control
{
    private double _value;

    public event Action<double> ValueChanged;

    public double Value { get => _value; set => SetValue(value); }

    /// <summary>
    /// No minimum, maximum or step is applied, unlike Godot's Range, which clamps and rounds the
    /// value.
    /// </summary>
    public void SetValue(double value)
    {
        if (value == _value) return;
        _value = value;
        ValueChanged?.Invoke(value);
    }
}

public class Slider : Range { }

public class AudioStreamPlayer : Node
{
    public AudioStream Stream { get; set; }
    public bool Playing { get; private set; }
    /// <summary>
    /// The bus name is ignored.
    /// </summary>
    public void SetBus(StringName bus) { }
    /// <summary>
    /// Playing stays true until Stop; no stream ever ends here.
    /// </summary>
    public void Play() => Playing = true;
    public void Stop() => Playing = false;
}

public class AudioStreamPlayer2D : Node2D
{
    public bool Playing { get; private set; }
    public void Play() => Playing = true;
}
