using UnityEngine;

namespace Priralin
{
/// <summary>
/// Base for one ad network; Adverts drives each provider through Reconfigure, Init and then Update
/// once per frame.
/// </summary>
public abstract class AdProvider
{
    public enum BannerPosition { Top, Middle, Bottom };
    public enum Capability { FullScreenAd, MoreApps, Banner };

    public abstract string	Identifier();
    public abstract void	Init(ConfigFileContents advertConfig);

    public abstract bool	HasCapability(Capability capability);

    protected AdProvider()
    {
    }

    /// <summary>
    /// Defaults to every store; override to rule a provider out on some stores.
    /// </summary>
    public virtual bool     SupportsStore(AppStore store)       { return true; }

    public virtual void	    ShowFullScreen(string location)     { }

    /// <summary>
    /// 	Update more apps cache.
    /// </summary>
    public virtual void	    CacheMoreApps()	                { }

    /// <summary>
    /// 	Show cached more apps.
    /// </summary>
    public virtual void	    ShowMoreApps()	                { }

    public virtual void	    ShowBanner(BannerPosition position)	{ }
    public virtual void	    HideBanner()	                { }

    public virtual void	    Update()		                { }

    public virtual void	    Shutdown()		                { }

    /// <summary>
    ///     Returns whether we want to display something of the requested
    ///     capability.
    /// </summary>
    public virtual bool     CanDisplay(Capability c)            { return HasCapability(c); }

    /// <summary>
    /// False means the provider is hidden while ads are disabled.
    /// </summary>
    public virtual bool	    DisplaysWhenDisabled()		        { return false; }

    /// <summary>
    /// Reconfigure the specified based on an updated configuration.
    /// This is typically done when we receive a config file from the server,
    /// allowing us to change the weights and desired behaviors of providers on the fly.
    /// 
    /// </summary>
    public virtual void Reconfigure(ConfigFileContents advertConfig)
    {
        // The config key is built from Identifier, so "chartboost" reads "adweight_chartboost".
        string adweight_name = "adweight_" + Identifier();
        // A config without the key leaves the previous weight in place, so a partial server config
        // only changes the providers it names.
        if(advertConfig.ContainsKey(adweight_name))
        {
            // An entry that doesn't parse as a float sets the weight to 0, not to the previous
            // value.
            weight = advertConfig.GetFloat(adweight_name, 0.0f);
            Debug.Log("New " + Identifier() + " weight = " + weight);
        }
    }

    public float GetWeight()
    {
        return weight;
    }

    /// <summary>
    /// Zero until a config supplies an adweight entry.
    /// </summary>
    private float weight	= 0;
}
}
