/*
 * Reads tuning values from layered config files into fields that the rest of the game reads. The
 * GameSettings static constructor calls ReLoad, which merges several settings sources into one set
 * of contents. From that set it derives camera values and one GraphicalSettings per level of
 * detail, and Graphical() hands back the entry for the user's current level. FinanceSettings.Load
 * reads a separate file chosen by analytics test group. It then adjusts the loaded values by
 * whether the build is free and by which app store is in use.
 */
using UnityEngine;

public class GraphicalSettings
{
    public float gridSize;
    public int extraUpSquares;
    public int extraDownSquares;
    public Color baseCol;
    public Color addCol;
    public float blendPerc;
    public float blendTime;
    public int numNebulaMin;
    public int numNebulaMax;
    public int nebulaVarieties;
    public float nebulaMinHeight;
    public float nebulaMaxHeight;
    public float nebulaMinSize;
    public float nebulaMaxSize;

    public GraphicalSettings() { }

    /// <summary>
    /// Each value is read through the override lookup with the given level of detail and a fallback
    /// default. With no matching keys, both colours come out grey (0.5, 0.5, 0.5), blendPerc is 0
    /// and blendTime is -1.
    /// </summary>
    public void LoadSettings(Priralin.ConfigFileContents cfg, int lod)
    {        
        gridSize = cfg.GetFloat_Override("continuum_grid_size", lod, 8.0f);
        extraUpSquares = cfg.GetInt_Override("continuum_extra_up_squares", lod, 2);
        extraDownSquares = cfg.GetInt_Override("continuum_extra_down_squares", lod, 1);

        numNebulaMin = cfg.GetInt_Override("num_nebula_min", lod, 1);
        numNebulaMax = cfg.GetInt_Override("num_nebula_max", lod, 5);
        nebulaVarieties = cfg.GetInt_Override("nebula_varieties", lod, 2);
        nebulaMinHeight = cfg.GetFloat_Override("nebula_minheight", lod, -150);
        nebulaMaxHeight = cfg.GetFloat_Override("nebula_maxheight", lod, -80);
        nebulaMinSize = cfg.GetFloat_Override("nebula_minsize", lod, 200);
        nebulaMaxSize = cfg.GetFloat_Override("nebula_maxsize", lod, 200);

        float r = cfg.GetFloat_Override("continuum_base_col_r", lod, 0.5f);
        float g = cfg.GetFloat_Override("continuum_base_col_g", lod, 0.5f);
        float b = cfg.GetFloat_Override("continuum_base_col_b", lod, 0.5f);
		
        baseCol = new Color(r, g, b);

        // r, g and b are reused here; addCol is only built after the blend reads, and it still
        // takes these three add-colour values.
        r = cfg.GetFloat_Override("continuum_add_col_r", lod, 0.5f);
        g = cfg.GetFloat_Override("continuum_add_col_g", lod, 0.5f);
        b = cfg.GetFloat_Override("continuum_add_col_b", lod, 0.5f);
		
        blendPerc = cfg.GetFloat_Override("continuum_blend_perc", lod, 0);
        blendTime = cfg.GetFloat_Override("continuum_blend_time", lod, -1);

        addCol = new Color(r, g, b);
    }
}

public class FinanceSettings
{
    public static float planetEChance;
    public static int planetEMin;
    public static int planetEMax;
    public static int maxEPerLevel;
    public static int ePerWin;
    public static int startingE;
    public static int wormholeE;
    public static int wormholeEfirst;

    public static int unlockGameEinsteinium;
    public static int levelToUpsellAt;

    public FinanceSettings() { }

    /// <summary>
    /// Each call replaces fileContents with a fresh parse, so values from an earlier Load are not
    /// carried over.
    /// </summary>
    static public void Load()
    {
        string str = Content.LoadText("Settings/FinanceSettings" + Analytics.GetTestGroup());
        fileContents = Priralin.ConfigFileParser.ParseString(str, null);

        planetEChance = fileContents.GetFloat("planet_gain_e_chance", 0.3f);
        planetEMin = fileContents.GetInt("planet_gain_e_min", 2);
        planetEMax = fileContents.GetInt("planet_gain_e_max", 4);
        maxEPerLevel = fileContents.GetInt("max_gain_e_per_level", 50);
        ePerWin = fileContents.GetInt("e_per_win", 10);
        startingE = fileContents.GetInt("starting_e", 50);

        // Reading isFree goes through GameSettings, which runs its static constructor first if it
        // has not yet run. In a paid build, startingE is forced to 0 whatever the file says.
        if (!GameSettings.isFree)
        {
            startingE = 0;
        }

        wormholeE = fileContents.GetInt("wormhole_e", 200);
        wormholeEfirst = fileContents.GetInt("wormhole_e_first", -30);
        unlockGameEinsteinium = fileContents.GetInt("unlockGameEinsteinium", 100);
        levelToUpsellAt = fileContents.GetInt("levelToUpsellAt", 1);

        int wormholeEUsed = wormholeE;


        // On the Amazon US store, win reward, starting amount and the planet gain range are
        // doubled. For example, defaults of 10, 50 and 2 to 4 become 20, 100 and 4 to 8.
        if (Middleware.GetAppStore() == AppStore.AmazonUS)
        {
            if (wormholeEUsed > 0)
            {
                wormholeEUsed = -wormholeEUsed;
            }
            wormholeEUsed *= 2;

            ePerWin *= 2;
            startingE *= 2;
            planetEMin *= 2;
            planetEMax *= 2;
        }
    }

    public static Priralin.ConfigFileContents fileContents = null;
}

public class GameSettings
{
    public static Vector3 cameraPosition;
    public static GraphicalSettings[] graphicalSettings;

    public static string latestVersion
    {
        get
        {
            return fileContents.GetString("latestVersion", null);
        }
    }	

    public static string latestVersionURL
    {
        get
        {
            // The key is built from the edition. A free build looks up
            // "latestVersionURL_iOS_Free", and a paid build looks up "latestVersionURL_iOS_Paid".
            // A missing key returns null.
            string key = "latestVersionURL_";
            key += "iOS_";
			
            if(isFree)
            {
                key += "Free";
            }
            else
            {
                key += "Paid";
            }
			
            return fileContents.GetString(key, null);
        }
    }	

    public static bool isFree
    {
        get
        {
            return fileContents.GetBool("free_version", false);
        }
    }	

    public static AppStore appStore
    {
        get
        {
            // A missing key parses the name "None". A stored value that names no AppStore member
            // makes Enum.Parse throw.
            return (AppStore)System.Enum.Parse(typeof(AppStore), fileContents.GetString("app_store", "None"));
        }
    }

    public static bool allowMoreGamesButton
    {
        get
        {
            // Free builds always show the button; paid builds show it only when the paid flag is
            // set, which is off by default.
            if(isFree)
            {
                return true;
            }
            else
            {
                return fileContents.GetBool("paid_version_more_games_button", false);
            }
        }
    }	

    /// <summary>
    /// The array is sized to GraphicsLOD.TOTAL before ReLoad runs, because ReLoad writes into every
    /// slot rather than creating the array.
    /// </summary>
    static GameSettings()
    {
        graphicalSettings = new GraphicalSettings[(int)GraphicsLOD.TOTAL];
        fileContents = null;
        ReLoad();
    }

    public static void ReLoad()
    {
        // Each parse call receives the contents built so far, so all four sources end up in one
        // set. The order of these calls decides which source is layered on last. The two remote
        // files are loaded by name, with the test-group file coming before the shared one.
        fileContents = Priralin.ConfigFileParser.ParseTextResource("Settings/GameSettings", null);
        fileContents = Priralin.ConfigFileParser.ParseTextResource("Specific/SpecificSettings", fileContents);

        string trialInfo = Content.LoadText("Settings/RemoteSettings" + Analytics.GetTestGroup());		
        fileContents = Priralin.ConfigFileParser.ParseString(trialInfo, fileContents);

        string masterInfo = Content.LoadText("Settings/RemoteSettings");		
        fileContents = Priralin.ConfigFileParser.ParseString(masterInfo, fileContents);

        float yPos = fileContents.GetFloat("camera_position_y", 27.0f);
        float zPos = fileContents.GetFloat("camera_position_z", 27.0f);
        shipCameraOffset = fileContents.GetFloat("ship_camera_offset", 30.0f);
        difficultyMod = fileContents.GetFloat("difficultly_modifier", 1.0f);

        cameraPosition = new UnityEngine.Vector3(0.0f, yPos, zPos);

        // Walks every level from LOW up to, but not including, TOTAL. Each level gets a new
        // GraphicalSettings, so a reload discards the old objects.
        for (GraphicsLOD lod = GraphicsLOD.LOW; lod < GraphicsLOD.TOTAL; ++lod)
        {
            graphicalSettings[(int)lod] = new GraphicalSettings();
            graphicalSettings[(int)lod].LoadSettings(fileContents, (int)lod);
        }
    }

    public static GraphicalSettings Graphical()
    {
        // Indexes by the user's current level of detail, which must be below TOTAL.
        return graphicalSettings[(int)UserSettings.graphicsLOD];
    }

    public static Priralin.ConfigFileContents fileContents;
    public static float difficultyMod;
    public static float shipCameraOffset;
}
