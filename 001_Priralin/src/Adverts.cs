/*
 * Routes advert requests to a static list of AdProvider instances, which the static constructor
 * fills with one Chartboost provider. Init must run first: it stores the config, calls Reconfigure
 * then Init on each provider, and starts a WWW download of a server-side ad config. Update is
 * expected every frame: it polls that download and hands a parsed result to each provider's
 * Reconfigure, hides the banner once disableAds is set, and ticks every provider. currentBanner
 * holds the provider showing a banner, so this class shows at most one banner at a time.
 */
using UnityEngine;
using Priralin;
using System;
using System.Collections.Generic;

public class Adverts
{
    static List<AdProvider> providers;

    static Adverts()
    {
        // create providers
        providers = new List<AdProvider>();
        providers.Add(new AdProvider_Chartboost());
    }

    /// <summary>
    /// Returns the first registered provider whatever capability or minimum weight is asked for, so
    /// every Show call below goes to the Chartboost provider.
    /// </summary>
    static AdProvider SelectProvider(AdProvider.Capability c, float minimumWeight = -1.0f)
    {
        return providers[0];
    }

    public static void ShowMoreApps()
    {
        AdProvider provider = SelectProvider(AdProvider.Capability.MoreApps);
        if(provider != null)
        {
            Debug.Log("Displaying " + provider.Identifier() + " more apps");
            provider.ShowMoreApps();
            return;
        }
        else
        {
            Debug.LogWarning("Couldn't find a provider with MoreApps capability");
        }
    }

    /// <summary>
    /// ShowFullscreen and ShowBanner both check this flag, and setting it also makes the next
    /// Update hide a banner that is already shown.
    /// </summary>
    public static bool disableAds = false;

    /// <summary>
    /// Pending server config request; it is non-null only between FetchConfigFromServer and the
    /// Update that consumes it.
    /// </summary>
    static WWW www;

    static AdProvider currentBanner;

    static ConfigFileContents config;



    public static void Init(ConfigFileContents config)
    {
        Adverts.config = config;

        // init providers
        foreach(AdProvider p in providers)
        {
            p.Reconfigure(config);
            // Reconfigure reads the provider's adweight_ entry, so its weight comes from the local
            // config before Init runs.
            p.Init(config);
        }

        // download updated server config
        FetchConfigFromServer();
    }

    public static void ShowFullscreen(string location = null)
    {
        if(disableAds)
        {
            Debug.Log("Ads are disabled.");
            return;
        }

        if(location == null)
        {
            location = "default";
        }

        AdProvider provider = SelectProvider(AdProvider.Capability.FullScreenAd, 0.0f);
        if(provider != null)
        {
            Debug.Log("Displaying " + provider.Identifier() + " full screen");
            provider.ShowFullScreen(location);
            return;
        }
        else
        {
            Debug.LogWarning("No ad provider selected. Can't display full screen ad.");
        }
    }

    public static void ShowBanner(AdProvider.BannerPosition p)
    {
        // A second ShowBanner while one is showing is ignored; call HideBanner first to move the
        // banner.
        if(disableAds || currentBanner != null)
            return;

        AdProvider provider = SelectProvider(AdProvider.Capability.Banner, 0.0f);
        if(provider != null)
        {
            Debug.Log("Displaying " + provider.Identifier() + " banner");
            provider.ShowBanner(p);
            currentBanner = provider;
            return;
        }
        else
        {
            Debug.LogError("Unhandled provider.");
        }
    }

    public static void HideBanner()
    {
        if(currentBanner != null)
        {
            currentBanner.HideBanner();
            currentBanner = null;
        }
    }

    public static void FetchConfigFromServer()
    {
        // Every platform other than Android, the editor included, uses the iOS key; Android uses
        // the Play key unless Middleware reports the Amazon store.
        string url_key = "mw_adsconfig_url_ios";
        if(Application.platform == RuntimePlatform.Android)
        {
            url_key = "mw_adsconfig_url_play";

            if(Middleware.GetAppStore() == AppStore.Amazon)
            {
                url_key = "mw_adsconfig_url_amazon";
            }
        }

        if(config != null && config.ContainsKey(url_key))
        {
            string appId = "DEFAULT";
            if(config.ContainsKey("mw_appid"))
            {
                appId = config.GetString("mw_appid", String.Empty);
            }
			
            // The random value goes into the r parameter so each request URL differs from the
            // last.
            string randomCode = UnityEngine.Random.value.ToString();
            www = new WWW( config.GetString(url_key, String.Empty) + "?appid=" + appId + "&r="+randomCode );
        }
        else
        {
            Debug.LogError("Failed retrieving ad server URL");
        }
    }

    public static void Update()
    {
        if(www != null && www.isDone)
        {
            if(www.error == null)
            {
                // Only Reconfigure gets the downloaded config, so it can change provider weights
                // but does not re-run Init.
                ConfigFileContents newConfig = ConfigFileParser.ParseString(www.text);
                if(newConfig != null)
                {
                    foreach(AdProvider p in providers)
                    {
                        p.Reconfigure(newConfig);
                    }
                }
            }
            else
            {
                Debug.LogWarning(www.error);
            }
            // Clearing the request means each download is applied once; a new one needs another
            // FetchConfigFromServer call.
            www = null;
        }

        if(currentBanner != null && disableAds)
        {
            HideBanner();
        }

        foreach(AdProvider p in providers)
        {
            p.Update();
        }
    }

    public static void Shutdown()
    {
        foreach(AdProvider p in providers)
        {
            p.Shutdown();
        }
    }
}
