/*
 * Button that loads menu.tscn as the current scene when pressed.
 */
using Godot;

namespace GameJam2026.scripts.utils;

public partial class ResetToStart : Button
{
	public override void _Pressed()
	{
		GetTree().ChangeSceneToFile("res://menu.tscn");
	}
}
