/*
 * Draws a galaxy minimap and turns clicks on it into camera moves or planet picks. UpdateGalaxy
 * maps each heavy object of the Galaxy from its world rectangle (TopCorner plus twice Extents)
 * onto a pooled dot under dotsRoot, and places a camera marker the same way. Update feeds mouse or
 * touch positions to ClickedMap, which turns them into map fractions and runs the same mapping in
 * reverse. On the small map a click recentres the game camera. On the big map, set up through the
 * four-argument InitWithGalaxy, a click picks the nearest selectable planet within MaxSelectRange,
 * draws a line to it and reports it through planetSelected. Update only handles clicks while
 * allowCreatePlanetSelectScreen is false, which InitWithGalaxy sets; while it is true, a
 * background click goes to OnColliderClick, which opens the planet navigate menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Relativity;

public class GalaxyMapController : PopupController
{	
    /// <summary>
    /// Side lengths handed to each dot's UIObjectScaler: BIG_SIZE for objects whose map colour
    /// alpha exceeds 0.5, SMALL_SIZE for the rest.
    /// </summary>
    public int SMALL_SIZE = 4;
    public int BIG_SIZE = 6;
    public float CAMERA_FUSTRUM = 0.2f;
	
	/// <summary>
	/// True for the big planet-selection map; set by InitWithGalaxy, it decides whether a click
	/// moves the camera or selects a planet.
	/// </summary>
	private bool isBig = false;
	public GameObject Background = null;
	public ActionDelegate planetSelected = null;
	public bool allowCreatePlanetSelectScreen = true;
	/// <summary>
	/// When set, UpdateGalaxy places the camera marker at this object's position instead of the
	/// camera's look-at point; InitWithGalaxy clears it for the small map.
	/// </summary>
	public RelativityObject overrideCamObject = null;
	public GameObject dotsRoot = null;
	public GameObject backgroundRoot = null;
	/// <summary>
	/// Parallel pools: entry n of galaxyMapDotSplicedSprites is the UISprite of entry n of
	/// galaxyMapDots, so both are added and removed together.
	/// </summary>
	private List<GameObject> galaxyMapDots = new List<GameObject>();
	private List<UISprite> galaxyMapDotSplicedSprites = new List<UISprite>();
	private Galaxy galaxy = null;
	private Planet[] selectablePlanets = null;
	private GameObject selectionDot = null;
	private GameObject cameraSprite = null;
	public LineRenderer lineRenderer = null;
	/// <summary>
	/// Set on a frame that hit the map, so that a held button or touch on the next frame keeps
	/// dragging the selection.
	/// </summary>
	private bool clickedPreviousFrame = false;
	private bool isTopLeft = false;
	/// <summary>
	/// Upper bound on the world-space distance between the selection dot and a planet for a big-map
	/// click to select that planet.
	/// </summary>
	private float maxSelectRange = 0f;
	public float MaxSelectRange {
		get { return maxSelectRange; }
		set { maxSelectRange = value; }
	}
	/// <summary>
	/// Seconds left during which clicks stay blocked after a popup or a controlled ship goes away.
	/// </summary>
	private float blockTimer = 0f;
	
    public override void OnStart()
    {
		// Needs dotsRoot to be assigned, since the marker is parented to it.
		CreateCameraSprite();

		Background.GetComponent<ButtonPressedEventHandler>().buttonClicked = new ActionDelegate(OnColliderClick);
    }
	
	void Update()
	{
		bool blockClicks = false;
		if(!isBig)
		{
			if((dotsRoot != null) && (backgroundRoot != null))
			{
				//keep dotsRoot under backgroundRoot
				Vector3 backgroundScale = GetBackgroundScaleWithoutMod();
				// Offsets by half the unscaled background size, which puts the dots origin at the
				// background's top-left corner: with a 200 by 100 background at (0,0), dotsRoot
				// goes to (-100, 50).
				dotsRoot.transform.localPosition = backgroundRoot.transform.localPosition - new Vector3(backgroundScale.x / 2f, -1.0f * backgroundScale.y / 2f, 0f);
			}
			
			// While a popup is open, map clicks are blocked unless the flow controller forces
			// them; the timer is reset on each frame the condition holds, so clicks stay blocked
			// for one more second after it ends.
			if(game.MainScreen.PopupListHead != null)
			{
				if(!game.CurrentFlowController.ForceMapClick())
				{
					blockClicks = true;
					blockTimer = 1.0f;
				}
			}
			// A controlled ship blocks clicks the same way, with a 1.5 second tail.
			if(game.MainScreen.ControlledShip != null)
			{
				blockClicks = true;
				blockTimer = 1.5f;
			}
			if(blockTimer > 0f)
			{
				blockClicks = true;
				blockTimer -= Time.deltaTime;
			}
		}
		
		if(!allowCreatePlanetSelectScreen && !blockClicks)
		{
			// Remember whether the last frame hit the map, then clear the flag; each ClickedMap
			// call below sets it again, and ClickedMap clears it when the point falls outside the
			// map.
			bool wasPressed = clickedPreviousFrame;
			clickedPreviousFrame = false;
			
			if(Input.GetMouseButtonDown(0))
			{
	            clickedPreviousFrame = true;
	            ClickedMap(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			}
			
			// A held button only counts if the previous frame hit the map, so dragging in from
			// outside does not select.
			if(wasPressed && Input.GetMouseButton(0))
			{
                clickedPreviousFrame = true;
                ClickedMap(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			}
			
	        RaycastHit hit = new RaycastHit();
	        for (int i = 0; i < Input.touchCount; ++i) 
			{
	            // A touch counts when it begins or while the previous frame hit the map, and only
	            // if a ray from it hits some physics collider.
	            if (Input.GetTouch(i).phase == TouchPhase.Began || wasPressed) 
				{
	                // Construct a ray from the current touch coordinates
	                Ray ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
	                if (Physics.Raycast(ray, out hit)) 
					{
	                    clickedPreviousFrame = true;
	                    ClickedMap(Input.GetTouch(i).position);
	                }
	            }
	        }
			// No hit this frame: hide the selection line and the dot.
			if(!clickedPreviousFrame)
			{
                clickedPreviousFrame = false;
                if (lineRenderer != null)
				{
                    lineRenderer.enabled = false;
                }
                if (selectionDot != null)
				{
                    selectionDot.SetActiveRecursively(false);
                }
            }
		}
	}

    private void ClickedMap(Vector2 position)
    {
        if (isTopLeft)
            return;

        BoxCollider defaultMapCollider = Background.GetComponent<BoxCollider>();
        if (defaultMapCollider == null)
            return;

        // Map rectangle in screen space: centred on the collider centre as projected by the UI
        // camera, with half the 0.9-scaled background size on each side.
        Vector3 worldCenter = defaultMapCollider.transform.TransformPoint(defaultMapCollider.center);

        worldCenter = UICamera.currentCamera.WorldToScreenPoint(worldCenter);
        Vector3 size = GetBackgroundScale();
        float xMin = worldCenter.x - size.x / 2f;
        float xMax = worldCenter.x + size.x / 2f;
        float yMax = worldCenter.y + size.y / 2f;
        float yMin = worldCenter.y - size.y / 2f;

        if (position.x < xMin || position.x > xMax || position.y > yMax || position.y < yMin)
        {
            clickedPreviousFrame = false;
            return;
        }

        // else we hit the map
        float x = Mathf.InverseLerp(xMin, xMax, position.x);
        float y = Mathf.InverseLerp(yMax, yMin, position.y);

        Vector3 bg = GetBackgroundScale();
        Vector2 dotPos = new Vector2(x - .5f, y - .5f);
        // Flip so that positive y is up in local space; a click at the top edge (y = 0) gives
        // dotPos.y = 0.5.
        dotPos.y = dotPos.y * -1f;

        if (selectionDot != null && selectionDot.transform != null)
        {
            selectionDot.transform.localPosition = new Vector3(dotPos.x * bg.x, dotPos.y * bg.y);
            // The big planet-selection map shows the dot where it is pressed.
            selectionDot.SetActiveRecursively(isBig);
        }
        cameraSprite.transform.localPosition = new Vector3(dotPos.x * bg.x, dotPos.y * bg.y);

        float minDst = float.MaxValue;
        Planet closestPlanet = null;

        // camera position
        float camX = galaxy.TopCorner.x + ((2 * (1 - x)) * galaxy.Extents.x);
        float camZ = galaxy.TopCorner.y + ((2 * (y)) * galaxy.Extents.y);

        if (!isBig)
        {
            game.TheCamera.CameraLookAt = new Vector3(camX, 0, camZ);
            game.MainScreen.CentralWheelMenu = null;
        }
        else
        {
            // find the closest planet selected the screen, if any
            for (int i = 0; i < selectablePlanets.Length; ++i)
            {
                Planet planet = selectablePlanets[i];
                if (planet != null)
                {
                    Vector3 planetPos = GetPlanetScreenPos(planet);
                    float dist = Vector2.Distance(planetPos, selectionDot.transform.position);
                    if (dist < minDst)
                    {
                        minDst = dist;
                        closestPlanet = planet;
                    }
                }
            }

            // The nearest planet must lie strictly closer than maxSelectRange; with no non-null
            // selectable planets, minDst stays at float.MaxValue and this branch is not taken.
            if (minDst < maxSelectRange)
            {
                if (closestPlanet != null && planetSelected != null)
                {
                    Vector3 planetPos = GetPlanetScreenPos(closestPlanet);
                    // Both line ends share z = -0.01, so the line lies in one plane.
                    planetPos.z = -0.01f;

                    Vector3 selectionPos = selectionDot.transform.position;
                    selectionPos.z = -0.01f;

                    lineRenderer.SetPosition(0, planetPos);
                    lineRenderer.SetPosition(1, selectionPos);
                    lineRenderer.enabled = true;
                    planetSelected(closestPlanet);
                }
            }
            else
            {
                // Nothing in range: recentre the camera on the clicked point and report null to
                // the listener.
                game.TheCamera.CameraLookAt = new Vector3(camX, 0, camZ);
                planetSelected(null);
            }
        }
    }

    public void MoveToTopLeftCorner()
    {

    }
    public void MoveToBottomRightCorner()
    {

    }

	
	/// <summary>
	/// Acts only while allowCreatePlanetSelectScreen is true and no ship is controlled; it plays
	/// the select sound and opens the menu when the flow controller allows it, and the negative
	/// sound otherwise.
	/// </summary>
	private void OnColliderClick(object sender)
	{
		// The navigate menu does not open while the game is paused.
		if(allowCreatePlanetSelectScreen && game.MainScreen.ControlledShip == null &&
			(game.MainScreen.Flags & RelativityScreen.Flag_Paused) == 0)
		{
            if (game.CurrentFlowController != null && game.CurrentFlowController.ActionAllowed(FlowController.Action_OpenMenu, FlowController.Area_PlanetSelect))
            {
                SoundManager.The().PlaySFX(SoundManager.SFX_SELECT, -1.0f);
                game.MainScreen.OpenPlanetNavigateMenu();
            }
            else
            {
                SoundManager.The().PlaySFX(SoundManager.SFX_NEGATIVE, -1.0f);
            }
		}
	}
	
	/// <summary>
	/// Moves click handling from the background collider to Update, stores the galaxy and lays out
	/// the dots at once.
	/// </summary>
	public void InitWithGalaxy(Galaxy currentGalaxy, bool big)
	{
        isBig = big;
		allowCreatePlanetSelectScreen = false;
		if(!big)
		{
			overrideCamObject = null;
		}
		galaxy = currentGalaxy;
		UpdateGalaxy();
	}

	/// <summary>
	/// Initializes a big map to select planets ONLY
	/// </summary>
	/// <param name="currentGalaxy"></param>
	/// <param name="big"></param>
	/// <param name="selectablePlanets"></param>
	/// <param name="maxRange"></param>
	public void InitWithGalaxy(Galaxy currentGalaxy, bool big, Planet[] selectablePlanets, float maxRange)
	{
		// Stored before delegating, because big-map clicks iterate selectablePlanets.
		this.selectablePlanets = selectablePlanets;
		this.MaxSelectRange = maxRange;
		InitWithGalaxy(currentGalaxy, big);
	}
	
	/// <summary>
	/// Apparently you need to do this if you don't calculate world scale in the hierarchy
	/// </summary>
	/// <param name="transform"></param>
	/// <returns></returns>
	public Vector3 GetWorldScale(Transform transform)
	{
		// Multiplies local scales up the parent chain, stopping before this controller's own
		// transform, so the result is relative to it: scale 2 under a parent of scale 3 that sits
		// directly under the controller gives 6.
		Vector3 scale = transform.localScale;
		for (Transform parent = transform.parent; parent != null && parent != gameObject.transform; parent = parent.parent)
		{
	        scale = Vector3.Scale(scale, parent.localScale);
	    }
		return scale;
	}
	private Vector3 GetBackgroundScale()
	{
		// Clicks and dot layout use 90 percent of the background, leaving a margin at the edges.
		return GetWorldScale(Background.transform) * .9f;
	}
	private Vector3 GetBackgroundScaleWithoutMod()
	{
		return GetWorldScale(Background.transform);
	}
	
	/// <summary>
	/// Needs galaxy to be set; returns without layout if Background or dotsRoot is missing.
	/// </summary>
	public void UpdateGalaxy()
	{
		if(Background == null || Background.transform == null || dotsRoot == null)
		{
			return;
		}
		// The selection dot is created on the first layout and hidden until a click shows it.
		if(selectionDot == null)
		{
			CreateSelectionDot();
		}
		if(selectionDot != null)
		{
			selectionDot.SetActiveRecursively(false);
		}
		
		Vector3 bg = GetBackgroundScale();
		// Walks the galaxy's linked list of heavy objects; counter is the next pool slot to fill.
		RelativityObject heavyObject = galaxy.HeavyObjectListHead;
		int counter = 0;
		while(heavyObject != null)
		{
            // Normalise into the map rectangle: with TopCorner.x = -50 and Extents.x = 50, x = 25
            // gives 0.75. Only objects strictly inside (0, 1) on both axes get a dot.
            float x = ((heavyObject.Position.x - galaxy.TopCorner.x) / (2 * galaxy.Extents.x));
			float y = ((heavyObject.Position.y - galaxy.TopCorner.y) / (2 * galaxy.Extents.y));
			RelativityObject next = heavyObject.Next;
			
			if(x > 0 && x < 1f && y > 0 && y < 1f)
			{
				Color mapColor = heavyObject.GetMapColor();
				
				bool isBigDot = (mapColor.a > 0.5f);
                bool isSpacetimeWave = false;
                if (heavyObject.Type == RelativityObject.ObjectType_Wave)
                {
                    SpaceTimeWave wave = (SpaceTimeWave)heavyObject;
                    if (wave.WaveType == SpaceTimeWave.WaveType_Forwards)
                    {
                        isSpacetimeWave = true;
                    }
                }

                // A forward spacetime wave takes three pool slots, spread across its direction of
                // travel.
                if (isSpacetimeWave)
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        // Grow the pool when this slot does not exist yet; otherwise reuse it and
                        // reset its size, since the slot may have held a different kind of object.
                        if (galaxyMapDots.Count < counter + 1)
                        {
                            CreateMapDot(isBigDot);
                        }
                        else
                        {
                            UIObjectScaler scaler = galaxyMapDots[counter].GetComponent<UIObjectScaler>();
                            if (isBigDot)
                            {
                                scaler.ScaleAtBaseRes = new Vector2((float)BIG_SIZE, (float)BIG_SIZE);
                            }
                            else
                            {
                                scaler.ScaleAtBaseRes = new Vector2((float)SMALL_SIZE, (float)SMALL_SIZE);
                            }
                        }

                        // (vy, -vx) is perpendicular to the velocity; the three dots sit at
                        // offsets of -0.08, 0 and +0.08 map fractions along it, so a wave moving
                        // along +x spreads along y.
                        Vector2 spreadDirection = new Vector2(heavyObject.Velocity.y, -heavyObject.Velocity.x);
                        spreadDirection.Normalize();
                        Vector2 dotPos = new Vector2(x - .5f + (0.08f * (i - 1) * spreadDirection.x), y - .5f + (0.08f * (i - 1) * spreadDirection.y));
                        // Both axes are negated into local space, so a fraction of 0.75 lands at
                        // -0.25 of the background width.
                        galaxyMapDots[counter].transform.localPosition = new Vector3(dotPos.x * bg.x * -1f, dotPos.y * bg.y * -1f);

                        Color spriteColor = galaxyMapDotSplicedSprites[counter].color;
                        // Colour is only written when red, green or blue differ; alpha is not
                        // compared.
                        if (spriteColor.r != mapColor.r || spriteColor.g != mapColor.g ||
                            spriteColor.b != mapColor.b)
                        {
                            galaxyMapDotSplicedSprites[counter].color = mapColor;
                        }

                        ++counter;
                    }
                }
                else
                {
                    if (galaxyMapDots.Count < counter + 1)
                    {
                        CreateMapDot(isBigDot);
                    }
                    else
                    {
                        UIObjectScaler scaler = galaxyMapDots[counter].GetComponent<UIObjectScaler>();
                        if (isBigDot)
                        {
                            scaler.ScaleAtBaseRes = new Vector2((float)BIG_SIZE, (float)BIG_SIZE);
                        }
                        else
                        {
                            scaler.ScaleAtBaseRes = new Vector2((float)SMALL_SIZE, (float)SMALL_SIZE);
                        }
                    }
				
				    // One slot per ordinary object, using the same mapping as the wave's centre
				    // dot.
				    Vector2 dotPos = new Vector2(x - .5f, y - .5f);
				    galaxyMapDots[counter].transform.localPosition = new Vector3(dotPos.x * bg.x * -1f, dotPos.y * bg.y * -1f);

				    Color spriteColor = galaxyMapDotSplicedSprites[counter].color;
				    if(spriteColor.r != mapColor.r || spriteColor.g != mapColor.g || 
					    spriteColor.b != mapColor.b)
				    {
					    galaxyMapDotSplicedSprites[counter].color = mapColor;
				    }
                    ++counter;
                }
			}
			heavyObject = next;
		}
		
		// cleanup
		for(int i = counter; i < galaxyMapDots.Count; ++i, --i)
		{
			NGUITools.Destroy(galaxyMapDots[i]);
			galaxyMapDots.RemoveAt(i);
			galaxyMapDotSplicedSprites.RemoveAt(i);
		}
		
		// The marker follows the camera's look-at point, whose z is used as the map's second axis,
		// unless overrideCamObject is set; it only moves when inside the map and otherwise keeps
		// its last position.
		Vector2 camPos = new Vector2(game.TheCamera.CameraLookAt.x, game.TheCamera.CameraLookAt.z);
		if(overrideCamObject != null)
		{
			camPos = overrideCamObject.Position;
		}
        float ax = ((camPos.x - galaxy.TopCorner.x) / (2 * galaxy.Extents.x));
		float ay = ((camPos.y - galaxy.TopCorner.y) / (2 * galaxy.Extents.y));
		if(ax > 0 && ax < 1 && ay > 0 && ay < 1)
		{
			Vector2 camDotPos = new Vector2(ax - .5f, ay - .5f);
			if(cameraSprite == null)
			{
				CreateCameraSprite();
			}
			cameraSprite.transform.localPosition = new Vector3(camDotPos.x * bg.x * -1f, camDotPos.y * bg.y * -1f);
		}
	}
	
    /// <summary>
    /// Instantiates a dot under dotsRoot and appends it and its child UISprite to both pools
    /// together, keeping their indices aligned.
    /// </summary>
    private void CreateMapDot(bool bBig)
    {
		GameObject dot = (GameObject)GameObject.Instantiate(UIPrefabReference.Instance.GalaxyMapDot, Vector3.zero, Quaternion.identity);
		dot.transform.parent = dotsRoot.transform;
		dot.transform.localPosition = Vector3.zero;
		UIObjectScaler scaler = dot.GetComponent<UIObjectScaler>();
        if (bBig)
        {
            scaler.ScaleAtBaseRes = new Vector2((float)BIG_SIZE, (float)BIG_SIZE);
        }
        else
        {
            scaler.ScaleAtBaseRes = new Vector2((float)SMALL_SIZE, (float)SMALL_SIZE);
        }
		
		galaxyMapDotSplicedSprites.Add(dot.GetComponentInChildren<UISprite>());
		galaxyMapDots.Add(dot);
    }
	
	private void CreateSelectionDot()
	{
		// The selection dot reuses the map dot prefab at four times its scale and stays out of the
		// pools, so the cleanup in UpdateGalaxy never destroys it.
		GameObject dot = (GameObject)GameObject.Instantiate(UIPrefabReference.Instance.GalaxyMapDot, Vector3.zero, Quaternion.identity);
		dot.transform.parent = dotsRoot.transform;
		dot.transform.localPosition = Vector3.zero;
		dot.transform.localScale = Vector3.one * 4;
		selectionDot = dot;
	}
	
	private void CreateCameraSprite()
	{
		// Creates the marker only once; later calls leave the existing one in place.
		if(cameraSprite == null)
		{
			GameObject marker = (GameObject)GameObject.Instantiate(UIPrefabReference.Instance.GalaxyMapCamera, Vector3.zero, Quaternion.identity);
			marker.transform.parent = dotsRoot.transform;
			marker.transform.localPosition = Vector3.zero;
			UIObjectScaler scaler = marker.GetComponent<UIObjectScaler>();
            scaler.ScaleAtBaseRes = new Vector2(CAMERA_FUSTRUM, CAMERA_FUSTRUM);
			cameraSprite = marker;
		}
	}
	
	/// <summary>
	/// Maps a planet's position the way UpdateGalaxy maps dots, then turns it into a world position
	/// through this controller's transform, comparable with selectionDot.transform.position in
	/// ClickedMap.
	/// </summary>
	private Vector3 GetPlanetScreenPos(Planet planet)
	{
		Vector3 bg = GetBackgroundScale();
        float x = ((planet.Position.x - galaxy.TopCorner.x) / (2 * galaxy.Extents.x));
		float y = ((planet.Position.y - galaxy.TopCorner.y) / (2 * galaxy.Extents.y));
		Vector2 dotPos = new Vector2(x - .5f, y - .5f);
		return gameObject.transform.TransformPoint(new Vector3(dotPos.x * bg.x * -1f, dotPos.y * bg.y * -1f));
	}
}
