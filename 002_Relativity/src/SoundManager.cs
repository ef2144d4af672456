/*
 * Plays all game audio from one lazily created object: background music with cross-fades and
 * ducking, queued short voice alerts with per-alert cooldowns, longer narrated clips, a
 * distance-scaled battle loop and pooled sound effects. The() builds the object and attaches one
 * AudioSource each for music, voice alerts, narration and battle, plus six effect channels. It
 * then calls LoadContent to fill the clip tables. UpdateSoundManager must be called each frame
 * with the elapsed time; it drives the voice queue, music fades and volume ramps, battle noise and
 * booster sounds. Other play calls only record requests or start sources, and they read the user
 * volume sliders as 0-10 values divided by 10.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reached through The(), which is the only shown code that assigns the audio source fields, so an
/// instance made any other way has them null.
/// </summary>
public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// Size of the effect channel pool; PlaySFX, IsPlayingSFX and StopSFX all scan exactly this
    /// many sources.
    /// </summary>
    private const int NUM_SFX_CHANNELS = 6;
	/// <summary>
	/// Multiplier used both for ducking music while reduceMusicTime is positive and for the battle
	/// loop's loudness.
	/// </summary>
	public const float VOL_REDUCE_TARGET = 0.4F;
	/// <summary>
	/// A battle closer than this plays at full battle volume. Between this and BATTLE_OUTER_RANGE
	/// the volume falls linearly, since (100 - d) / 80 is 1 at d = 20 and 0 at d = 100.
	/// </summary>
	public const float BATTLE_FULL_RANGE = 20;
	public const float BATTLE_OUTER_RANGE = 100;

	/// <summary>
	/// Length of voices, voiceDelays and voiceTimers; the ids below index all three.
	/// </summary>
	public const int NUM_VOICES = 15;
	public const int VOICE_OUTOFTIME = 0;
	public const int VOICE_INVENTED = 1;
	public const int VOICE_BUILDING = 2;
	public const int VOICE_INVENTNEXT = 3;
	public const int VOICE_SQUISHIANSTAKEN = 4;
	public const int VOICE_UNDERATTACK = 5;
	public const int VOICE_WAVE = 6;
	public const int VOICE_TAKENOVER = 7;
	public const int VOICE_DESTROYED = 8;
	public const int VOICE_SETTLED = 9;
	public const int VOICE_SQUISHDESTROYED = 10;
	public const int VOICE_MANUAL = 11;
	public const int VOICE_SHIPLAUNCHED = 12;
	/// <summary>
	/// LoadContent sets no entry in voiceDelays for this id, so it keeps the array default of zero.
	/// </summary>
	public const int VOICE_OUTOFFUEL = 13;

	/// <summary>
	/// Added to a 1-based index before PlayIntro subtracts one, so science voice 1 plays
	/// introduction[80].
	/// </summary>
	public const int SCIENCE_VOICE_OFFSET = 80;
	public const int LEVEL_VOICE_OFFSET = 100;
	public const int TIP_VOICE_OFFSET = 60;
	/// <summary>
	/// Maximum number of waiting alerts; RequestVoice drops requests once three are waiting.
	/// </summary>
	public const int VOICE_QUEUE_LENGTH = 3;

	/// <summary>
	/// Effect ids index sfxs. Each must match the slot LoadSoundEffects fills, and NUM_SFX must
	/// stay one past the last id.
	/// </summary>
	public const int SFX_BATTLE = 0;
	public const int SFX_BOMB = 1;
	public const int SFX_DEFLASERSHOT = 2;
	public const int SFX_BOOSTER_BOMB = 3;
	public const int SFX_LASERHIT= 4;
	public const int SFX_NEGATIVE = 5;
	public const int SFX_PLANETEXPLOSION= 6;
	public const int SFX_BOOSTER_WORMHOLE = 7;
	public const int SFX_SHIPEXPLOSION = 8;
	public const int SFX_SHIPLASER = 9;
	public const int SFX_OPEN = 10;
	public const int SFX_CLOSE = 11;
	public const int SFX_SLOWDOWN = 12;
	public const int SFX_GAINED_E = 13;
	public const int SFX_USED_E = 14;
	public const int SFX_ADD_TO_QUEUE = 15;
	public const int SFX_INVENTION_COMPLETE = 16;
	public const int SFX_BUILDING_COMPLETE = 17;
	public const int SFX_POP_UP = 18;
	public const int SFX_SHIP_DEPLOYED = 19;
	public const int SFX_SELECT = 20;
	public const int SFX_BOOSTER = 21;
	public const int SFX_WORMHOLE_DEPLOYED = 22;
	public const int SFX_SPACE_TIME_WAVE = 23;
	public const int NUM_SFX = 24;


	/// <summary>
	/// Set once by The() and reused afterward.
	/// </summary>
	private static SoundManager instance = null;

    /// <summary>
    /// Short alert clips indexed by the VOICE_ ids, played through playingVoice by the queue.
    /// </summary>
    private AudioClip[] voices = new AudioClip[NUM_VOICES];
    /// <summary>
    /// Narration clips played through playingCommentry; PlayIntro(n) uses slot n - 1.
    /// </summary>
    private AudioClip[] introduction;
    private AudioSource playingCommentry;
	/// <summary>
	/// Pool of effect channels filled by The(); PlaySFX picks among them.
	/// </summary>
	private AudioSource[] playingSfx = new AudioSource[NUM_SFX_CHANNELS];
	/// <summary>
	/// Dedicated source for the battle loop, kept apart from the pool so PlaySFX never takes its
	/// channel.
	/// </summary>
	private AudioSource playingBattle = null;

    /// <summary>
    /// 1-based track numbers. They differ only while a switch requested by PlayMusic is fading out
    /// the old track; ForcePlayMusic sets both equal.
    /// </summary>
    private int playingBackIdx;
    private int requestedBackIdx;
    /// <summary>
    /// Remaining and total fade seconds. A totalFadeTime of -1 means no fade is running, which lets
    /// UpdateMusic fall through to the volume ramp.
    /// </summary>
    private float currFadetime;
	private float totalFadeTime;
    /// <summary>
    /// Volume for the track waiting to start after a fade-out.
    /// </summary>
    private float requestedVolume;
	/// <summary>
	/// Current music volume before ducking. changeVolume is a target that volume ramps toward, with
	/// -1 meaning no target.
	/// </summary>
	private float playingVolume;
	private float changeVolume;
	/// <summary>
	/// Distance to the nearest battle, set from outside through NearestBattle. The initial 10000 is
	/// past BATTLE_OUTER_RANGE, so battle noise starts silent.
	/// </summary>
	private float nearestBattle;

	/// <summary>
	/// Seconds of music ducking left; set to 15 by level and tip voices and counted down in
	/// UpdateMusic.
	/// </summary>
	public float reduceMusicTime;
	/// <summary>
	/// Current ducking multiplier, ramped toward 1 or VOL_REDUCE_TARGET and applied last to the
	/// music volume.
	/// </summary>
	public float volReduce;

    private AudioSource playingVoice;
    /// <summary>
    /// Per-alert cooldown lengths and remaining cooldowns; a timer below zero means that alert may
    /// be queued again.
    /// </summary>
    private float[] voiceDelays = new float[NUM_VOICES];
    private float[] voiceTimers = new float[NUM_VOICES];
    /// <summary>
    /// First-in first-out queue of alert ids; entries past voiceQueueLength are stale.
    /// </summary>
    private int[] voiceQueue = new int[VOICE_QUEUE_LENGTH];
    private int voiceQueueLength;
    /// <summary>
    /// Seconds until the next queued alert may start; set to 5 after each alert.
    /// </summary>
    private float voiceCountdown;

    /// <summary>
    /// True only between PauseCommentry and a later ResumeCommentry or StopCommentry, so resume
    /// restarts only a clip that was paused.
    /// </summary>
    private bool bPaused;
	/// <summary>
	/// Next channel to take over when a forced effect finds every channel busy; wraps at
	/// NUM_SFX_CHANNELS.
	/// </summary>
	private int forceIdx;

	/// <summary>
	/// Music tracks and their loop flags, stored 0-based and addressed with 1-based track numbers.
	/// </summary>
	private AudioClip[] background;
    private bool[] soundLoops;
    private AudioSource playingBackground;

	/// <summary>
	/// Per-effect settings read from the properties file, plus every clip variation found for that
	/// effect.
	/// </summary>
	private class SFXProperties
    {
		public float volume;
		public bool forcePlay;
		public bool loop;
		public AudioClip[] allVariations;

		public SFXProperties()
        {
			// These defaults match the fallbacks LoadSoundEffects passes to the properties lookup.
			volume = 0.2F;
			forcePlay = false;
			loop = false;

			allVariations = new AudioClip[0];
		}

	    /// <summary>
	    /// Picks uniformly among the loaded clips; Random.Range with int bounds excludes the upper
	    /// bound, so any index from 0 to Length - 1 can come up. Returns null when no clip loaded.
	    /// </summary>
	    public AudioClip GetRandomVariation()
        {
            if ((allVariations != null) && (allVariations.Length > 0))
            {
                return allVariations[UnityEngine.Random.Range(0, allVariations.Length)];
            }

            return null;
        }

	    /// <summary>
	    /// Tests identity against every variation, so channel scans recognise an effect whichever
	    /// variation is playing; a clip shared by two effects counts for both.
	    /// </summary>
	    public bool HasClip(AudioClip clip)
        {
            for (int i = 0; (allVariations != null) && (i < allVariations.Length); i++)
            {
                if (allVariations[i] == clip)
                {
                    return true;
                }
            }

            return false;
        }
	}

	private SFXProperties[] sfxs = new SFXProperties[NUM_SFX];

	/// <summary>
	/// Read by UpdateBattleNoise each frame to set the battle loop volume.
	/// </summary>
	public float NearestBattle
	{
		get
		{
			return nearestBattle;
		}

		set
		{
			nearestBattle = value;
		}
	}

    /// <summary>
    /// Sets the initial state: no fade, no pending volume change, music volume 0.6 and an empty
    /// voice queue. The() adds the audio sources after this runs.
    /// </summary>
    public SoundManager()
    {
        voiceQueueLength = 0;
        voiceCountdown = 0;
        playingBackIdx = 0;
        requestedBackIdx = 0;
        currFadetime = -1;
		totalFadeTime = -1;
		playingVolume = 0.6F;
		requestedVolume = 0.6F;
		changeVolume = -1;
		nearestBattle = 10000;
		playingBattle = null;
        bPaused = false;
    }

    /// <summary>
    /// Fills the music, effect, narration and alert tables and sets the alert cooldowns. Called
    /// once from The() after the audio sources exist.
    /// </summary>
    public void LoadContent()
    {
        LoadMusic();
        LoadSoundEffects();

		// Slots not assigned below stay null, as do those set to null explicitly. For Intro04
		// through Intro62, the file number is one above the slot, matching PlayIntro's idx - 1.
		introduction = new AudioClip[120];
        introduction[0] = Resources.Load("Sounds/Voiceover/GameComplete") as AudioClip;
        introduction[1] = null;
        introduction[2] = null;
        introduction[3] = Resources.Load("Sounds/Voiceover/Intro04") as AudioClip;
        introduction[4] = null;
        introduction[5] = null;
        introduction[6] = Resources.Load("Sounds/Voiceover/Intro07") as AudioClip;
        introduction[7] = Resources.Load("Sounds/Voiceover/Intro08") as AudioClip;
        introduction[8] = null;
        introduction[9] = Resources.Load("Sounds/Voiceover/Intro10") as AudioClip;
        introduction[10] = Resources.Load("Sounds/Voiceover/Intro11") as AudioClip;
        introduction[11] = Resources.Load("Sounds/Voiceover/Intro12") as AudioClip;
        introduction[12] = Resources.Load("Sounds/Voiceover/Intro13") as AudioClip;
        introduction[13] = Resources.Load("Sounds/Voiceover/Intro14") as AudioClip;
        introduction[18] = Resources.Load("Sounds/Voiceover/Intro19") as AudioClip;
        introduction[19] = Resources.Load("Sounds/Voiceover/Intro20") as AudioClip;
        introduction[20] = null;
        introduction[21] = null;
        introduction[22] = Resources.Load("Sounds/Voiceover/Intro23") as AudioClip;
        introduction[23] = Resources.Load("Sounds/Voiceover/Intro24") as AudioClip;
        introduction[24] = Resources.Load("Sounds/Voiceover/Intro25") as AudioClip;
        introduction[25] = Resources.Load("Sounds/Voiceover/Intro26") as AudioClip;
        introduction[26] = Resources.Load("Sounds/Voiceover/Intro27") as AudioClip;
        introduction[27] = Resources.Load("Sounds/Voiceover/Intro28") as AudioClip;
        introduction[28] = Resources.Load("Sounds/Voiceover/Intro29") as AudioClip;
        introduction[34] = null;
        introduction[35] = Resources.Load("Sounds/Voiceover/Intro36") as AudioClip;
        introduction[39] = Resources.Load("Sounds/Voiceover/Intro40") as AudioClip;
        introduction[40] = Resources.Load("Sounds/Voiceover/Intro41") as AudioClip;
        introduction[41] = Resources.Load("Sounds/Voiceover/Intro42") as AudioClip;
        introduction[42] = Resources.Load("Sounds/Voiceover/Intro43") as AudioClip;
        introduction[44] = Resources.Load("Sounds/Voiceover/Intro45") as AudioClip;
        introduction[49] = Resources.Load("Sounds/Voiceover/Intro50") as AudioClip;
        introduction[50] = Resources.Load("Sounds/Voiceover/Intro51") as AudioClip;
        introduction[51] = Resources.Load("Sounds/Voiceover/Intro52") as AudioClip;
        introduction[59] = Resources.Load("Sounds/Voiceover/Intro60") as AudioClip;
        // PlayTipVoice(1) plays this slot, since 60 + 1 - 1 = 60.
        introduction[SoundManager.TIP_VOICE_OFFSET] = Resources.Load("Sounds/Voiceover/Intro61") as AudioClip;
        introduction[61] = Resources.Load("Sounds/Voiceover/Intro62") as AudioClip;
        introduction[62] = Resources.Load("Sounds/Voiceover/Tip3") as AudioClip;
        introduction[68] = Resources.Load("Sounds/Voiceover/Tip9") as AudioClip;
        introduction[73] = Resources.Load("Sounds/Voiceover/Intro140") as AudioClip;
        introduction[74] = Resources.Load("Sounds/Voiceover/Intro150") as AudioClip;
        introduction[75] = Resources.Load("Sounds/Voiceover/Intro160") as AudioClip;
        introduction[77] = Resources.Load("Sounds/Voiceover/Intro180") as AudioClip;
        introduction[78] = Resources.Load("Sounds/Voiceover/Intro190") as AudioClip;
        introduction[79] = Resources.Load("Sounds/Voiceover/Intro140b") as AudioClip;
        // Science01 sits at SCIENCE_VOICE_OFFSET, so PlayScienceIntro(1) calls PlayIntro(81) and
        // plays slot 80.
        introduction[SoundManager.SCIENCE_VOICE_OFFSET] = Resources.Load("Sounds/Voiceover/Science01") as AudioClip;
        introduction[81] = Resources.Load("Sounds/Voiceover/Science02") as AudioClip;
        introduction[82] = Resources.Load("Sounds/Voiceover/Science03") as AudioClip;
        introduction[83] = Resources.Load("Sounds/Voiceover/Science04") as AudioClip;
        introduction[84] = Resources.Load("Sounds/Voiceover/Science05") as AudioClip;
        introduction[85] = Resources.Load("Sounds/Voiceover/Science06") as AudioClip;
        introduction[86] = null;
        introduction[87] = null;
        introduction[88] = Resources.Load("Sounds/Voiceover/Science09") as AudioClip;
        introduction[89] = Resources.Load("Sounds/Voiceover/Science10") as AudioClip;
        introduction[90] = Resources.Load("Sounds/Voiceover/Science11") as AudioClip;
        introduction[91] = Resources.Load("Sounds/Voiceover/Science12") as AudioClip;
        introduction[92] = Resources.Load("Sounds/Voiceover/Science13") as AudioClip;
        introduction[93] = Resources.Load("Sounds/Voiceover/Science14") as AudioClip;
        introduction[94] = Resources.Load("Sounds/Voiceover/Science15") as AudioClip;
        introduction[95] = Resources.Load("Sounds/Voiceover/Science16") as AudioClip;
        introduction[96] = Resources.Load("Sounds/Voiceover/Science299") as AudioClip;
        introduction[99] = Resources.Load("Sounds/Voiceover/Upsell") as AudioClip;
        // PlayLevelVoice(1) reaches this slot, because PlayIntro(101) plays introduction[100].
        introduction[SoundManager.LEVEL_VOICE_OFFSET] = Resources.Load("Sounds/Voiceover/Level01") as AudioClip;
        introduction[101] = Resources.Load("Sounds/Voiceover/Level02") as AudioClip;
        introduction[102] = Resources.Load("Sounds/Voiceover/Level03") as AudioClip;
        introduction[103] = Resources.Load("Sounds/Voiceover/Level04") as AudioClip;
        introduction[104] = Resources.Load("Sounds/Voiceover/Level05") as AudioClip;
        introduction[105] = Resources.Load("Sounds/Voiceover/Level06") as AudioClip;
        introduction[106] = Resources.Load("Sounds/Voiceover/Level07") as AudioClip;
        introduction[107] = Resources.Load("Sounds/Voiceover/Level08") as AudioClip;
        introduction[108] = Resources.Load("Sounds/Voiceover/Level09") as AudioClip;
        introduction[109] = Resources.Load("Sounds/Voiceover/Level10") as AudioClip;
		
        voices[VOICE_OUTOFTIME] = Resources.Load("Sounds/QuickVoice/voice14outoftime") as AudioClip;
        voices[VOICE_INVENTED] = Resources.Load("Sounds/QuickVoice/voice1invented") as AudioClip;
        voices[VOICE_BUILDING] = Resources.Load("Sounds/QuickVoice/voice2building") as AudioClip;
        voices[VOICE_INVENTNEXT] = Resources.Load("Sounds/QuickVoice/voice3inventnext") as AudioClip;
        voices[VOICE_SQUISHIANSTAKEN] = Resources.Load("Sounds/QuickVoice/voice4squishianstaken") as AudioClip;
        voices[VOICE_UNDERATTACK] = Resources.Load("Sounds/QuickVoice/voice5underattack") as AudioClip;
        voices[VOICE_WAVE] = Resources.Load("Sounds/QuickVoice/voice6wave") as AudioClip;
        voices[VOICE_TAKENOVER] = Resources.Load("Sounds/QuickVoice/voice7takenover") as AudioClip;
        voices[VOICE_DESTROYED] = Resources.Load("Sounds/QuickVoice/voice8destroyed") as AudioClip;
        voices[VOICE_SETTLED] = Resources.Load("Sounds/QuickVoice/voice9settled") as AudioClip;
        voices[VOICE_SQUISHDESTROYED] = Resources.Load("Sounds/QuickVoice/voice10squishdestroyed") as AudioClip;
        voices[VOICE_MANUAL] = Resources.Load("Sounds/QuickVoice/voice11manual") as AudioClip;
        voices[VOICE_SHIPLAUNCHED] = Resources.Load("Sounds/QuickVoice/voice12shiplaunch") as AudioClip;
        voices[VOICE_OUTOFFUEL] = Resources.Load("Sounds/QuickVoice/voice13outoffuel") as AudioClip;

        // Seconds after an alert is queued before the same alert may be queued again.
        voiceDelays[VOICE_OUTOFTIME] = 3;
        voiceDelays[VOICE_INVENTED] = 30;
        voiceDelays[VOICE_BUILDING] = 30;
        voiceDelays[VOICE_INVENTNEXT] = 240;
        voiceDelays[VOICE_SQUISHIANSTAKEN] = 10;
        voiceDelays[VOICE_UNDERATTACK] = 100;
        voiceDelays[VOICE_WAVE] = 100;
        voiceDelays[VOICE_TAKENOVER] = 10;
        voiceDelays[VOICE_DESTROYED] = 10;
        voiceDelays[VOICE_SETTLED] = 8;
        voiceDelays[VOICE_SQUISHDESTROYED] = 6;
        voiceDelays[VOICE_MANUAL] = 3;
        voiceDelays[VOICE_SHIPLAUNCHED] = 20;

        // A timer of -1 means no cooldown, so every alert can be requested at once except
        // VOICE_INVENTNEXT, which is held back 120 seconds.
        for (int i = 0; i < SoundManager.NUM_VOICES; i++)
        {
            voiceTimers[i] = -1;
        }
        voiceTimers[VOICE_INVENTNEXT] = 120;
    }

    /// <summary>
    /// Parses the shared properties text resource once and builds one entry per effect id.
    /// </summary>
    private void LoadSoundEffects()
    {
        Priralin.ConfigFileContents properties = Priralin.ConfigFileParser.ParseTextResource("Sounds/Sfx/_sfx_properties");

        sfxs[SoundManager.SFX_BATTLE] = LoadSoundEffects("battleonplanet", properties);
		sfxs[SoundManager.SFX_BOMB] = LoadSoundEffects("bomb", properties );
		sfxs[SoundManager.SFX_DEFLASERSHOT] = LoadSoundEffects("deflasershot", properties);
		sfxs[SoundManager.SFX_BOOSTER_BOMB] = LoadSoundEffects("booster_bomb", properties);
		sfxs[SoundManager.SFX_LASERHIT] = LoadSoundEffects("laserhit", properties);
		sfxs[SoundManager.SFX_NEGATIVE] = LoadSoundEffects("negative", properties);
		sfxs[SoundManager.SFX_PLANETEXPLOSION] = LoadSoundEffects("planetexp", properties);
		sfxs[SoundManager.SFX_BOOSTER_WORMHOLE] = LoadSoundEffects("booster_wormhole", properties);
		sfxs[SoundManager.SFX_SHIPEXPLOSION] = LoadSoundEffects("shipexp", properties);
		sfxs[SoundManager.SFX_SHIPLASER] = LoadSoundEffects("shiplaser", properties);
		sfxs[SoundManager.SFX_OPEN] = LoadSoundEffects("open", properties);
        sfxs[SoundManager.SFX_CLOSE] = LoadSoundEffects("close", properties);
        sfxs[SoundManager.SFX_SLOWDOWN] = LoadSoundEffects("slowdown", properties);
		sfxs[SoundManager.SFX_GAINED_E] = LoadSoundEffects("gained_e", properties);
		sfxs[SoundManager.SFX_USED_E] = LoadSoundEffects("used_e", properties);
		sfxs[SoundManager.SFX_ADD_TO_QUEUE] = LoadSoundEffects("add_to_queue", properties);
		sfxs[SoundManager.SFX_INVENTION_COMPLETE] = LoadSoundEffects("invention_complete", properties);
		sfxs[SoundManager.SFX_BUILDING_COMPLETE] = LoadSoundEffects("building_complete", properties);
		sfxs[SoundManager.SFX_POP_UP] = LoadSoundEffects("pop_up", properties);
		sfxs[SoundManager.SFX_SHIP_DEPLOYED] = LoadSoundEffects("ship_deployed", properties);
		sfxs[SoundManager.SFX_SELECT] = LoadSoundEffects("select", properties);
		sfxs[SoundManager.SFX_BOOSTER] = LoadSoundEffects("booster", properties);
		sfxs[SoundManager.SFX_WORMHOLE_DEPLOYED] = LoadSoundEffects("wormhole_deployed", properties);
		sfxs[SoundManager.SFX_SPACE_TIME_WAVE] = LoadSoundEffects("space_time_wave", properties);
    }

	/// <summary>
	/// Collects the base clip Sounds/Sfx/name plus numbered variations name_0, name_1 and so on. It
	/// then reads name_volume, name_force and name_loop from the properties.
	/// </summary>
	private SFXProperties LoadSoundEffects(String baseName, Priralin.ConfigFileContents properties)
	{
		SFXProperties newSoundEffect = new SFXProperties();

		List<AudioClip> allClips = new List<AudioClip>();

		AudioClip singleClip = Resources.Load("Sounds/Sfx/" + baseName) as AudioClip;
		if (singleClip != null)
		{
			allClips.Add(singleClip);
		}

		// Stops at the first missing number. With bomb, bomb_0 and bomb_1 present but bomb_2
		// absent, three clips load; if name_0 is absent, name_1 is never tried.
		int variationCount = 0;
		while (true)
		{
			AudioClip nextClip = Resources.Load("Sounds/Sfx/" + baseName + "_" + variationCount) as AudioClip;
			if (nextClip != null)
			{
				allClips.Add(nextClip);
			}
			else
			{
				break;
			}

			variationCount++;
		}

		// The array may be empty when neither the base clip nor any variation exists;
		// SelectSoundClip then logs an error.
		newSoundEffect.allVariations = allClips.ToArray();

		newSoundEffect.volume = properties.GetFloat(baseName + "_volume", 0.2F);
		newSoundEffect.forcePlay = properties.GetBool(baseName + "_force", false);
		newSoundEffect.loop = properties.GetBool(baseName + "_loop", false);
		return newSoundEffect;
	}

	/// <summary>
	/// Only records a target volume. UpdateMusic moves playingVolume toward it by at most the
	/// elapsed time per call, and only when no fade is running. Example: vol 1 with slider 5 gives
	/// 0.5 times MUSIC_TOP_VOLUME.
	/// </summary>
	public void ChangeVolume(float vol = 1.0f)
	{
        float sliderVol = UserSettings.musicVolume / 10f;
        vol *= sliderVol;
        vol *= game.MUSIC_TOP_VOLUME;

		if (playingVolume != vol)
		{
			changeVolume = vol;
		}
	}

    /// <summary>
    /// Returns a random variation for the id. When the id is out of range or has no clips, it logs
    /// and returns null.
    /// </summary>
    private AudioClip SelectSoundClip(int effectIndex)
	{
		AudioClip soundClip = null;
		if (effectIndex < NUM_SFX)
		{
			SFXProperties properties = sfxs[effectIndex];
			if (properties != null)
			{
				 soundClip = properties.GetRandomVariation();
			}
		}

		if (soundClip != null)
		{
			return soundClip;
		}

		Debug.LogError("Unable to find a sounf effect for index: "+effectIndex);
		return null;
	}

	/// <summary>
	/// Pushes the next-invention reminder 300 seconds out.
	/// </summary>
	public void Reset()
    {
        voiceTimers[VOICE_INVENTNEXT] = 300;
    }

    /// <summary>
    /// True when any channel is playing any variation of the effect; out-of-range ids or empty
    /// slots give false.
    /// </summary>
    public bool IsPlayingSFX(int effect)
    {
		if ((sfxs == null) || effect >= sfxs.Length || sfxs[effect]== null)
		{
			return false;
		}
		SFXProperties properties = sfxs[effect];

        for (int i = 0; i < NUM_SFX_CHANNELS; i++)
        {
            if (playingSfx[i].isPlaying)
			{
				if (properties.HasClip(playingSfx[i].clip))
				{
					return true;
				}
            }
        }

        return false;
    }

	/// <summary>
	/// Stops every channel playing any variation of the effect, so copies on several channels all
	/// stop.
	/// </summary>
	public void StopSFX(int effect)
	{
		if ((sfxs == null) || effect >= sfxs.Length || sfxs[effect]== null)
		{
			return;
		}
		SFXProperties properties = sfxs[effect];

		for (int i = 0; i < NUM_SFX_CHANNELS; i++)
		{
			if (playingSfx[i].isPlaying)
			{
				if (properties.HasClip(playingSfx[i].clip))
				{
					playingSfx[i].Stop();
				}
			}
		}
	}

    /// <summary>
    /// An overrideVolume below zero selects the effect's configured volume.
    /// </summary>
    public void PlaySFX(int effect, float overrideVolume = -1f)
    {
		if (game.SOUND_OFF)
        {
            return;
        }
		if ((effect >= sfxs.Length) || sfxs[effect] == null)
		{
			return;
		}

		SFXProperties properties = sfxs[effect];
		float volume = overrideVolume >= 0 ? overrideVolume : properties.volume;
		bool forceSound = properties.forcePlay;

        // The loop keeps the last idle channel found, so the highest-numbered idle one wins. If
        // none is idle, the choice stays on channel 0, which is then playing.
        AudioSource chosenAudio = playingSfx[0];
        for (int i = 0; i < NUM_SFX_CHANNELS; i++)
        {
            if (!playingSfx[i].isPlaying)
            {
                chosenAudio = playingSfx[i];
            }
        }

        // With every channel busy, ordinary effects are dropped. Forced effects take channels in
        // turn through forceIdx, but give up when that channel holds a looping sound rather than
        // cut it off.
        if (chosenAudio.isPlaying)
		{
			if (forceSound)
			{
				chosenAudio = playingSfx[forceIdx++];
				if (forceIdx >= NUM_SFX_CHANNELS)
				{
					forceIdx = 0;
				}
				
				if (chosenAudio.loop)
				{
					return;
				}
				chosenAudio.Stop();
			}
			else
			{
				return;
			}
		}

		// Final volume is the slider divided by 10 times the effect volume: slider 5 and volume
		// 0.2 give 0.1. The volume is set after Play.
		float vol = UserSettings.sfxVolume / 10f;
		chosenAudio.clip = SelectSoundClip(effect);
		chosenAudio.loop = properties.loop;

        chosenAudio.Play();
		chosenAudio.volume = vol * volume;
    }

    /// <summary>
    /// A paused clip does not count as playing, so this call leaves a paused clip and bPaused
    /// untouched.
    /// </summary>
    public void StopCommentry()
    {
        if ((playingCommentry != null) && playingCommentry.isPlaying)
        {
            playingCommentry.Stop();
            bPaused = false;
        }
    }

    /// <summary>
    /// Pauses rather than stops, so the Play call in ResumeCommentry continues from the same point.
    /// </summary>
    public void PauseCommentry()
    {
        if (playingCommentry.isPlaying)
        {
            playingCommentry.Pause();
            bPaused = true;
        }
    }

    public void ResumeCommentry()
    {
        if (playingCommentry != null)
        {
            if (bPaused == true)
            {
                playingCommentry.Play();
                bPaused = false;
            }
        }
    }

    /// <summary>
    /// idx is 1-based into introduction, and values below 1 only stop the current narration. A new
    /// request replaces any narration in progress.
    /// </summary>
    public void PlayIntro(int idx)
    {
        if (game.SOUND_OFF)
        {
            return;
        }
        else
        {
            if (idx < 1)
            {
                //When idx is below 1, stop playing current voice
                if (playingCommentry != null)
                {
                    playingCommentry.Stop();
                }

                return;
            }
            else
            {
                //Otherwise, play the new voice over
                if (playingCommentry != null)
                {
                    playingCommentry.Stop();
                }
                float vol = UserSettings.voiceVolume / 10f;
                playingCommentry.clip = introduction[idx - 1];
                playingCommentry.loop = false;
                playingCommentry.Play();
                playingCommentry.volume = vol;

                // When the invention popup is up, the screen is paused and the flow controller
                // asks for it, the clip starts and is paused at once, so it plays from its start
                // on ResumeCommentry.
                if ((game.MainScreen.InventedPopup != null) &&
                   ((game.MainScreen.Flags & RelativityScreen.Flag_Paused) != 0) && 
                   game.CurrentFlowController.PauseCommentaryOnPop())
                {
                    PauseCommentry();
                }
            }
        }
    }

    /// <summary>
    /// Science clips sit SCIENCE_VOICE_OFFSET slots in. Unlike level and tip voices, this call does
    /// not duck the music.
    /// </summary>
    public void PlayScienceIntro(int idx)
    {
        PlayIntro(SCIENCE_VOICE_OFFSET + idx);
    }

    public void PlayLevelVoice(int idx)
    {
        PlayIntro(LEVEL_VOICE_OFFSET + idx);
        // Ducks the music to VOL_REDUCE_TARGET for 15 seconds of elapsed time, counted down in
        // UpdateMusic.
        reduceMusicTime = 15f;
    }

    public void PlayTipVoice(int idx)
    {
        PlayIntro(TIP_VOICE_OFFSET + idx);
        reduceMusicTime = 15f;
    }

	/// <summary>
	/// Between alerts only the countdown runs. Once it reaches zero or below, the front alert
	/// plays, the 5-second gap restarts and the rest shift forward. Example: a queue of 2, 5, 9
	/// plays voices[2] and leaves 5, 9 with length 2.
	/// </summary>
	public void CheckVoiceQueue(float gameTime)
    {
        float realElapsed = gameTime;
        if (voiceCountdown > 0)
        {
            voiceCountdown -= realElapsed;
        }
        else
        {
            if (voiceQueueLength == 0)
            {
                return;
            }

            if (playingVoice != null)
            {
                playingVoice.Stop();
            }
            float vol = UserSettings.voiceVolume / 10f;
            playingVoice.clip = voices[voiceQueue[0]];
            playingVoice.loop = false;
            playingVoice.Play();
            playingVoice.volume = vol;

            voiceQueueLength--;
            voiceCountdown = 5;

            for (int i = 0; i < voiceQueueLength; i++)
            {
                voiceQueue[i] = voiceQueue[i + 1];
            }
        }
    }

    /// <summary>
    /// Per-frame entry point. It reads the stored sound-off flag on every call, so toggling the
    /// flag takes effect on the next frame.
    /// </summary>
    public void UpdateSoundManager(float gameTime)
	{
        int sound = PersistentData.GetInt("Priralin.SoundOff", 0);
        game.SOUND_OFF = (sound == 0) ? false : true;

        if (game.SOUND_OFF)
		{
            // The battle and booster loops still stop here when sound is switched off.
            UpdateBattleNoise();
            UpdateBoosterSound();
            return;
		}

        // Order: queued alerts, music fades and ducking, battle loop, booster sounds, then
        // cooldowns.
        CheckVoiceQueue(gameTime);

        UpdateMusic(gameTime);
        UpdateBattleNoise();
        UpdateBoosterSound();

        // Cooldowns tick down only while non-negative. With sound off they freeze, because the
        // early return skips this step.
        float elapsedSeconds = gameTime;
        for (int i = 0; i < SoundManager.NUM_VOICES; i++)
        {
            if (voiceTimers[i] >= 0)
            {
                voiceTimers[i] -= elapsedSeconds;
            }
        }
	}

	/// <summary>
	/// Picks the one booster effect that should sound for the player's ship this frame.
	/// </summary>
	private void UpdateBoosterSound()
	{
		Ship controlledShip = null;
		// controlledShip stays null unless sound is on, a screen exists and it is not paused,
		// which leaves activeBoosterSound at -1.
		if (!game.SOUND_OFF && (game.MainScreen != null) && ((game.MainScreen.Flags & RelativityScreen.Flag_Paused) == 0))
		{
			controlledShip = game.MainScreen.ControlledShip;
		}

		int activeBoosterSound = -1;
		if (controlledShip != null)
        {
            if (controlledShip.isUsingBooster)
            {
                activeBoosterSound = controlledShip.GetBoosterSoundEffect();
            }
		}

		// Only the controlled ship's current booster sound is kept playing. The other two booster
		// sounds are stopped every frame, and all three stop when the game is paused, sound is off
		// or there is no ship.
		if ((activeBoosterSound != -1) && !SoundManager.The().IsPlayingSFX(activeBoosterSound))
		{
			// The sound starts only when none of its variations is playing yet, so a running sound
			// is not restarted each frame.
			SoundManager.The().PlaySFX(activeBoosterSound);
		}

		if (activeBoosterSound != SoundManager.SFX_BOOSTER_WORMHOLE)
		{
			SoundManager.The().StopSFX(SoundManager.SFX_BOOSTER_WORMHOLE);
		}

		if (activeBoosterSound != SoundManager.SFX_BOOSTER_BOMB)
		{
			SoundManager.The().StopSFX(SoundManager.SFX_BOOSTER_BOMB);
		}

		if (activeBoosterSound != SoundManager.SFX_BOOSTER)
		{
			SoundManager.The().StopSFX(SoundManager.SFX_BOOSTER);
		}
	}

	/// <summary>
	/// Maps nearestBattle to a volume: 1 under 20, (100 - d) / 80 up to 100, and -1 beyond.
	/// Example: d = 60 gives 0.5, so with the sfx slider at 10 the loop plays at 0.4 * 0.5 = 0.2.
	/// </summary>
	public void UpdateBattleNoise()
    {
        if (game.SOUND_OFF)
        {
            if (playingBattle.isPlaying)
            {
                playingBattle.Stop();
            }
            return;
        }

		float battleVolume = -1;
		if (nearestBattle < BATTLE_FULL_RANGE)
		{
			battleVolume = 1;
		}
		else if (nearestBattle < BATTLE_OUTER_RANGE)
		{
			battleVolume = (BATTLE_OUTER_RANGE -nearestBattle)/80;
		}

		// A paused or missing screen forces silence.
		if ((game.MainScreen == null) || ((game.MainScreen.Flags & RelativityScreen.Flag_Paused) != 0))
		{
			battleVolume = 0;
		}

		// Below 0.01, which is reached past about d = 99.2, the loop stops instead of playing
		// inaudibly.
		if (battleVolume > 0.01f)
		{
			if (!playingBattle.isPlaying)
			{
				float vol = UserSettings.sfxVolume / 10f;
				playingBattle.clip = SelectSoundClip(SFX_BATTLE);
				playingBattle.loop = true;
				playingBattle.Play();
				// On the first frame the sfx slider sets the volume. Later frames scale it by
				// distance as well.
				playingBattle.volume = vol*VOL_REDUCE_TARGET;
			}
			else
			{
				playingBattle.volume = VOL_REDUCE_TARGET * battleVolume * UserSettings.sfxVolume / 10f;
			}
		}
		else if (playingBattle.isPlaying)
		{
			playingBattle.Stop();
		}
    }

    /// <summary>
    /// Debug menu handler. Pressing flips the stored flag between 0 and 1 and stops narration and
    /// music. The label shows SOUND ON while the flag is 1, which UpdateSoundManager reads as sound
    /// off.
    /// </summary>
    public static void DebugMenuOptionSoundOff(out string buttonText, bool pressed)
    {
        int sound = PersistentData.GetInt("Priralin.SoundOff", 0);
        if (pressed == true)
        {
            sound = (sound == 0) ? 1 : 0;
            PersistentData.SetInt("Priralin.SoundOff", sound);

            SoundManager.The().StopCommentry();
            SoundManager.The().StopMusic();
        }
        buttonText = (sound == 1) ? "SOUND ON" : "SOUND OFF";
    }

    /// <summary>
    /// Queues an alert if the flow controller allows commentary, or unconditionally for
    /// VOICE_SHIPLAUNCHED. Its cooldown must have run out and fewer than three alerts may be
    /// waiting. The cooldown starts here, so repeated requests during it are ignored even while the
    /// first is still queued.
    /// </summary>
    public void RequestVoice(int idx)
    {
        if (game.CurrentFlowController == null)
            return;

        if (game.CurrentFlowController.ActionAllowed(FlowController.Action_PlayVoice, FlowController.Area_Commentary) || idx == VOICE_SHIPLAUNCHED)
        {
            if (voiceTimers[idx] < 0)
            {
                if (voiceQueueLength < VOICE_QUEUE_LENGTH)
                {
                    voiceQueue[voiceQueueLength] = idx;
                    voiceQueueLength++;
                    voiceTimers[idx] = voiceDelays[idx];
                }
            }
        }
    }

	/// <summary>
	/// Lazily builds the single instance. The fields assigned here fix which AudioSource serves
	/// which role, and all later play calls rely on them being set.
	/// </summary>
	public static SoundManager The()
	{
        if (instance == null)
        {
            GameObject container = new GameObject("SoundManager");
            instance = container.AddComponent<SoundManager>();
            instance.playingBackground = container.AddComponent<AudioSource>();
            instance.playingVoice = container.AddComponent<AudioSource>();
            instance.playingCommentry = container.AddComponent<AudioSource>();
            instance.playingBattle = container.AddComponent<AudioSource>();
			for (int i = 0; i < NUM_SFX_CHANNELS; i++)
			{
				instance.playingSfx[i] = container.AddComponent<AudioSource>();
			}
            instance.LoadContent();
        }

        // Logs and returns null when the music source is missing.
        if ((instance == null) || (instance.playingBackground == null))
        {
			Debug.LogError("SoundManager creation failed");
            return null;
        }

        return instance;
	}

	/// <summary>
	/// Eight tracks held 0-based. Track numbers passed to PlayMusic are 1-based, so number 6 is
	/// Ambience_Majestic and number 8 is Music_Time_Bomb_Loop, the only looping track.
	/// </summary>
	private void LoadMusic()
    {
        background = new AudioClip[8];
        soundLoops = new bool[8];
        background[0] = Resources.Load("Sounds/Music/GloryInBattle") as AudioClip;
        soundLoops[0] = false;
        background[1] = Resources.Load("Sounds/Music/BackgroundMusic02") as AudioClip;
        soundLoops[1] = false;
        background[2] = Resources.Load("Sounds/Music/NaughtyTrain") as AudioClip;
        soundLoops[2] = false;
        background[3] = Resources.Load("Sounds/Music/SpaceTheme") as AudioClip;
        soundLoops[3] = false;
        background[4] = Resources.Load("Sounds/Music/Place_Of_Magic_full_mix_wav") as AudioClip;
        soundLoops[4] = false;
        background[5] = Resources.Load("Sounds/Music/Ambience_Majestic") as AudioClip;
        soundLoops[5] = false;
        background[6] = Resources.Load("Sounds/Music/Level_Finished") as AudioClip;
        soundLoops[6] = false;
        background[7] = Resources.Load("Sounds/Music/Music_Time_Bomb_Loop") as AudioClip;
        soundLoops[7] = true;
    }

    /// <summary>
    /// Chooses track 6 unless the flow controller allows random music. In that case it picks any of
    /// tracks 1 to 6, since Range(1, 7) excludes 7.
    /// </summary>
    public void PlayRandomMusic()
    {
        int idx = 6;
        if (game.CurrentFlowController != null)
        {
            if (game.CurrentFlowController.CanPlayRandom() == true)
            {
                idx = UnityEngine.Random.Range(1, 7);
            }
        }
        SoundManager.The().PlayMusic(idx, 1f, 1f);
    }

    /// <summary>
    /// Starts track 8 with a 0.2-second fade; StopSpaceTimeBombLoop ends it by switching to other
    /// music.
    /// </summary>
    public void StartSpaceTimeBombLoop()
    {
        PlayMusic(8, 0.2f, 1f);
    }

    public void StopSpaceTimeBombLoop()
    {
        PlayRandomMusic();
    }

    public void PlayLevelEndedMusic()
    {
        // Starts track 7 with a near-instant 0.01-second fade.
        SoundManager.The().PlayMusic(7, 0.01f, 1f);
    }

    /// <summary>
    /// When the current track has ended, this requests track 6, unless track 6 itself just ended,
    /// in which case a random track follows. Finished tracks therefore alternate with track 6.
    /// </summary>
    public void UpdateMusic(float elapsed)
    {
        if (game.SOUND_OFF)
        {
            return;
        }

        if ((playingBackground != null) && !playingBackground.isPlaying)
        {
            if (playingBackground.clip != background[5])
            {
                SoundManager.The().PlayMusic(6, 1f, 1f);
            }
            else
            {
                PlayRandomMusic();
            }
        }

        // Sets the baseline before any fade or ramp below adjusts it; ducking multiplies in at the
        // end.
        playingBackground.volume = playingVolume;
        // Fades out the old track while a different one waits: volume scales by the remaining fade
        // time over the total. When the fade runs out, the new track starts with its own fade-in,
        // 2 seconds for track 1 and 0.5 seconds otherwise.
        if (requestedBackIdx != playingBackIdx)
        {
            currFadetime -= elapsed;
            if (currFadetime < 0f)
            {
                float newFadeTime = 0f;
                if (requestedBackIdx == 1)
                {
                    newFadeTime = 2f;
                }
                else
                {
                    newFadeTime = 0.5f;
                }

                ForcePlayMusic(requestedBackIdx, newFadeTime, requestedVolume);
            }
            else
            {
                playingBackground.volume = playingVolume * currFadetime / totalFadeTime;
            }
        }
        else if (totalFadeTime>0)
        {
            // Fades in after ForcePlayMusic: volume rises as (total - remaining) / total, so at
            // 0.25 seconds into a 0.5-second fade it is at half. Finishing the fade also drops any
            // pending volume target.
            currFadetime -= elapsed;
			if (currFadetime < 0f)
			{
                playingBackground.volume = playingVolume;
				changeVolume = -1;
				totalFadeTime = -1;
			}
			else
			{
				playingBackground.volume = playingVolume * (totalFadeTime-currFadetime) / totalFadeTime;
			}
		}
		else if (changeVolume >= 0)
		{
			// With no fade running, playingVolume steps toward changeVolume by at most the elapsed
			// time and snaps to it when within that step. With elapsed 0.1, a gap of 0.05 closes
			// at once, while a gap of 0.3 moves by 0.1 per call.
			float delta = changeVolume-playingVolume;
			float maxChange = elapsed;
			if (delta < maxChange && delta > -maxChange)
			{
				playingVolume = changeVolume;
				changeVolume = -1;
			}
			else
			{
				if (delta < 0)
				{
					delta = -maxChange;
				}
				else
				{
					delta = maxChange;
				}

				playingVolume += delta;
			}

            playingBackground.volume = playingVolume;
		}

		// volReduce ramps toward 0.4 while reduceMusicTime is positive and back toward 1
		// afterwards, by at most the elapsed time per call, so full ducking takes about 0.6
		// seconds.
		float volReduceTarget = 1f;
		if (reduceMusicTime>0)
		{
			volReduceTarget = VOL_REDUCE_TARGET;
			reduceMusicTime -= elapsed;
		}

		float deltaReduce = volReduceTarget-volReduce;
		float maxReduceChange = elapsed;
		if (deltaReduce < maxReduceChange && deltaReduce > -maxReduceChange)
		{
			volReduce = volReduceTarget;
		}
		else
		{
			if (deltaReduce < 0)
			{
				deltaReduce = -maxReduceChange;
			}
			else
			{
				deltaReduce = maxReduceChange;
			}

			volReduce += deltaReduce;
		}

        playingBackground.volume *= volReduce;
    }

    /// <summary>
    /// Scales vol by the slider and MUSIC_TOP_VOLUME. If the same track is playing, only the volume
    /// is retargeted; if a different track is playing, a fade-out handled by UpdateMusic begins; if
    /// nothing is playing, the track starts at once. The invention reminder reset and the ducking
    /// snap happen even when sound is off.
    /// </summary>
    public void PlayMusic(int idx, float fadetime, float vol)
    {
        float sliderVol = UserSettings.musicVolume / 10f;
        if (reduceMusicTime>0)
        {
            volReduce = VOL_REDUCE_TARGET;
        }
        else
        {
            volReduce = 1;
        }

        vol = vol * sliderVol;
        vol *= game.MUSIC_TOP_VOLUME;
        voiceTimers[SoundManager.VOICE_INVENTNEXT] = 120;

        if (game.SOUND_OFF)
        {
            return;
        }

        if (playingBackground.isPlaying)
        {
			if (idx == playingBackIdx)
			{
				if (playingVolume!=vol)
				{
					changeVolume = vol;
				}
				// Cancels any fade so that UpdateMusic reaches the volume ramp branch.
				totalFadeTime = -1;
			}
			else
			{
				totalFadeTime = fadetime;
				currFadetime = fadetime;
				requestedVolume = vol;
				requestedBackIdx = idx;
			}
		}
		else
		{
			ForcePlayMusic(idx, fadetime, vol);
		}
    }

    /// <summary>
    /// Starts track idx (1-based) immediately and sets both track numbers to it. A positive
    /// fadetime starts the track silent for UpdateMusic to fade in; zero or less sets the volume
    /// straight away with ducking applied. Returns false if there is no source or the clip did not
    /// load.
    /// </summary>
    private bool ForcePlayMusic(int idx, float fadetime, float vol)
    {
        if (playingBackground == null)
        {
            Debug.LogError("Audio source does not exist");
            return false;
        }

        if (playingBackground.isPlaying)
        {
            playingBackground.Stop();
        }

        AudioClip selectedMusic = background[idx - 1];
        if (selectedMusic== null)
        {
			Debug.LogError("Error loading music "+idx);
			return false;
        }

        playingBackground.clip = selectedMusic;
        playingBackground.loop = soundLoops[idx-1];
        playingBackground.Play();
        requestedBackIdx = idx;
        playingBackIdx = idx;

		playingVolume = vol;

		totalFadeTime = fadetime;
		currFadetime = fadetime;
		if (fadetime > 0)
		{
	        playingBackground.volume = 0;
		}
		else
		{
			playingBackground.volume = vol*volReduce;
		}

		return true;
    }

    /// <summary>
    /// Leaves the requested track and fade state unchanged. If sound is on, UpdateMusic then starts
    /// track 6, or a random track, on its next call.
    /// </summary>
    public void StopMusic()
    {
        if ((playingBackground != null) && playingBackground.isPlaying)
        {
            playingBackground.Stop();
        }
    }

}
