// Stand-in for Godot's SceneTree and tweens (see DESIGN.md): the main window, scene changes, deferred calls, and
// Iteration, the stand-in's one frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot;

public class SceneTree : GodotObject
{
    public static class MethodName
    {
        public static readonly StringName ChangeSceneToNode = "ChangeSceneToNode";
    }

    internal static readonly List<Action> Deferred = new();
    internal static SceneTree Main;
    private readonly List<Tween> _tweens = new();
    private readonly HashSet<(Area2D, CharacterBody2D)> _overlaps = new();
    private Node _nextScene;
    private bool _quit;
    internal double Delta;

    public Window Root { get; } = new() { Name = "root", Position = new(460, 190), Size = new(1000, 700) };
    public Node CurrentScene { get; private set; }

    /// <summary>
    /// Each new tree becomes Main and clears the deferred calls, the input state and the window
    /// ids.
    /// </summary>
    public SceneTree()
    {
        Main = this;
        Deferred.Clear();
        Input.Reset();
        Window.ById.Clear();
        Root.Enter(this);
        Root.Ready();
        Root.GrabFocus();
    }

    public void ChangeSceneToFile(string path) => ChangeSceneToNode(GD.Load<PackedScene>(path).Instantiate());
    public void ChangeSceneToNode(Node node) => _nextScene = node;
    public void Quit() => _quit = true;

    public Tween CreateTween()
    {
        var tween = new Tween();
        _tweens.Add(tween);
        return tween;
    }

    internal List<Node> Nodes() => Root.Descendants().Prepend(Root).ToList();

    /// <summary>Stand-in only: one frame of delta seconds; true once Quit() was called.</summary>
    public bool Iteration(double delta)
    {
        Delta = delta;
        var nodes = Nodes();
        foreach (var node in nodes.Where(node => node.GetTree() == this)) node._PhysicsProcess(delta);
        // Only Area2D against CharacterBody2D and only rectangles count, and only entering is
        // reported. No BodyExited fires, unlike in Godot.
        foreach (var area in nodes.OfType<Area2D>())
        foreach (var body in nodes.OfType<CharacterBody2D>())
        {
            var overlaps = (body.CollisionLayer & area.CollisionMask) != 0 && area.GetTree() == this &&
                           area.Boxes().Any(box => body.Boxes().Any(other => CollisionObject2D.Overlap(box, other)));
            if (!overlaps) _overlaps.Remove((area, body));
            else if (_overlaps.Add((area, body))) area.EmitBodyEntered(body);
        }
        foreach (var node in Nodes().Where(node => node.GetTree() == this)) node._Process(delta);
        foreach (var tween in _tweens.ToList().Where(tween => tween.Step(delta))) _tweens.Remove(tween);
        var calls = Deferred.ToList();
        Deferred.Clear();
        calls.ForEach(call => call());
        if (_nextScene != null)
        {
            // The old scene is taken off the root but not freed.
            if (CurrentScene != null) Root.RemoveChild(CurrentScene);
            CurrentScene = _nextScene;
            _nextScene = null;
            Root.AddChild(CurrentScene);
        }
        Input.ClearJustPressed();
        return _quit;
    }
}

public class Tweener
{
    internal double Duration;
    internal Action Apply;

    public event Action Finished;

    internal void Finish()
    {
        Apply?.Invoke();
        Finished?.Invoke();
    }
}

public class PropertyTweener : Tweener { }
public class IntervalTweener : Tweener { }

/// <summary>Runs its steps in order; a property step sets the property when its time has passed.</summary>
public class Tween : GodotObject
{
    public enum EaseType { Out }
    public enum TransitionType { Quad }

    private readonly List<Tweener> _steps = new();
    private double _elapsed;
    internal Node Bound;

    public event Action Finished;

    /// <summary>
    /// Ease, transition and parallel settings are ignored. Steps always run one after another, and
    /// a property jumps to its final value when its time ends instead of moving toward it.
    /// </summary>
    public Tween SetEase(EaseType ease) => this;
    public Tween SetTrans(TransitionType trans) => this;
    public Tween SetParallel(bool parallel = true) => this;

    public PropertyTweener TweenProperty(GodotObject @object, NodePath property, object finalVal, double duration)
    {
        // Turns a snake_case name into a C# property name, so "global_position" becomes
        // "GlobalPosition".
        var name = string.Concat(property.ToString().Split('_').Select(part => char.ToUpper(part[0]) + part[1..]));
        var step = new PropertyTweener { Duration = duration, Apply = () => @object.Set(name, finalVal) };
        _steps.Add(step);
        return step;
    }

    public IntervalTweener TweenInterval(double time)
    {
        var step = new IntervalTweener { Duration = time };
        _steps.Add(step);
        return step;
    }

    /// <summary>Advances by delta; true when the tween is done or its node has left the tree.</summary>
    internal bool Step(double delta)
    {
        if (Bound != null && Bound.GetTree() == null) return true;
        _elapsed += delta;
        while (_steps.Count > 0 && _elapsed >= _steps[0].Duration)
        {
            var step = _steps[0];
            _steps.RemoveAt(0);
            _elapsed -= step.Duration;
            step.Finish();
        }
        if (_steps.Count > 0) return false;
        Finished?.Invoke();
        return true;
    }
}
