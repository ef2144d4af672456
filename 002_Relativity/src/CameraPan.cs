/*
 * Turns scroll, pinch and mouse or single-touch drag input into camera zoom and pan values, which
 * other code reads through the static singleton set in Start. FixedUpdate moves zoom as a velocity
 * with drag, clamped to 0.5..5, and applies a temporary level-start zoom-in multiplier. Update
 * tracks the drag delta each frame. Both skip their work while the main screen sets
 * Flag_BlockCameraMovement, and Update also cancels panning for a press that hits any collider
 * seen by nguiCamera. GetZooms and DeltaDrag expose the combined results.
 */
using UnityEngine;
using Priralin;

public class CameraPan : MonoBehaviour
{
    //Camera pan state
    public static CameraPan singleton;
	//Absolute vert pan
	public float cameraZoom = 1;
	public const float MIN_CAMERA_ZOOM = 0.5f;
	public const float MAX_CAMERA_ZOOM = 5.0f;
	public const float MOUSE_CAMERA_ACCEL = .4f;
	public const float PINCH_CAMERA_ACCEL = .0005f;
	public const float BUTTON_CAMERA_ACCEL = .01f;
	public const float CAMERA_DRAG = .9f;
	const float ZoomInInterpolationTime = 3.0f;
	public float cameraZoomVelocity;
	public float zoomInModifier = 1;
	public float zoomInModifierTimer = 0;
	//Relative horiz pan
	Vector2 delta = Vector2.zero;
	Vector2 previousTouchPosition;
	Vector2 initialTouchPosition;
	bool wasDragging;
	bool draggingBegan;
	public float pinchLength;
	public float forceTarget = -1;
	public float forceMaxSpeed = 0.03f;
	public bool zoomChanged = false;
	public Camera nguiCamera;
	
	void Start () 
	{
		singleton = this;
		zoomChanged = false;
	}
	
	void UpdateZoom()
	{
		float deltaZoom = Input.GetAxis("Mouse ScrollWheel");
		// Velocity is subtracted from cameraZoom below, so scrolling forward (a positive axis
		// value) lowers the zoom value.
		cameraZoomVelocity += deltaZoom * MOUSE_CAMERA_ACCEL;
		if (Input.touchCount == 2) {
			// Records the finger spacing when the second finger lands, so the first pinch step
			// measures from that spacing.
			if (Input.GetTouch (1).phase == TouchPhase.Began) {
				pinchLength = Vector2.Distance (Input.GetTouch (0).position, Input.GetTouch (1).position);
			}
		}
		if (Input.touchCount == 2) {
			if (Input.GetTouch (0).phase == TouchPhase.Moved || Input.GetTouch (1).phase == TouchPhase.Moved) {
				float thisPinchLength = Vector2.Distance (Input.GetTouch (0).position, Input.GetTouch (1).position);
				// Spreading the fingers by 100 pixels adds 0.0005 * 100 = 0.05 to velocity, which
				// lowers zoom the same way scrolling forward does.
				cameraZoomVelocity += PINCH_CAMERA_ACCEL*(thisPinchLength - pinchLength);
				pinchLength = Vector2.Distance (Input.GetTouch (0).position, Input.GetTouch (1).position);
				zoomChanged = true;
			}
		}
		// A positive forceTarget steers zoom toward that value. Velocity is nudged by 0.01 per
		// step toward forceMaxSpeed in the needed direction, and the target clears to -1 once zoom
		// is within 0.1 of it.
		if (forceTarget > 0)
		{
			float distFromTarget = forceTarget - cameraZoom;
			if (distFromTarget < 0.1f && distFromTarget > -0.1f)
			{
				forceTarget = -1;
			}
			else if (distFromTarget > 0)
			{
				if (cameraZoomVelocity > -forceMaxSpeed)
				{
					cameraZoomVelocity -= BUTTON_CAMERA_ACCEL;
				}
			}
			else
			{
				if (cameraZoomVelocity < forceMaxSpeed)
				{
					cameraZoomVelocity += BUTTON_CAMERA_ACCEL;
				}
			}                          
		}
		cameraZoom -= cameraZoomVelocity;
		cameraZoomVelocity *= CAMERA_DRAG;
		if (cameraZoom > MAX_CAMERA_ZOOM) {
				cameraZoom = MAX_CAMERA_ZOOM;
		}
		if (cameraZoom < MIN_CAMERA_ZOOM) {
				cameraZoom = MIN_CAMERA_ZOOM;
		}
	}
	public float GetCameraZoomNormalized()
	{
		float czoom = Mathf.Clamp (cameraZoom, MIN_CAMERA_ZOOM, MAX_CAMERA_ZOOM);
		// Maps the clamped zoom to 0..1; for example, 2.75 gives (2.75 - 0.5) / 4.5 = 0.5.
		return (czoom - MIN_CAMERA_ZOOM) / (MAX_CAMERA_ZOOM - MIN_CAMERA_ZOOM);
	}

	public void LevelStartZoomIn()
	{
		zoomInModifierTimer = ZoomInInterpolationTime;
	}

	void UpdateZoomInModifier()
	{
		if (zoomInModifierTimer > 0)
		{
			zoomInModifierTimer -= Time.deltaTime;
			// The timer starts at 3 s from LevelStartZoomIn. At the start the modifier is 8,
			// multiplying the effective zoom in GetZooms by 9. Halfway through, fraction 0.5 cubes
			// to 0.125 and the modifier is 1, doubling the zoom.
			float fraction = Mathf.Clamp01(zoomInModifierTimer / ZoomInInterpolationTime);
			// Cubic ease out
			fraction = fraction * fraction * fraction;
			zoomInModifier = 8.0f * fraction;
		}
		else
		{
			zoomInModifier = 0.0f;
		}
	}

	void FixedUpdate()
	{
		if (game.MainScreen != null && (game.MainScreen.Flags & RelativityScreen.Flag_BlockCameraMovement) != 0)
		{
			return;
		}
		UpdateZoomInModifier();
		UpdateZoom();
	}
	
	public Vector2 GetZooms()
	{
		float cameraZoomWithModifier = cameraZoom * (1 + zoomInModifier);
		float nowZ = cameraZoomWithModifier;
		// The three formulas for trans meet at z = 1 (value 1.0) and z = 2 (value 1.2). Below 1, z
		// = 0.5 gives 0.15 + 0.85 * 0.5 = 0.575.
		float trans = 0.8f + 0.2f * cameraZoomWithModifier;
		
		if (nowZ<1.0f)
			{trans = 0.3f * nowZ + (1 - 0.3f * nowZ) * cameraZoomWithModifier;}
		
		if (nowZ>2.0f)
			{trans = 1.2f;}
			
		return(new Vector2(trans, nowZ));
	}
	
	//Update pan state
	void Update()
	{
		if (game.MainScreen != null && (game.MainScreen.Flags & RelativityScreen.Flag_BlockCameraMovement) != 0)
		{
			delta = Vector2.zero;
			return;
		}
		Priralin.Profiler.StartSection("CameraPan.Update");
		bool clickedCloseToWheel = UpdateCheckCloseCentralWheel();
		
		Vector2 currentMouseLocation = Input.mousePosition;
		
 		if (clickedCloseToWheel == true)
		{
			delta = Vector2.zero;
			wasDragging = false;
			Priralin.Profiler.EndSection();
			return;
		}
 
		bool touchingUI = false;
		// In the mouse build, presses in the leftmost 12% of the screen count as UI and never
		// start a drag.
		if (game.MOUSE_VERSION && currentMouseLocation.x < 0.12f * Screen.width)
		{
			touchingUI = true;
		}
		if (Input.touchCount < 2 && Input.GetMouseButtonDown(0) && !touchingUI)
		{
				draggingBegan = true;
		}
		if (Input.touchCount < 2 && Input.GetMouseButton(0) && draggingBegan)	
		{
			// Dragging.  If was not dragging before, then this is the begin dragging.
			if (!wasDragging) {
		        previousTouchPosition = currentMouseLocation;			
			} 
			
			Vector2 thisDelta = currentMouseLocation - previousTouchPosition;
			// A shrinking movement is smoothed, so a previous (10,0) and a current (0,0) give
			// (7,0). A growing movement is taken at once, so drags stop softly but start without
			// lag.
			if (thisDelta.sqrMagnitude < delta.sqrMagnitude)
			{
				delta = delta*0.7f + thisDelta*0.3f;
			}
			else
			{
				delta = thisDelta;
			}
			wasDragging = true;
		    previousTouchPosition = currentMouseLocation;

		} else {
		
			//Not dragging, set the delta to decay.
			delta *= CAMERA_DRAG;
			wasDragging = false;
			draggingBegan = false;
		}
		Priralin.Profiler.EndSection();
	}

	private bool UpdateCheckCloseCentralWheel()
	{
		if (game.MainScreen == null)
		{
			return false;
		}
		
		bool clickedCloseToWheel = false;
		// Only a fresh press is tested. A raycast hit from nguiCamera at any touch, or at the
		// mouse position, counts as a UI hit and stops panning for this frame.
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;

			Ray rayToUi = new Ray(Vector3.zero, Vector3.zero);
			for(int i = 0; i < Input.touchCount; i++)
			{
				rayToUi = nguiCamera.ScreenPointToRay(Input.GetTouch(i).position);
				// Checks whether we hit or not with a ray in our game
				if (Physics.Raycast (rayToUi, out hit))
				{
					clickedCloseToWheel = true;
					break;
				}
			}
			rayToUi = nguiCamera.ScreenPointToRay(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			if (Physics.Raycast(rayToUi, out hit))
			{
				clickedCloseToWheel = true;
			}

	        // if we did not hit a ngui control, then close the menu, as the player touched somewhere not an item in a menu.
			if (!clickedCloseToWheel && game.MainScreen.CentralWheelMenu != null && game.MainScreen.CentralWheelMenu.addedToScene)
			{
				if (game.CurrentFlowController.ActionAllowed(FlowController.Action_CloseMenu, FlowController.Area_CentralWheel))
				{
					SoundManager.The().PlaySFX(SoundManager.SFX_CLOSE);
					game.MainScreen.CentralWheelMenu = null;
				}
			}
		}

		return clickedCloseToWheel;
	}
	
	public Vector3 DeltaDrag
	{
		get {
		// Scales the screen drag by zoom over 10 and maps its y onto world z; zoom 2 and delta
		// (5,3) give (1,0,0.6).
		return new Vector3(cameraZoom*delta.x/10.0f, 0, cameraZoom*delta.y/10.0f);
		}
	}
}



public class InputUICameraModifier : MonoBehaviour
{
	void Start () 
	{
		GetComponent<UICamera>().useMouse = true;
	}
}
