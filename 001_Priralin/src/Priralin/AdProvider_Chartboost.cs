/*
 * AdProvider for Chartboost that Adverts registers. It reads an app id and signature from config
 * by platform and store; in the editor its methods log the call instead. Its identifier
 * "chartboost" also names its weight entry "adweight_chartboost", which the base Reconfigure
 * reads. It asks for a more-apps cache on its first Update.
 */
using UnityEngine;
using System;

namespace Priralin
{
class AdProvider_Chartboost : AdProvider
{
    /// <summary>
    /// Set after the first Update so that CacheMoreApps runs once per provider instance.
    /// </summary>
    bool hasCachedMoreApps = false;

    public AdProvider_Chartboost() : base()
    {
    }

    public override string Identifier()
    {
        return "chartboost";
    }

    public override void Update()
    {
        if(!hasCachedMoreApps)
        {
            CacheMoreApps();
            hasCachedMoreApps = true;
        }
    }

    public override void Init(ConfigFileContents config)
    {
        string appId, appSignature;
        appId = appSignature = null;

        // get current platform
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            appId = config.GetString("chartboost_ios_id", String.Empty);
            appSignature = config.GetString("chartboost_ios_signature", String.Empty);
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
            // On Android the store that Middleware reports picks the key pair; any other store
            // leaves both values null.
            if(Middleware.GetAppStore() == AppStore.Amazon)
            {
                appId = config.GetString("chartboost_amazon_id", String.Empty);
                appSignature = config.GetString("chartboost_amazon_signature", String.Empty);
            }
            else if(Middleware.GetAppStore() == AppStore.GooglePlay)
            {
                appId = config.GetString("chartboost_googleplay_id", String.Empty);
                appSignature = config.GetString("chartboost_googleplay_signature", String.Empty);
            }
        }

        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Only the app id is logged; the signature is masked.
            Debug.Log( "_ChartBoostInit(" + appId + ",***)" );
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
            Debug.Log( "ChartBoostAndroid.init(" + appId + ",***)" );
        }
        else
        {
            Middleware.Log( "ChartBoost.Init(Editor_Mode)" );
            /* nothing to init in editor mode */
        }
    }

    public override void ShowFullScreen(string location)
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
        }
        else
        {
            // The editor log shows the location, e.g. ChartBoost.ShowAdvert("default") when
            // Adverts was given no location.
            Middleware.Log( "ChartBoost.ShowAdvert(\"" + location + "\")" );
            /* nothing to show in editor mode */
        }
    }

    public override void CacheMoreApps()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
        }
        else
        {
            /* nothing to cache in editor mode */
            Debug.Log( "ChartBoost.CacheMoreApps()" );
        }
    }

    public override void ShowMoreApps()
    {
        if(Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
        else if(Application.platform == RuntimePlatform.Android)
        {
        }
        else
        {
            Debug.Log( "ChartBoost.ShowMoreApps()" );
        }
    }

    public override bool HasCapability(Capability c)
    {
        switch(c)
        {
            // Banner falls through to the default branch and reports false.
            case Capability.FullScreenAd: return true;
            case Capability.MoreApps:     return true;
            default: return false;
        }
    }
}
}
