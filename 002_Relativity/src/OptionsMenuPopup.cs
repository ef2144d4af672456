/*
 * Options screen on its own GameObject that adjusts graphics detail and three volume settings held
 * in UserSettings. Show creates the object, Init builds the OptionsMenu layout and fills its grid
 * with one entry per option, and RefreshOptionValues writes each entry's name and current value.
 * Unity calls Update every frame. Back or Escape asks the callback whether to close, and each
 * entry's plus and minus buttons step a setting and redraw the values.
 */
using System;
using UnityEngine;
using Priralin;

class OptionsMenuPopup : MonoBehaviour
{
	public delegate bool Callback();
	private Callback callback;
	
	/// <summary>
	/// Static, so isOpen tells any caller whether an options screen is up; Destroy clears it.
	/// </summary>
	private static UIControl_Container optionsPop;
	
	UIControl_Button backButton;
	
	/// <summary>
	/// Indexed by the OPTION_ constants, which also give each entry's position in the grid.
	/// </summary>
	UIControl_Container [] optionEntries;
	public const int NUM_OPTIONS = 4;
	
	public const int OPTION_GLOD = 0;
	
	public const int OPTION_MUSIC_VOLUME = 1;
	public const int OPTION_SFX_VOLUME = 2;
	public const int OPTION_VOICE_VOLUME = 3;
	
	
	public static bool isOpen
	{
		get { return optionsPop != null; }
	}
	
	public static OptionsMenuPopup Show(Callback cb)
	{
		GameObject go = new GameObject();
	
		go.name = "OptionsMenuPopup";
		
		OptionsMenuPopup popup = go.AddComponent<OptionsMenuPopup>();
		popup.Init(cb);
		return popup;
	}
	
	/// <summary>
	/// Every call rewrites both labels of all four entries, so the display always follows
	/// UserSettings after a change.
	/// </summary>
	public void RefreshOptionValues()
	{
		// The enum member's name is shown as the value.
		string lodString = UserSettings.graphicsLOD.ToString();
		
		
		optionEntries[OPTION_GLOD].FindControl<UIControl_Label>("Option:name").text = "Graphical Detail";
		
		optionEntries[OPTION_GLOD].FindControl<UIControl_Label>("Option:value").text = lodString;
		
	
		
		int vol = UserSettings.musicVolume;
		
		optionEntries[OPTION_MUSIC_VOLUME].FindControl<UIControl_Label>("Option:name").text = "Music Volume";
		optionEntries[OPTION_MUSIC_VOLUME].FindControl<UIControl_Label>("Option:value").text = "" + vol;
		
		vol = UserSettings.sfxVolume;
		optionEntries[OPTION_SFX_VOLUME].FindControl<UIControl_Label>("Option:name").text = "SFX Volume";
		optionEntries[OPTION_SFX_VOLUME].FindControl<UIControl_Label>("Option:value").text = "" + vol;
		
		vol = UserSettings.voiceVolume;
		optionEntries[OPTION_VOICE_VOLUME].FindControl<UIControl_Label>("Option:name").text = "Voiceover Volume";
		optionEntries[OPTION_VOICE_VOLUME].FindControl<UIControl_Label>("Option:value").text = "" + vol;
		
		
		
	}
	
	
	protected void AddOptions(UIControl_Grid grid)
	{
		optionEntries = new UIControl_Container[NUM_OPTIONS];
		
		for(int i=0;i<NUM_OPTIONS;i++)
		{
			optionEntries[i] = UISystem.CreateControl<UIControl_Container>("OptionWithButtons");
			// Each entry comes from the same layout, so its info is made unique before the id is
			// changed, which gives ids OptionButton0 to OptionButton3.
			optionEntries[i].MakeInfoUnique();
			// Rename Button's default Button name.
			optionEntries[i].info.id = "OptionButton"+i;
			
			grid.Add(optionEntries[i], false);
		}
		
		RefreshOptionValues();
	}
	
	protected void Init(Callback cb)
	{
		callback = cb;
		
		optionsPop = UISystem.CreateControl<UIControl_Container>("OptionsMenu");

		backButton = optionsPop.FindControl<UIControl_Button>("opt_back_button");
		
		UIControl_Grid optionsGrid = optionsPop.FindControl<UIControl_Grid>("OptionsGoHere");
		
		AddOptions(optionsGrid);
		
		game.ui.Add(optionsPop);
	}
	
	
	
	/// <summary>
	/// Raises the setting for the given row, clamps it, then refreshes every displayed value; an
	/// unknown row changes nothing.
	/// </summary>
	public void PlusButtonPressed(int idx)
	{
		int curValue = 0;
		switch(idx)
		{
			case OPTION_GLOD:
			int lod = (int)UserSettings.graphicsLOD;
			lod++;
			
			// Detail levels run from 0 to 2: at 2, the increment gives 3, which is clamped back to
			// 2.
			int max = 3;
			
			if(lod >= max)
				lod = max-1;
			UserSettings.graphicsLOD = (GraphicsLOD)lod;
			game.MainScreen.RemoveParallax();
			break;
			
		case OPTION_MUSIC_VOLUME:
			curValue = UserSettings.musicVolume;
			curValue++;
			// Volumes run from 0 to 10, so 10 stays at 10.
			if(curValue > 10)
				curValue = 10;
			UserSettings.musicVolume = curValue;
			// Music changes are applied to playback at once through SoundManager.
			SoundManager.The().ChangeVolume();
			
			break;
			
		case OPTION_SFX_VOLUME:
			curValue = UserSettings.sfxVolume;
			curValue++;
			if(curValue > 10)
				curValue = 10;
			UserSettings.sfxVolume = curValue;
			break;
			
		case OPTION_VOICE_VOLUME:
			curValue = UserSettings.voiceVolume;
			curValue++;
			if(curValue > 10)
				curValue = 10;
			UserSettings.voiceVolume = curValue;
			break;
		default:
			break;
		}
		RefreshOptionValues();
	}
	
	public void MinusButtonPressed(int idx)
	{
		int curValue = 0;
		
		switch(idx)
		{
			case OPTION_GLOD:
			int lod = (int)UserSettings.graphicsLOD;
			lod--;
			// At 0, the decrement gives -1, which is clamped back to 0.
			if(lod < 0)
				lod = 0;
			
			UserSettings.graphicsLOD = (GraphicsLOD)lod;
			game.MainScreen.RemoveParallax();
			break;
			
		case OPTION_MUSIC_VOLUME:
			curValue = UserSettings.musicVolume;
			curValue--;
			if(curValue < 0)
				curValue = 0;
			UserSettings.musicVolume = curValue;
			SoundManager.The().ChangeVolume();
			break;
			
		case OPTION_SFX_VOLUME:
			curValue = UserSettings.sfxVolume;
			curValue--;
			if(curValue < 0)
				curValue = 0;
			UserSettings.sfxVolume = curValue;
			break;
			
		case OPTION_VOICE_VOLUME:
			curValue = UserSettings.voiceVolume;
			curValue--;
			if(curValue < 0)
				curValue = 0;
			UserSettings.voiceVolume = curValue;
			break;
		
		default:
			break;
		}
		RefreshOptionValues();
	}
	
	public void CheckOptionButtons()
	{
		for(int i=0;i<NUM_OPTIONS;i++)
		{
			if(optionEntries[i] == null)
				continue;
			
			// Buttons are looked up by name inside each entry on every frame, and an entry lacking
			// a button skips that button.
			UIControl_Button plusButton = optionEntries[i].FindControl<UIControl_Button>("opt_plus_button");
			
			if(plusButton != null)
			{
				if(plusButton.Clicked())
				{
					PlusButtonPressed(i);
				}
			}
			
			
			UIControl_Button minusButton = optionEntries[i].FindControl<UIControl_Button>("opt_minus_button");
			
			if(minusButton != null)
			{
				if(minusButton.Clicked())
				{
					MinusButtonPressed(i);
				}
			}
			
		}
	}
	
	/// <summary>
	/// Clears the static reference so isOpen becomes false again.
	/// The callback is cleared too: when Escape closes the pause menu, that menu destroys these
	/// options, whose last Update would otherwise call back and rebuild the closed menu.
	/// </summary>
	public void Destroy()
	{
		callback = null;
		if(optionsPop != null)
		{
			optionsPop.RemoveFromTree();
			optionsPop = null;
		}
		UnityEngine.Object.Destroy(gameObject);
	}
	
	public void Update()
	{
		
		// The && binds first, so Escape alone triggers this, even when backButton is null. With no
		// callback, nothing closes.
		if(backButton != null && backButton.Clicked() || Input.GetKeyDown(KeyCode.Escape))
		{
			if(callback != null)
			{
				if(callback())
				{
					Destroy();
				}
			}
		}
		
		CheckOptionButtons();
		
	}
}
