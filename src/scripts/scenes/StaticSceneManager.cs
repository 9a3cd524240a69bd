/*
 * A shared instance lets any code call End, which raises EndRound for its subscribed handlers.
 */
using System;
using Godot;

namespace GameJam2026.scripts.scenes;

public class StaticSceneManager
{
    /// <summary>
    /// Private, so the static field below is the only instance.
    /// </summary>
    private StaticSceneManager() {}
    public static StaticSceneManager instance = new StaticSceneManager();

    public event EventHandler EndRound;

    public void End()
    {
        EndRound(this, EventArgs.Empty);
    }
}
