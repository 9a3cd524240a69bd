using Godot;
using System.IO;

namespace GameJam2026.scripts.config;

[GlobalClass]
public partial class ConfigurationManager : Node
{
	private readonly Configuration _config;

	/// <summary>
	/// Loads saved settings when config.bin exists, otherwise starts from defaults, so _config is
	/// never null after construction.
	/// </summary>
	public ConfigurationManager()
	{
		_config = Load();
	}

	/// <summary>
	/// Reads config.bin, or gives the defaults when it does not exist; the windows read their tint
	/// this way too.
	/// </summary>
	public static Configuration Load()
	{
		if (File.Exists("config.bin"))
		{
			using (FileStream fs = File.OpenRead("config.bin"))
			{
				return MessagePack.MessagePackSerializer.Deserialize<Configuration>(fs);
			}
		}
		else
		{
			return new Configuration();
		}
	}

	[Export] private Button _return;
	[Export] private Slider _MASTER;
	[Export] private Slider _SFX;
	[Export] private Slider _music;
	[Export] private Slider _tint;
	[Export] private Button _resetToDefault;

	public override void _EnterTree()
	{
		GetWindow().Size = DisplayServer.ScreenGetSize();
		GetWindow().Position = DisplayServer.ScreenGetPosition(); // Sets window position to top-left of the display
		
		_return.Pressed += SaveAndReturn;
		_resetToDefault.Pressed += resetSettings;
		// init audio levels wrt current bus config
		_MASTER.SetValue(AudioServer.GetBusVolumeDb(0));
		_SFX.SetValue(AudioServer.GetBusVolumeDb(1));
		_music.SetValue(AudioServer.GetBusVolumeDb(2));
		_tint.SetValue(_config.tint); // set tint slider value wrt current configuration

		// Handlers are attached after the sliders are filled, so the initial values are not
		// written back.
		_MASTER.ValueChanged += (value) =>
		{
			AudioServer.SetBusVolumeDb(0, (float)value);
		};
		_SFX.ValueChanged += (value) =>
		{
			AudioServer.SetBusVolumeDb(1, (float)value);
		};
		_music.ValueChanged += (value) =>
		{
			AudioServer.SetBusVolumeDb(2, (float)value);
		};
		_tint.ValueChanged += (value) =>
		{
			_config.tint = value;
		};
	}

	private void SaveAndReturn()
	{
		using (FileStream fs = File.OpenWrite("config.bin"))
		{
			MessagePack.MessagePackSerializer.Serialize(fs, _config);
			ReturnToMenu();
		}
	}

	private void resetSettings()
	{
		// The config and the slider are both set, so they show the same default.
		_config.tint = 0.03;
		_tint.Value = 0.03;
		using (FileStream fs = File.OpenWrite("config.bin"))
		{
			MessagePack.MessagePackSerializer.Serialize(fs, _config);
		}
	}
		
	private void ReturnToMenu()
	{
		GetWindow().Size = new Vector2I(1000, 700);
		// This centres the window, e.g. a 1920x1080 screen gives (460, 190).
		GetWindow().Position = DisplayServer.ScreenGetSize() / 2 - new Vector2I(1000, 700) / 2;
		GetTree().ChangeSceneToFile("res://menu.tscn");
	}
}
