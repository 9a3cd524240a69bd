/*
 * Node2D that carries one scene's template, red, green and blue shader materials, player and
 * SceneManager; required members must be set alongside the constructor's template.
 */
using GameJam2026.scripts.player;
using Godot;

namespace GameJam2026.scripts.scenes;

public partial class SceneInstance : Node2D
{
    public readonly SceneTemplate Template;
    public SceneInstance(SceneTemplate template) { Template = template; }
    public required ShaderMaterial RedShader { get; set; }
    public required ShaderMaterial GreenShader { get; set; }
    public required ShaderMaterial BlueShader { get; set; }
    /// <summary>
    /// Read through Template on each access rather than stored.
    /// </summary>
    public float WorldScale => Template.WorldScale;
    public required PhysicsPlayer Player { get; init; }
    public required SceneManager SceneManager { get; init; }

}
