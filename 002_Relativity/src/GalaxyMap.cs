/*
 * Wraps the galaxy map as a popup. It supplies the map prefab and records whether the map is
 * hidden before passing each show, hide, disable or activate call to the base popup. Refreshes and
 * corner moves are forwarded to the controller, cast to GalaxyMapController.
 */
using UnityEngine;

public class GalaxyMap : Popup {
	
	// Static
	public static Color PLANET_COLOR = new Color(128 / 255f, 128 / 255f, 1f, 128 / 255f);
	public static Color STAR_COLOR = new Color(1f, 1f, 0f, 128 / 255f);
	
	// Instance vars
    private int dotsize;
    /// <summary>
    /// Starts true and only becomes false through AddToScene with the map enabled, SetActive(true)
    /// or the Hidden setter.
    /// </summary>
    private bool hidden = true;
    public bool startHidden = true;
	
    public bool Hidden {
        get {
            return hidden;
        }
        set {
            hidden = value;
        }
    }
	
    public int DotSize {
        get {
            return dotsize;
        }
        set {
            dotsize = value;
        }
    }

	// Constructors
	public GalaxyMap() : base() {
		dotsize = 3;
	}
	
	// Insides
	public override GameObject GetPrefab ()
	{
		return UIPrefabReference.Instance.GalaxyMap;
	}
	
	public override void AddToScene()
	{
        // With GameDebug.enableMap off, nothing happens: the base is not added and Hidden keeps
        // its value.
        if (GameDebug.enableMap)
        {
            Hidden = false;
            base.AddToScene();
            ((GalaxyMapController)this.controller).InitWithGalaxy(game.MainScreen.CurrentGalaxy, false);
        }
	}
	
	public override void RemoveFromScene() 
	{
		Hidden = true;
		base.RemoveFromScene();
	}
	
	public override void DisableInScene() 
	{
		Hidden = true;
		base.DisableInScene();
	}
	
	public override void SetActive(bool active) {
		// Hidden is always the inverse of the requested active state.
		Hidden = !active;
		base.SetActive(active);
	}

	public override bool StartInactive ()
	{
		return this.startHidden;
	}
	
	// UpdatePopupContents
	public override void UpdatePopupContents()
	{
		((GalaxyMapController)this.controller).UpdateGalaxy();
		// The controller's galaxy is updated before the base popup refreshes.
		base.UpdatePopupContents ();
	}
	
	public void MoveToTopLeftCorner()
	{
		((GalaxyMapController)this.controller).MoveToTopLeftCorner();
	}
	
	public void MoveToBottomRightCorner()
	{
		((GalaxyMapController)this.controller).MoveToBottomRightCorner();
	}
}
