/*
 * Wires the pause menu's buttons: reset ends the current scene through the static scene manager,
 * and exit loads the menu scene.
 */
using Godot;
using GameJam2026.scripts.scenes;

[ScriptPath("res://scripts/utils/PauseMenu.cs")]
public partial class PauseMenu : Control
{
    [Export] private Button reset = null;
    [Export] private Button exit = null;

    public override void _EnterTree()
    {
        reset.Pressed += () => { StaticSceneManager.instance.End(); };
        exit.Pressed += () => { GetTree().ChangeSceneToFile("res://menu.tscn"); };
    }
}
