/// <summary>
/// The player's options (OptionsMenuPopup): graphics detail and the music, effects and voice
/// volumes (0-10), kept in PersistentData so they outlive the run.
/// </summary>
public static class UserSettings
{
	public static GraphicsLOD graphicsLOD
	{
		get { return (GraphicsLOD)PersistentData.GetInt("UserSettings_GraphicsLOD", (int)GraphicsLOD.HIGH); }
		set { PersistentData.SetInt("UserSettings_GraphicsLOD", (int)value); }
	}

	public static int musicVolume
	{
		get { return PersistentData.GetInt("UserSettings_MusicVolume", 10); }
		set { PersistentData.SetInt("UserSettings_MusicVolume", value); }
	}

	public static int sfxVolume
	{
		get { return PersistentData.GetInt("UserSettings_SfxVolume", 10); }
		set { PersistentData.SetInt("UserSettings_SfxVolume", value); }
	}

	public static int voiceVolume
	{
		get { return PersistentData.GetInt("UserSettings_VoiceVolume", 10); }
		set { PersistentData.SetInt("UserSettings_VoiceVolume", value); }
	}
}
