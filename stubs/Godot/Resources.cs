// Stand-in for Godot's resources, GD and AudioServer (see DESIGN.md): nothing is read from disk; a path
// gives the resource taken over at it, else a new empty one.
using System;
using System.Collections.Generic;

namespace Godot;

public class Resource : GodotObject
{
    internal static readonly Dictionary<string, Resource> Cache = new();

    public string ResourcePath { get; set; }

    public void TakeOverPath(string path)
    {
        ResourcePath = path;
        Cache[path] = this;
    }
}

public static class GD
{
    public static T Load<T>(string path) where T : Resource, new() =>
        Resource.Cache.TryGetValue(path, out var resource) ? (T)resource : new T { ResourcePath = path };

    public static void Print(params object[] what) => Console.WriteLine(string.Concat(what));
}

public class PackedScene : Resource
{
    /// <summary>Stand-in only: builds the scene's node tree, as Godot would from the .tscn file.</summary>
    public Func<Node> Build { get; init; }

    public Node Instantiate() => Build();
    public T Instantiate<T>() where T : class => (T)(object)Build();
}

public class Shader : Resource { }
public class Material : Resource { }
public class SpriteFrames : Resource { }
public class AudioStream : Resource { }

public class ShaderMaterial : Material
{
    private readonly Dictionary<StringName, object> _parameters = new();

    public Shader Shader { get; set; }
    public void SetShaderParameter(StringName param, object value) => _parameters[param] = value;
    public object GetShaderParameter(StringName param) => _parameters.GetValueOrDefault(param);
}

public class Shape2D : Resource
{
    public virtual Rect2 GetRect() => new();
}

public class RectangleShape2D : Shape2D
{
    public Vector2 Size { get; set; }
    public override Rect2 GetRect() => new(Size / -2, Size);
}

public static class AudioServer
{
    private static readonly Dictionary<int, float> Volumes = new();

    public static float GetBusVolumeDb(int busIdx) => Volumes.GetValueOrDefault(busIdx);
    public static void SetBusVolumeDb(int busIdx, float volumeDb) => Volumes[busIdx] = volumeDb;
}
