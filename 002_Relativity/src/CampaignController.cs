/*
 * Runs a campaign: it holds the current level, loads each level's layout from a text asset, builds
 * the galaxy, checks for a win or a loss every frame, times the tutorial tips, and saves and
 * restores its own state. Update runs the level 1 weapon script, calls base.Update, tests the win
 * rule encoded in planetsToComplete, handles failure, counts down the tips, and finally calls
 * ChangeLevel once GotToNextLevel, GoToLevel or RestartLevel has set bChangeLevel. ChangeLevel
 * resets shared state, parses the level file into start flags and counts, then creates and seeds
 * the galaxy. SaveData and LoadData must handle the same fields in the same order before passing
 * to the base class.
 */
using System.IO;
using UnityEngine;

public class CampaignController : FlowController
{
    public const int LAST_LEVEL = 21;

    /// <summary>
    /// Campaign level number, 1 to LAST_LEVEL. It picks the level file, the hints, the voice, the
    /// music track and the per-level stat keys.
    /// </summary>
    private int level = 0;
    /// <summary>
    /// Win goal. A plain value means this many human planets. 999 also counts as a win when the
    /// alien god has no planets left. Values above 10000 mean "survive N seconds", where N is the
    /// value minus 10000; for example, 10300 is 300 seconds.
    /// </summary>
    private int planetsToComplete = 0;
    public bool fromSingle = false;  // used for frontend return it.

    public int planetsSettled = 0;
    public int planetsDestroyed = 0;
    public int shipsDestroyed = 0;

    public const int NUM_TIPS = 10;
    // Tips 3 and 9 have voices (Sounds/Voiceover/Tip3, Tip9) and show every time; tip 6 is fired
    // from ShipDestroyed, as tipLevels[6] says.
    public const int TIP_INITIATE_WEAPON = 3;
    public const int TIP_TIMEOUT_SHIPS = 6;
    public const int TIP_MONSTERS_BREED = 9;

    /// <summary>
    /// Level on which each tip counts down in CheckTips. The values 1000 and 2000 never equal a
    /// campaign level, so CheckTips never fires those tips; tips 5 and 6 are fired by events
    /// instead. The value -1 marks a tip as already shown.
    /// </summary>
    public int[] tipLevels = new int[NUM_TIPS];
    /// <summary>
    /// Seconds of play on the tip's level before the tip shows. Reset does not touch the tip
    /// arrays, so tip progress carries over restarts and level changes.
    /// </summary>
    public float[] tipTimers = new float[NUM_TIPS];

    /// <summary>
    /// Drives the level 1 weapon script in Update. It starts at -1000, which is below every band
    /// the script checks, so nothing happens until LevelOneAddSquisians sets it to 70.
    /// </summary>
    public float weaponTimer = -1000;

    /// <summary>
    /// Invention and build flags taken from the level file. Reset and ChangeLevel copy the
    /// invention flags into the live inventionFlags.
    /// </summary>
    protected int[] startInventionFlags = new int[RelativityGame.NumInventions];

    protected int[] startBuildFlags = new int[RelativityGame.NumBuilds];

    public CampaignController()
        : base()
    {
        Init(1);
    }

    public CampaignController(int startlevel)
        : base()
    {
        Init(startlevel);
    }

    public int Level
        { get { return level; } set { level = value; } }

    public override int GetLevel()
        { return level; }

    private void Init(int startlevel)
    {
        level = startlevel;
        // planetsToComplete starts at 10 until ChangeLevel reads the real goal from the
        // level file.
        planetsToComplete = 10;
        Type = FlowType_Campaign;
        game.BuildModifier = 1.0f;
        if (game.DEV_SETUP)
        {
            // In dev setups, building is ten times faster.
            game.BuildModifier = 10.0f;
        }

        for (int i = 0; i < RelativityGame.NumInventions; i++)
        {
            startInventionFlags[i] = 0;
        }
        for (int i = 0; i < RelativityGame.NumBuilds; i++)
        {
            startBuildFlags[i] = 0;
        }

        tipLevels[0] = 1;
        tipTimers[0] = 40.0f;
        tipLevels[1] = 2000;
        tipTimers[1] = 140.0f;
        tipLevels[2] = 1;
        tipTimers[2] = 340.0f;
        tipLevels[3] = 1000;
        tipTimers[3] = 100.0f;
        tipLevels[4] = 3;
        tipTimers[4] = 480.0f;
        tipLevels[5] = 1000;
        tipTimers[5] = 100.0f;
        tipLevels[6] = 1000;
        tipTimers[6] = 100.0f;
        tipLevels[7] = 6;
        tipTimers[7] = 300.0f;
        tipLevels[8] = 9;
        tipTimers[8] = 200.0f;
        tipLevels[9] = 1000;
        tipTimers[9] = 100.0f;

        fromSingle = false;

        // Reset needs the start flags already zeroed, because it copies them into inventionFlags.
        Reset();
        game.The.Reset();
    }

    public override int GetFrom()
    {
        // Returns 0 before the final level and 1 on it, matching the third argument that
        // LevelComplete passes to PauseMenuPopup.
        if (level < CampaignController.LAST_LEVEL)
        { return 0; }
        else
        { return 1; }
    }

    public override bool PauseCommentaryOnPop()
    {
        return false;
    }

    public override bool CanPlayRandom()
    {
        return true;
    }

    // Campaign in time based victory? ( single player in time based anyway...)

    public override int TimerSeconds()
    {
        // Only time-based levels show a countdown. For example, with planetsToComplete 10300 and
        // TimePlayed 120 this returns 180. The result goes negative once the time has passed; -1
        // means no timer.
        if (planetsToComplete > 10000)
        {
            float toplay = planetsToComplete - 10000;

            return (int)(toplay - game.CurrentFlowController.TimePlayed);
        }
        return -1;
    }

    /// <summary>
    /// Clears per-attempt state only. The level, planetsToComplete, the start flags and the tips
    /// all survive, which lets ChangeLevel call this before reading the next level file.
    /// </summary>
    public void Reset()
    {
        Type = FlowType_Campaign;
        for (int i = 0; i < MaxInventionQueueSize; i++)
        {
            inventionQueue[i] = -1;
        }
        for (int i = 0; i < RelativityGame.NumInventions; i++)
        {
            inventionWorkDone[i] = 0.0f;
        }
        GetStartInventionFlags(inventionFlags);
        numInventionQueue = 0;
        inventionPopOpen = false;
        timePlayed = 0.0f;
        game.BuildModifier = 1.0f;
        if (game.DEV_SETUP)
        {
            game.BuildModifier = 10.0f;
        }

        planetsSettled = 0;
        planetsDestroyed = 0;
        shipsDestroyed = 0;
        // Turns off the level 1 weapon script until the Squishians are added again.
        weaponTimer = -1000;

        CameraPan.singleton.zoomChanged = false;
    }

    public override void OnDeactivate()
    {
        // Drops the per-campaign arrays. SaveData, LoadData, CheckTips and the event handlers
        // index them, so they cannot run on this controller afterward.
        startInventionFlags = null;
        startBuildFlags = null;
        tipLevels = null;
        tipTimers = null;
    }

    /// <summary>
    /// Writes the fields in a fixed order. LoadData reads each one back with a single ReadLine in
    /// exactly this order, so any new field must go into both methods at the same position, before
    /// the call to the base class.
    /// </summary>
    public override void SaveData(StringWriter sw)
    {
        HelperFunctions.Write(sw, level);
        HelperFunctions.Write(sw, planetsToComplete);

        for (int i = 0; i < RelativityGame.NumInventions; i++)
        {
            HelperFunctions.Write(sw, startInventionFlags[i]);
        }
        for (int i = 0; i < RelativityGame.NumBuilds; i++)
        {
            HelperFunctions.Write(sw, startBuildFlags[i]);
        }

        for (int i = 0; i < NUM_TIPS; i++)
        {
            HelperFunctions.Write(sw, tipLevels[i]);
            HelperFunctions.Write(sw, tipTimers[i]);
        }

        HelperFunctions.Write(sw, planetsSettled);
        HelperFunctions.Write(sw, planetsDestroyed);
        HelperFunctions.Write(sw, shipsDestroyed);

        HelperFunctions.Write(sw, weaponTimer);

        base.SaveData(sw);
    }

    public override void LoadData(TextReader sr)
    {
        string sLine = sr.ReadLine();
        level = System.Convert.ToInt32(sLine);

        sLine = sr.ReadLine();
        planetsToComplete = System.Convert.ToInt32(sLine);

        for (int i = 0; i < RelativityGame.NumInventions; i++)
        {
            sLine = sr.ReadLine();
            startInventionFlags[i] = System.Convert.ToInt32(sLine);
        }
        for (int i = 0; i < RelativityGame.NumBuilds; i++)
        {
            sLine = sr.ReadLine();
            startBuildFlags[i] = System.Convert.ToInt32(sLine);
        }

        for (int i = 0; i < NUM_TIPS; i++)
        {
            sLine = sr.ReadLine();
            tipLevels[i] = System.Convert.ToInt32(sLine);
            sLine = sr.ReadLine();
            // Floats are parsed with the invariant culture, so a saved "40.5" reads back the same
            // on any system locale.
            tipTimers[i] = (float)System.Convert.ToDouble(sLine, System.Globalization.CultureInfo.InvariantCulture);
        }

        sLine = sr.ReadLine();
        planetsSettled = System.Convert.ToInt32(sLine);

        sLine = sr.ReadLine();
        planetsDestroyed = System.Convert.ToInt32(sLine);

        sLine = sr.ReadLine();
        shipsDestroyed = System.Convert.ToInt32(sLine);

        sLine = sr.ReadLine();
        weaponTimer = (float)System.Convert.ToDouble(sLine, System.Globalization.CultureInfo.InvariantCulture);

        base.LoadData(sr);

        // Loading does not go through ChangeLevel, so the level's background music is restarted
        // here.
        ChangeToBackGroundForLevel();
    }

    public override void FillContextHint(TextPopup infoPop)
    {
        // Picks the hint text by level. Levels without a case here (11 to 14 and 16 to 21) get the
        // same generic text as level 10.
        switch (level)
        {
            case 1:
                {
                    // On level 1 the hint switches from expansion advice to the spacetime bomb
                    // once the player holds three planets. This matches the three-planet cap that
                    // ChangeLevel applies on level 1.
                    if (game.Gods[God.GOD_HUMAN].NumPlanets < 3)
                    {
                        infoPop.AddText("You need to build ships from the build menu and fly them to the planets that appear green on the map. Inventing engine upgrades would help you out.", 0);
                    }
                    else
                    {
                        infoPop.AddText("Open the weapons menu on a planet and launch the spacetime bomb. Fly it as close as you can get it to the pink enemy planets.", 0);
                    }
                }
                break;
            case 2:
                {
                    infoPop.AddText("Takeover any habitable planets. Invent starship lasers and as many ship upgrades as you can. Then build as many ships as possible and fly them into the pink planets.", 0);
                }
                break;
            case 3:
                {
                    infoPop.AddText("Build and then upgrade defence lasers. Build lots of ships, but dont attack with them! Either keep them on your planets as a last line of defence or go out on patrol.", 0);
                }
                break;
            case 4:
                {
                    infoPop.AddText("There are several ways to win on this level. You could upgrade your ships and send loads of them in using the autopilot. You could invent space/time bombs and trash the enemy with them. Either way you'll probably want to manually fly a couple of ships in first to shoot out their defence drones.", 0);
                }
                break;
            case 5:
                {
                    infoPop.AddText("Build defence lasers to defend yourself then upgrade your ships,and fly them in, taking out defence drones with your lasers. Once you've knocked out a few drones you can send in several more ships with the autopilot.", 0);
                }
                break;
            case 6:
                {
                    infoPop.AddText("The key to this level is to place a few wormhole devices near to your planets to protect you from any space/time waves the enemy may send out. Then defend against attacks while upgrading you your tech to the point where you can successfully strike back.", 0);
                }
                break;
            case 7:
                {
                    infoPop.AddText("First deploy a couple of wormhole devices near to your planets to protect you from space/time waves. Then ... either attack his planets quickly or take over as many planets as you can and build up more slowly.", 0);
                }
                break;
            case 8:
                {
                    infoPop.AddText("There is no point trying to expand or attack his planets. You just need to shoot and sneak you way through to the available habitable planets.", 0);
                }
                break;
            case 9:
                {
                    infoPop.AddText("You need to build defence lasers on your planets and fire off a few wormholes for defence. Then take to space in your ships and hold them off with your lasers.", 0);
                }
                break;
            case 10:
                {
                    infoPop.AddText("No clues here! Just use what you've learnt.", 0);
                }
                break;
            case 15:
                {
                    infoPop.AddText("Try putting a wormhole entrance in the path of an enemy planet... and the exit, well, use your imagination.", 0);
                }
                break;
            default:
                {
                    infoPop.AddText("No clues here! Just use what you've learnt.", 0);
                }
                break;
        }
    }

    public override void GotToNextLevel()
    {
        // The guard makes repeated calls before the next Update advance only one level.
        // ChangeLevel itself runs later, from Update.
        if (!bChangeLevel)
        {
            bChangeLevel = true;
            level++;

            // Past the final level, control returns to the front end. bChangeLevel is still left
            // set.
            if (level > LAST_LEVEL)
            {
                game.The.StartFrontEnd();
            }
        }
    }

    public void GoToLevel(int level)
    {
        // Sets the level with no range check; Update's ChangeLevel then loads that level's file.
        this.level = level;

        bChangeLevel = true;
    }

    public override string GetSaveInfo()
    {
        string info = "Level " + level;
        // A space is added for one-digit levels to help line up the time column.
        if (level < 10) { info += " "; };
        info += "                  Time Played: " + HelperFunctions.TimeToString(timePlayed);
        return info;
    }

    public override void RestartLevel()
    {
        IsLevelFailed = false;
        IsLevelComplete = false;

        // The level number is unchanged, so ChangeLevel reloads the same level file.
        if (!bChangeLevel)
        {
            bChangeLevel = true;
        }
    }

    public override void GetStartBuildFlags(int[] buildFlags)
    {
        for (int i = 0; i < RelativityGame.NumBuilds; i++)
        {
            buildFlags[i] = startBuildFlags[i];
        }
    }

    public override void GetStartInventionFlags(int[] inventionFlags)
    {
        for (int i = 0; i < RelativityGame.NumInventions; i++)
        {
            inventionFlags[i] = startInventionFlags[i];
        }
    }
    public void CheckTips(float elapsed)
    {
        for (int i = 0; i < NUM_TIPS; i++)
        {
            // A tip counts down only while the current level equals its tipLevels entry. For
            // example, tip 0 shows after 40 seconds of level 1.
            if (level == tipLevels[i])
            {
                tipTimers[i] -= elapsed;
                if (tipTimers[i] < 0)
                {
                    if (game.MainScreen.ControlledShip == null) // dont give newbie tips when I'm busy playing
                    {
                        game.MainScreen.Tip(i);
                        // Setting the entry to -1 stops the tip from matching any level, so it
                        // shows once per campaign.
                        tipLevels[i] = -1;
                    }
                    else
                    {
                        tipTimers[i] = 5;  // give me another few seconds
                    }
                }
            }
        }
    }

    public void UpdateStatLevels()
    {
        // Keeps per-level bests in persistent storage under the level number. For example, a
        // stored 4 and a run with 6 stores 6, while a run with 3 leaves the 4. Destroyed alien
        // ships are stored under the "EnemiesDestroyed_" key.
        int curPlanetsDestroyed = PersistentData.GetInt("PlanetsDestroyed_" + level, 0);
        if (planetsDestroyed > curPlanetsDestroyed)
        {
            PersistentData.SetInt("PlanetsDestroyed_" + level, planetsDestroyed);
        }

        int curPlanetsSettled = PersistentData.GetInt("PlanetsSettled_" + level, 0);
        if (planetsSettled > curPlanetsSettled)
        {
            PersistentData.SetInt("PlanetsSettled_" + level, planetsSettled);
        }

        int curShipsDestroyed = PersistentData.GetInt("EnemiesDestroyed_" + level, 0);
        if (shipsDestroyed > curShipsDestroyed)
        {
            PersistentData.SetInt("EnemiesDestroyed_" + level, shipsDestroyed);
        }
    }

    public void LevelComplete()
    {
        // The final level opens the pause popup with the value 1 instead of 0, as GetFrom does.
        if (level < LAST_LEVEL)
        {        
            game.MainScreen.PausePopup = new PauseMenuPopup(true, false, 0, false);
        }
        else
        {
            game.MainScreen.PausePopup = new PauseMenuPopup(true, false, 1, false);
        }
        IsLevelComplete = true;
        SoundManager.The().PlayLevelEndedMusic();
        // Resets E_GAIN_THIS_LEVEL to 0 in persistent storage on every completed level.
        PersistentData.SetInt("E_GAIN_THIS_LEVEL", 0);

        UpdateStatLevels();
    }

    /// <summary>
    /// Turns up to three unowned planets into Squishian planets and switches level 1 into its
    /// second phase: win by wiping out the alien planets, with the weapon script started.
    /// </summary>
    public void LevelOneAddSquisians()
    {
        int squishAr = 3;
        Planet[] planets = new Planet[squishAr];
        float[] xpositions = new float[squishAr];

        // Slots start empty at -1. Only a planet whose x is below 1 gives a key above -1, so only
        // such planets can fill a slot.
        for(int i = 0; i < squishAr; i++)
        {
            planets[i] = null;
            xpositions[i] = -1;
        }

        for(RelativityObject ofind = game.TheGalaxy.HeavyObjectListHead; ofind != null; ofind = ofind.Next)
        {
            if (ofind.Type == RelativityObject.ObjectType_Planet && ofind.OwnerGod < 0)
            {
                // Negating x sorts the planets furthest toward negative x first. The arrays stay
                // in descending key order.
                float xpos = -ofind.Position.x;

                for (int i = 0; i < squishAr; i++)
                {
                    // This is an insertion sort that keeps only three entries: a larger key shifts
                    // the lower entries down and drops the last one. For example, x = -50, -20,
                    // -80 give keys 50, then [50, 20], then [80, 50, 20].
                    if (xpos > xpositions[i])
                    {
                        for(int j = squishAr-1; j > i; j--)
                        {
                            planets[j] = planets[j - 1];
                            xpositions[j] = xpositions[j - 1];
                        }

                        planets[i] = (Planet)ofind;
                        xpositions[i] = xpos;
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < squishAr; i++)
        {
            if (planets[i] != null)
            {
                planets[i].SetSquishianPlanet();
                // Population starts above the maximum by 900, 1000 and 1100 for slots 0, 1 and 2.
                planets[i].PlayerPlanet.Population = planets[i].MaxPopulation + 900 + 100 * i;
            }
        }
        
        // 999 can't be met by planet count, so the Update branch that checks for zero alien
        // planets becomes the real win rule.
        planetsToComplete = 999;
        // 70 starts the script: 40 seconds until the weapon tip at 30, then 30 seconds until the
        // breeding tip at 0.
        weaponTimer = 70;
    }

    public override void Update(float gameTime)
    {
        float frameTime = gameTime;

        // The automatic-barriers flag is forced on every frame.
        game.MainScreen.Flags |= RelativityScreen.Flag_BarriersAutomatic;

        // The level 1 weapon script runs only while tip messaging is unlocked, so it stops once a
        // win locks it.
        if (level == 1 &&
            (game.MainScreen.Flags & RelativityScreen.Flag_LockTipMessaging) == 0)
        {
            if (weaponTimer > 30)
            {
                weaponTimer -= frameTime;
                if (weaponTimer <= 30)
                {
                    game.MainScreen.Tip(TIP_INITIATE_WEAPON);
                    SoundManager.The().PlayTipVoice(TIP_INITIATE_WEAPON);
                }
            }
            else if (weaponTimer > 0)
            {
                weaponTimer -= frameTime;
                if (weaponTimer <= 0)
                {
                    game.MainScreen.Tip(TIP_MONSTERS_BREED);
                    SoundManager.The().PlayTipVoice(TIP_MONSTERS_BREED);
                }
            }
            else if (weaponTimer > -100)
            {
                // From 0 down to -15 the timer keeps counting, and FirstTimeBuilt(10) is called
                // once when it crosses -15. After that the timer stops decrementing and stays
                // between -15 and -100, so the bomb refill below runs every frame for the rest of
                // the level.
                if (weaponTimer > -15)
                {
                    weaponTimer -= frameTime;
                    if (weaponTimer <= -15)
                    {
                        game.MainScreen.FirstTimeBuilt(10);
                    }
                }
                for (int i = 0; i < game.Gods[God.GOD_HUMAN].NumPlanets; i++)
                {
                    if (game.Gods[God.GOD_HUMAN].Planets[i].PlayerPlanet.NumSpaceTimeBombs < 1)
                    {
                        // Any human planet with no spacetime bombs left is refilled to 4.
                        game.Gods[God.GOD_HUMAN].Planets[i].PlayerPlanet.NumSpaceTimeBombs = 4;
                    }
                }
            }
        }

        base.Update(gameTime);

        // A win sets this flag, so after a win nothing below runs, including ChangeLevel, until
        // the flag is cleared.
        if ((game.MainScreen.Flags & RelativityScreen.Flag_LockTipMessaging) != 0)
        {
            return;
        }

        // Three win rules apply: enough human planets, no alien planets when the goal is 999, or
        // surviving past the time limit when the goal is above 10000.
        bool won = game.Gods[God.GOD_HUMAN].NumPlanets >= planetsToComplete;
        if (planetsToComplete == 999)
        {
            if (game.Gods[God.GOD_ALIEN].NumPlanets == 0)
            {
                won = true;
            }
        }
        if (planetsToComplete > 10000)
        {
            float toplay = planetsToComplete - 10000;

            if (game.CurrentFlowController.TimePlayed > toplay)
            {
                won = true;
            }
        }

        // planets captured and time elapsed special for level 1
        if (won && level == 1 && planetsToComplete < 100)
        {
            // The first level 1 win only starts the Squishian phase. That call sets the goal to
            // 999, so this branch never repeats.
            LevelOneAddSquisians();
            won = false;
        }

        if (!bChangeLevel && !IsLevelComplete && won)
        {
            bool win_f = true;
            game.MainScreen.Flags |= (RelativityScreen.Flag_LockLeftButtons | RelativityScreen.Flag_LockTipMessaging);
            if (win_f)
            {
                // LevelsComplete holds the highest level finished so far.
                int lvlComp = PersistentData.GetInt("LevelsComplete", 0);
                game.MainScreen.ControlledShip = null;

                // also track progress for analytics
                game.Log("Level_Complete" + level);

                // The reward is paid only the first time a level beats the stored LevelsComplete.
                // In the free build that path shows the currency popup over the level-complete
                // menu and autosaves. Replays always go to LevelComplete.
                if (lvlComp < level)
                {
                    PersistentData.SetInt("LevelsComplete", level);
                    if (GameSettings.isFree)
                    {
                        LevelComplete();
                        string tempStr = "Free Einsteinium for a Win!";
                        int earned = FinanceSettings.ePerWin;

                        game.MainScreen.newPopup = new GainedEinsteiniumPopup(tempStr, earned);
                        game.The.SaveGame(game.AUTO_SAVE_KEY);
                    }
                    else
                    {
                        LevelComplete();
                    }
                }
                else
                {
                    LevelComplete();
                }
            }

        }

        // Losing every human planet fails the level, and the failure popup is opened once.
        if (!bChangeLevel && !IsLevelFailed && game.Gods[God.GOD_HUMAN].NumPlanets < 1)
        {
            game.MainScreen.PausePopup = new PauseMenuPopup(false, true, 0, false);
            game.MainScreen.Flags |= RelativityScreen.Flag_LockLeftButtons;
            // also track progress for analytics
            game.Log("Level_Failed" + level);

            IsLevelFailed = true;
        }
        if (IsLevelFailed)
        {
            // Ship events can set IsLevelFailed with no popup open, and a closed popup also leaves
            // this null, so the popup is reopened here. When startBuildFlags[0] is 2, the popup
            // gets endEarly set to true.
            if (game.MainScreen.PausePopup == null)
            {
                bool endEarly = (startBuildFlags[0] == 2);

                game.MainScreen.PausePopup = new PauseMenuPopup(false, true, 0, endEarly);
                game.MainScreen.Flags |= RelativityScreen.Flag_LockLeftButtons;
            }
        }

        CheckTips(frameTime);

        if (bChangeLevel)
        {
            // The level is rebuilt only at the end of Update, after all the checks for this frame.
            ChangeLevel();
        }

    }

    public override void FixLinks()
    {
    }

    public override void MenuOpened(Popup newMenu)
    {
    }

    public override void InventionQueued(int idx)
    {
    }

    public override void InventionDeQueued(int idx)
    {
    }

    public override void InventionInvented(int idx)
    {
        base.InventionInvented(idx);
    }

    public override void ShipUnderControl(Ship ship)
    {        
    }

    public override void ShipDestroyed(Ship ship, bool controlled)
    {
        // Tip 6 shows once, the first time a player ship is destroyed while it still has time
        // remaining.
        if (ship.ShipType == Ship.ShipType_PlayerShip && ship.TimeRemaining > 0 && tipLevels[TIP_TIMEOUT_SHIPS] > 0)
        {
            game.MainScreen.Tip(TIP_TIMEOUT_SHIPS);
            tipLevels[TIP_TIMEOUT_SHIPS] = -1;
        }

        if (ship.ShipType == Ship.ShipType_PlayerShip && ship.OwnerGod == God.GOD_HUMAN)
        {
            // With startBuildFlags[0] equal to 2, losing any human player ship fails the level.
            // ShipOutOfFuel and ShipOutOfTime apply the same rule.
            if (startBuildFlags[0] == 2)
            {
                IsLevelFailed = true;
            }
        }

        if (ship.OwnerGod == God.GOD_ALIEN)
        {
            // Only alien ship losses count toward the EnemiesDestroyed stat.
            shipsDestroyed++;
        }

    }

    public override void ShipOutOfFuel(Ship ship)
    {
        if (ship.ShipType == Ship.ShipType_PlayerShip && ship.OwnerGod == God.GOD_HUMAN)
        {
            if (startBuildFlags[0] == 2)
            {
                IsLevelFailed = true;
            }
        }
    }

    public override void ShipOutOfTime(Ship ship)
    {
        if (ship.ShipType == Ship.ShipType_PlayerShip && ship.OwnerGod == God.GOD_HUMAN)
        {
            if (startBuildFlags[0] == 2)
            {
                IsLevelFailed = true;
            }
        }
    }

    public override void ShipBurnedUp(Ship ship, Planet plan, bool control)
    {
        // Burning up is counted and tipped in the same way as a destruction.
        ShipDestroyed(ship, control);
    }

    public override void PlanetSettled(Planet plan, Ship ship)
    {
        planetsSettled++;
    }

    public override void PlanetAttacked(Planet plan, Ship ship)
    {
        // Tip 5 shows once, when a human ship with laser level 0 attacks a planet.
        if (ship.OwnerGod == God.GOD_HUMAN &&
            ship.LasersLevel == 0 &&
            tipLevels[5] > 0)
        {
            game.MainScreen.Tip(5);
            tipLevels[5] = -1;                 
        }
    }

    public override void PlanetDestroyed(Planet plan)
    {
        planetsDestroyed++;
    }

    public override void ButtonClicked(int button, Messenger clicker)
    {
    }

    /// <summary>
    /// Rebuilds the galaxy for the current level. All per-attempt state must be cleared first,
    /// because the level file and CreateGalaxy fill it again.
    /// </summary>
    private void ChangeLevel()
    {
        bChangeLevel = false;
        IsLevelComplete = false;
        IsLevelFailed = false;
        Reset();
        game.The.Reset();
        timePlayed = 0;

        int i, j;
        int numWormholes = 0;

        int startSide = 0;
        int numShips = 0;
        int playerPlanets = 0;
        int squishianPlanets = 0;
        int maxStars = 0;
        int randomSeed = 0;

        string sLine;
        string planetName = string.Empty;
        string aiName = "Levels/";

        // The level number is zero-padded to two digits: level 7 reads "Levels/level07" and level
        // 12 reads "Levels/level12".
        string levelFile = "Levels/level0" + level;
        if (level > 9)
        {
            levelFile = "Levels/level" + level;
        }

        // If the asset can't be opened, the counts stay 0, planetName stays empty, and
        // planetsToComplete and the start flags keep their previous values.
        System.IO.StreamReader sr = TextAssetStreamReader.Create(levelFile);
        if (sr != null)
        {
            // Each value in the file follows a label line, which is read and thrown away. The only
            // exception is the planet name, which is read directly after its label.
            sLine = sr.ReadLine();
            sLine = sr.ReadLine();
            randomSeed = System.Convert.ToInt32(sLine);

            sLine = sr.ReadLine();
            sLine = sr.ReadLine();
            maxStars = System.Convert.ToInt32(sLine);

            sLine = sr.ReadLine();
            sLine = sr.ReadLine();
            startSide = System.Convert.ToInt32(sLine);

            sLine = sr.ReadLine();
            planetName = sr.ReadLine();

            sLine = sr.ReadLine();
            sLine = sr.ReadLine();
            playerPlanets = System.Convert.ToInt32(sLine);

            sLine = sr.ReadLine();
            sLine = sr.ReadLine();
            numShips = System.Convert.ToInt32(sLine);

            sLine = sr.ReadLine();
            sLine = sr.ReadLine();
            numWormholes = System.Convert.ToInt32(sLine);

            sLine = sr.ReadLine();
            sLine = sr.ReadLine();
            squishianPlanets = System.Convert.ToInt32(sLine);

            sLine = sr.ReadLine();
            sLine = sr.ReadLine();
            planetsToComplete = System.Convert.ToInt32(sLine);


            // AI name
            sLine = sr.ReadLine();
            sLine = sr.ReadLine();
            // The AI file path is "Levels/" followed by the name line. The alien god must be a
            // Squishian for this cast to work.
            aiName += sLine;

            Squishian sq = (Squishian)game.Gods[God.GOD_ALIEN];
            game.The.AIFileName = aiName;
            sq.LoadAIInfo(aiName);

            //*******************
            // Game Start flags
            //*******************
            sLine = sr.ReadLine();
            for (i = 0; i < RelativityGame.NumInventions; i++)
            {
                sLine = sr.ReadLine();
                startInventionFlags[i] = System.Convert.ToInt32(sLine);
            }

            //*******************
            // Building Start flags
            //*******************
            sLine = sr.ReadLine();
            for (i = 0; i < RelativityGame.NumBuilds; i++)
            {
                sLine = sr.ReadLine();
                startBuildFlags[i] = System.Convert.ToInt32(sLine);
            }

            // The remaining four lines are read and discarded.
            sLine = sr.ReadLine();
            sLine = sr.ReadLine();
            sLine = sr.ReadLine();
            sr.ReadLine();
        }

        // Copies the freshly loaded invention flags into play, because Reset ran before the file
        // was read.
        GetStartInventionFlags(inventionFlags);

        // Level 1 allows at most 3 planets of habitable level 0. Every other level passes an
        // effectively unlimited count.
        int restrictHabitable = 10000000;
        if (level == 1)
        {
            restrictHabitable = 3;
        }
        // The restrictHabitable limit here is 3 when level is 1 and effectively unlimited
        // otherwise.
        CreateGalaxy(randomSeed, 0, playerPlanets, squishianPlanets, startSide, restrictHabitable, maxStars);

        game.Gods[God.GOD_HUMAN].Planets[0].Name = planetName;
        game.Gods[God.GOD_HUMAN].Planets[0].TextureName = game.GetPlanetTextureForLevel(level);
        game.Gods[God.GOD_HUMAN].Planets[0].forceTint = level;
        // The render object is rebuilt after changing TextureName and forceTint.
        game.Gods[God.GOD_HUMAN].Planets[0].RemoveRenderObject();
        game.Gods[God.GOD_HUMAN].Planets[0].AddRenderObject();
        // A home planet named "Home" gets a maximum population of 30000.
        if (planetName == "Home")
        {
            game.Gods[God.GOD_HUMAN].Planets[0].MaxPopulation = 30000;
        }
        if (level == 1)
        {
            // On level 1, the planet two links after the first human planet in the object list is
            // made habitable level 0.
            Planet tutplanet = (Planet)game.Gods[God.GOD_HUMAN].Planets[0].Next;
            tutplanet = (Planet)tutplanet.Next;
            tutplanet.HabitableLevel = 0;
        }

        for (i = 0; i < game.Gods[God.GOD_HUMAN].NumPlanets; i++)
        {
            // Every human planet starts with numShips ships and numWormholes wormholes from the
            // level file.
            for (j = 0; j < numShips; j++)
            {
                game.Gods[God.GOD_HUMAN].Planets[i].PlayerPlanet.AddNewShip();
            }
            for (j = 0; j < numWormholes; j++)
            {
                game.Gods[God.GOD_HUMAN].Planets[i].PlayerPlanet.AddNewWormhole();
            }
        }

        game.MainScreen.EmptyPopupList();

        ShowMissionBrief();

        Star star_here = game.Gods[God.GOD_HUMAN].Planets[0].PlanetStar.AsStar();
        if (star_here != null)
        {
            // The star's 2D x and y become the camera's x and z, with y set to 0.
            game.TheCamera.CameraLookAt = new Vector3(star_here.Position.x, 0, star_here.Position.y);
        }

        game.Gods[God.GOD_HUMAN].NumDefenceDrones = 0;

        ChangeToBackGroundForLevel();
    }

    public override void ShipLaunched(Ship ship)
    {
        if (!CameraPan.singleton.zoomChanged)
        {
            // camera zooming out on launch disabled
        }
    }

    public override void ShowMissionBrief()
    {
        // Uses the same file naming as ChangeLevel so the brief matches the loaded level.
        string levelFile = "Levels/level0" + level;
        if (level > 9)
        {
            levelFile = "Levels/level" + level;
        }
        game.MainScreen.ShowLevelInfo(level, levelFile, 1.0f);

        // Only levels 1 to 10 have a voice-over.
        if (level < 11)
        {
            SoundManager.The().PlayLevelVoice(level);
        }
    }

    public override void DoCloseInventPopup()
    {
    }

    public void ChangeToBackGroundForLevel()
    {
        // Cycles through music tracks 1 to 5. For example, level 1 plays track 2, level 5 plays
        // track 1 and level 21 plays track 2.
        int currentTrack = level % 5 + 1;
        SoundManager.The().PlayMusic(currentTrack, 1.0f, 1.0f);

	}
}
