using Godot;

namespace GameJam2026;

[GlobalClass, ScriptPath("res://WindowManager.cs")]
public partial class WindowManager : Godot.Node2D
{
}
