// Stand-in for what Godot's C# source generator writes into the game's own partial classes (see DESIGN.md):
// for each [Signal] delegate an event and the method that raises it, and the method names that the game calls.
using Godot;

namespace GameJam2026.scripts.player
{
    public partial class PhysicsPlayer
    {
        public event PlayerUpdatedEventHandler PlayerUpdated;

        protected void EmitSignalPlayerUpdated(Vector2 position, Vector2 velocity) => PlayerUpdated?.Invoke(position, velocity);
    }
}

namespace GameJam2026.scripts.scenes
{
    public partial class SceneManager
    {
        public class MethodName
        {
            public static readonly StringName EndScene = "EndScene";
        }

        public event SceneEndEventHandler SceneEnd;
        public event SceneStartEventHandler SceneStart;

        protected void EmitSignalSceneEnd(float fade) => SceneEnd?.Invoke(fade);
        protected void EmitSignalSceneStart(float fade) => SceneStart?.Invoke(fade);
    }
}
