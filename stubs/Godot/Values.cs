// Stand-in for Godot's C# value types and attributes (see DESIGN.md): only the members that the game, the host and the tests call.
using System;

namespace Godot
{
    public record struct Vector2(float X, float Y)
    {
        public static Vector2 Zero => new(0, 0);
        public readonly float Length() => MathF.Sqrt(X * X + Y * Y);
        /// <summary>
        /// A zero vector gives NaN components here, where Godot returns a zero vector.
        /// </summary>
        public readonly Vector2 Normalized() => this / Length();
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator *(Vector2 a, Vector2 b) => new(a.X * b.X, a.Y * b.Y);
        public static Vector2 operator *(Vector2 a, float b) => new(a.X * b, a.Y * b);
        public static Vector2 operator /(Vector2 a, Vector2 b) => new(a.X / b.X, a.Y / b.Y);
        public static Vector2 operator /(Vector2 a, float b) => new(a.X / b, a.Y / b);
        /// <summary>
        /// Shows at most two decimals, so (1.005, 2) prints as (1, 2).
        /// </summary>
        public override readonly string ToString() => $"({X:0.##}, {Y:0.##})";
    }

    public record struct Vector2I(int X, int Y)
    {
        public static Vector2I operator +(Vector2I a, Vector2I b) => new(a.X + b.X, a.Y + b.Y);
        public static Vector2I operator -(Vector2I a, Vector2I b) => new(a.X - b.X, a.Y - b.Y);
        public static Vector2I operator /(Vector2I a, int b) => new(a.X / b, a.Y / b);
        public static implicit operator Vector2(Vector2I v) => new(v.X, v.Y);
        public static explicit operator Vector2I(Vector2 v) => new((int)v.X, (int)v.Y);
        public override readonly string ToString() => $"({X}, {Y})";
    }

    public record struct Rect2(Vector2 Position, Vector2 Size)
    {
        public Rect2(float x, float y, float width, float height) : this(new(x, y), new(width, height)) { }
        public readonly Vector2 End => Position + Size;
    }

    public record struct Rect2I(Vector2I Position, Vector2I Size)
    {
        public readonly Vector2I End => Position + Size;
        public readonly bool HasPoint(Vector2I p) => p.X >= Position.X && p.Y >= Position.Y && p.X < End.X && p.Y < End.Y;
        public readonly bool Intersects(Rect2I b) =>
            Position.X < b.End.X && b.Position.X < End.X && Position.Y < b.End.Y && b.Position.Y < End.Y;
        public static explicit operator Rect2I(Rect2 r) => new((Vector2I)r.Position, (Vector2I)r.Size);
    }

    public record struct Color(float R, float G, float B, float A = 1)
    {
        public Color(uint rgba) : this((rgba >> 24) / 255f, (rgba >> 16 & 0xFF) / 255f, (rgba >> 8 & 0xFF) / 255f, (rgba & 0xFF) / 255f) { }
        public override readonly string ToString() => $"({R:0.##}, {G:0.##}, {B:0.##}, {A:0.##})";
    }

    public static class Mathf
    {
        public static float Abs(float s) => Math.Abs(s);
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Sqrt(float s) => MathF.Sqrt(s);
        public static float MoveToward(float from, float to, float delta) =>
            Math.Abs(to - from) <= delta ? to : from + Math.Sign(to - from) * delta;
    }

    public sealed record StringName(string Value)
    {
        public static implicit operator StringName(string value) => new(value);
        public override string ToString() => Value;
    }

    public sealed record NodePath(string Value)
    {
        public static implicit operator NodePath(string value) => new(value);
        public override string ToString() => Value;
    }

    /// <summary>
    /// These attributes carry nothing, and their constructor arguments are dropped; they exist only
    /// so that the game's code compiles.
    /// </summary>
    public class GlobalClassAttribute : Attribute { }
    public class ExportAttribute : Attribute { }
    public class SignalAttribute : Attribute { }
    public class ScriptPathAttribute : Attribute { public ScriptPathAttribute(string path) { } }
    public class ExportCategoryAttribute : Attribute { public ExportCategoryAttribute(string name) { } }
    public class IconAttribute : Attribute { public IconAttribute(string path) { } }
}

namespace Godot.Collections
{
    public class Array<T> : System.Collections.Generic.List<T> { }
}
