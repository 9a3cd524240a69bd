/*
 * Sprite that flips the sign of its rotation about once a second, rocking between InitialRotation
 * and its negative. It also wires a button that opens the level transition, showing level 5 as
 * complete and level 6 as loading.
 */
using Godot;
using System;
using GameJam2026.scripts.scenes;

namespace GameJam2026.scripts.utils
{
    public partial class SpinningConfetti : Sprite2D
    {
        [Export] private int InitialRotation;
        [Export] private Button btn;
        private DateTime lastRotate = DateTime.Now;

        public override void _Ready()
        {
            RotationDegrees = InitialRotation;
            btn.Pressed += () =>
            {

                var scene = GD.Load<PackedScene>("res://scenes/Level6.tscn");
                var nextScene = GD.Load<PackedScene>("res://nextscene.tscn").Instantiate<NextScene>();
                // These must be set before ChangeSceneToNode adds the node to the tree, because
                // NextScene reads them in _Ready.
                nextScene.Scene = scene;
                nextScene.LevelNumber = 5;
                nextScene.IsLevel = true;
                GetTree().ChangeSceneToNode(nextScene);

            };
        }


        public override void _Process(double delta)
        {
            // Measured in wall-clock time rather than delta, and checked once per frame.
            var outOfDate = (DateTime.Now - lastRotate).TotalMilliseconds > 1000;
            if(outOfDate)
            {
                RotationDegrees *= -1;
                lastRotate = DateTime.Now;
            }
            
        }
    }
}
