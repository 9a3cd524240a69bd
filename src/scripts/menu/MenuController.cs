/*
 * Connects three exported menu buttons: start and options each switch to another scene file, and
 * exit quits the application.
 */
using Godot;

namespace GameJam2026.scripts.menu;

[GlobalClass]
public partial class MenuController : Node
{
    [Export] private Button _exit;
    [Export] private Button _options;
    [Export] private Button _startGame;
    
    /// <summary>
    /// The exported buttons must be assigned before the node enters the tree, or subscribing to
    /// them fails.
    /// </summary>
    public override void _EnterTree()
    {
        _startGame.Pressed += StartGame;
        _options.Pressed += Options;
        _exit.Pressed += () => GetTree().Quit();
    }

    private void Options()
    {
        GetTree().ChangeSceneToFile("res://options.tscn");
    }

    private void StartGame()
    {
        GetTree().ChangeSceneToFile("res://game.tscn");
    }
}
