// Stand-in for Godot's 2D physics (see DESIGN.md), kept to boxes: layer and mask bits, bodies that move and
// stop at static boxes, and areas that report bodies entering them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot;

public class CollisionShape2D : Node2D
{
    public Shape2D Shape { get; set; }
}

public class CollisionObject2D : Node2D
{
    public uint CollisionLayer { get; set; } = 1;
    public uint CollisionMask { get; set; } = 1;

    public void SetCollisionLayerValue(int layer, bool value) => CollisionLayer = WithBit(CollisionLayer, layer, value);
    public void SetCollisionMaskValue(int layer, bool value) => CollisionMask = WithBit(CollisionMask, layer, value);
    public bool GetCollisionMaskValue(int layer) => (CollisionMask & 1u << layer - 1) != 0;

    private static uint WithBit(uint bits, int layer, bool value) => value ? bits | 1u << layer - 1 : bits & ~(1u << layer - 1);

    /// <summary>The global rectangles of the rectangle shapes among its children.</summary>
    internal IEnumerable<Rect2> Boxes() =>
        GetChildren().OfType<CollisionShape2D>().Where(shape => shape.Shape is RectangleShape2D).Select(shape =>
        {
            var rect = shape.Shape.GetRect();
            return new Rect2(shape.GlobalPosition + rect.Position * shape.GlobalScale, rect.Size * shape.GlobalScale);
        });

    /// <summary>Boxes that only touch, within a thousandth of a pixel, do not overlap.</summary>
    internal static bool Overlap(Rect2 a, Rect2 b) =>
        a.Position.X < b.End.X - 0.001f && b.Position.X < a.End.X - 0.001f &&
        a.Position.Y < b.End.Y - 0.001f && b.Position.Y < a.End.Y - 0.001f;
}

public class Area2D : CollisionObject2D
{
    public event Action<Node2D> BodyEntered;

    internal void EmitBodyEntered(Node2D body) => BodyEntered?.Invoke(body);
}

public class PhysicsBody2D : CollisionObject2D
{
    public Vector2 GetGravity() => new(0, 980);
}

public class StaticBody2D : PhysicsBody2D { }

public class CharacterBody2D : PhysicsBody2D
{
    private bool _onFloor;

    public Vector2 Velocity { get; set; }
    public bool IsOnFloor() => _onFloor;

    /// <summary>
    /// Moves by Velocity over the frame, first along X, then along Y, stopping at the edge of every static box on a
    /// layer of its mask that it did not already overlap. Touching a box below counts as standing on the floor.
    /// </summary>
    public void MoveAndSlide()
    {
        var body = Boxes().First();
        var solids = GetTree().Nodes().OfType<StaticBody2D>().Where(solid => (solid.CollisionLayer & CollisionMask) != 0)
            .SelectMany(solid => solid.Boxes()).Where(box => !Overlap(box, body)).ToList();
        var step = Velocity * (float)GetTree().Delta;
        foreach (var box in solids.Where(box => Overlap(box, body with { Position = body.Position + new Vector2(step.X, 0) })))
            step.X = step.X > 0 ? Math.Min(step.X, box.Position.X - body.End.X) : Math.Max(step.X, box.End.X - body.Position.X);
        body.Position += new Vector2(step.X, 0);
        _onFloor = false;
        var probe = step.Y >= 0 ? step.Y + 0.01f : step.Y;
        foreach (var box in solids.Where(box => Overlap(box, body with { Position = body.Position + new Vector2(0, probe) })))
        {
            if (step.Y < 0)
            {
                step.Y = Math.Max(step.Y, box.End.Y - body.Position.Y);
                continue;
            }
            step.Y = Math.Min(step.Y, box.Position.Y - body.End.Y);
            _onFloor = true;
        }
        if (_onFloor) Velocity = Velocity with { Y = 0 };
        GlobalPosition += step;
    }
}
