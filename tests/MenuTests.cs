/*
 * Drives the main menu and the options screen through the host's text commands ("press", "set")
 * and checks the scene that follows, the root window's size and position, the audio bus volumes
 * and the MessagePack settings in config.bin. Each test gets a fresh host in its own temporary
 * folder from Game, so a config.bin written by one test never reaches another.
 */
using System.IO;
using GameJam2026.Host;
using GameJam2026.scripts.config;
using GameJam2026.scripts.scenes;
using Godot;
using MessagePack;
using Xunit;

namespace GameJam2026.Tests;

public class MenuTests : Game
{
    [Fact]
    public void MenuButtonsOpenTheGameAndOptionsAndQuit()
    {
        Run("press Options");
        Assert.IsType<ConfigurationManager>(Scene);
        Run("press Return", "press Start");
        var game = Assert.IsType<SceneManager>(Scene);
        Assert.Equal("res://scenes/Level1.tscn", game.Level.ResourcePath);
        Assert.Contains(game.Scene, game.GetChildren());
        // Starting the host again puts the menu back up, and Run is expected to return true when
        // Exit is pressed.
        Program.Start();
        Assert.True(Program.Run("press Exit"));
    }

    [Fact]
    public void OptionsReadSetAndSaveTheSettings()
    {
        // Written before the options screen opens, so the Tint slider must show 0.4 from the file.
        File.WriteAllBytes("config.bin", MessagePackSerializer.Serialize(new Configuration { tint = 0.4 }));
        Run("press Options");
        Assert.Equal(0.4, Find<Slider>("Tint").Value);
        Assert.Equal(new Vector2I(1920, 1080), Program.Tree.Root.Size);
        Run("set Master -6", "set SFX -12", "set Music -18", "set Tint 0.2", "press Return");
        // Buses 0, 1 and 2 take the values given to Master, SFX and Music, in that order.
        Assert.Equal(new[] { -6f, -12f, -18f }, new[] { AudioServer.GetBusVolumeDb(0), AudioServer.GetBusVolumeDb(1), AudioServer.GetBusVolumeDb(2) });
        Assert.Equal(0.2, MessagePackSerializer.Deserialize<Configuration>(File.ReadAllBytes("config.bin")).tint);
        // (1920 − 1000) / 2 = 460 and (1080 − 700) / 2 = 190, so the smaller menu window sits
        // centred.
        Assert.Equal(new Vector2I(460, 190), Program.Tree.Root.Position);
        Assert.Equal(new Vector2I(1000, 700), Program.Tree.Root.Size);
        Assert.Equal("menu", Scene.Name.ToString());
        // ResetToDefault saves 0.03 to config.bin at once, with no Return press.
        Run("press Options", "press ResetToDefault");
        Assert.Equal(0.03, Find<Slider>("Tint").Value);
        Assert.Equal(0.03, MessagePackSerializer.Deserialize<Configuration>(File.ReadAllBytes("config.bin")).tint);
    }
}
