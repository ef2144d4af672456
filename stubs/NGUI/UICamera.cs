// Stand-in for NGUI 2.x (Tasharen) UICamera: each frame it casts a ray from the mouse position through the
// camera it sits on, and turns a mouse button's press and release over a UI collider into OnPress(true),
// OnPress(false) and OnClick messages on that object. Hover, drag, tooltip, keyboard and touch events are
// not sent.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// One per mouse button: what it pressed, through which camera, and how far the pointer has moved since.
	class MouseOrTouch
	{
		public GameObject pressed;
		public Camera pressedCam;
		public Vector2 totalDelta;
		public bool click;
	}

	// Pointer movement in pixels within which a release off the pressed object is still a click, and past
	// which the press is no click at all.
	const float mouseDragThreshold = 4f;
	const float mouseClickThreshold = 10f;

	static List<UICamera> mList = new List<UICamera>();
	static MouseOrTouch[] mMouse = new MouseOrTouch[] { new MouseOrTouch(), new MouseOrTouch(), new MouseOrTouch() };
	static Vector2 mLastPos;
	static GameObject mSel;

	// The camera of the last raycast, or of the current press.
	static public Camera currentCamera;

	// The UI object under the mouse, and the hit on it (no collider when there is none).
	static public GameObject hoveredObject;
	static public RaycastHit lastHit;

	public bool useMouse = true;

	// The camera of the UICamera handling events.
	static public Camera mainCamera
	{
		get
		{
			UICamera mouse = eventHandler;
			return (mouse != null) ? mouse.GetComponent<Camera>() : null;
		}
	}

	// The object last clicked, until a press on anything else.
	static public GameObject selectedObject
	{
		get { return mSel; }
	}

	// The first live UICamera handles the events for all of them.
	static UICamera eventHandler
	{
		get
		{
			for (int i = 0; i < mList.Count; ++i)
			{
				UICamera cam = mList[i];
				if (cam == null || !cam.enabled || !cam.gameObject.activeInHierarchy) continue;
				return cam;
			}
			return null;
		}
	}

	void Awake ()
	{
		mList.Add(this);
		mLastPos = Input.mousePosition;
	}

	// An NGUI scene's UI camera is orthographic, one unit high above and below its centre (filled by the
	// UIRoot's scale), and sees widgets on its own plane; the game makes it in code, so it is set up here.
	void Start ()
	{
		Camera cam = GetComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 1f;
		cam.nearClipPlane = -10f;
	}

	void OnDestroy ()
	{
		mList.Remove(this);
	}

	// NGUI's UI camera sees only the colliders on the UI layer; here, those in the hierarchy its camera
	// sits in (NGUI keeps the UI camera under the UI root).
	static bool Raycast (Vector3 inPos, out RaycastHit hit)
	{
		for (int i = 0; i < mList.Count; ++i)
		{
			UICamera cam = mList[i];
			if (cam == null || !cam.enabled || !cam.gameObject.activeInHierarchy) continue;

			currentCamera = cam.GetComponent<Camera>();
			Ray ray = currentCamera.ScreenPointToRay(inPos);
			Transform root = Root(cam.transform);
			if (Physics.Raycast(ray, out hit, delegate(Collider c) { return Root(c.transform) == root; })) return true;
		}
		hit = new RaycastHit();
		return false;
	}

	static Transform Root (Transform t)
	{
		while (t.parent != null) t = t.parent;
		return t;
	}

	void Update ()
	{
		if (eventHandler != this) return;
		if (useMouse) ProcessMouse();
	}

	void ProcessMouse ()
	{
		Vector2 pos = Input.mousePosition;
		Vector2 delta = pos - mLastPos;
		mLastPos = pos;

		hoveredObject = Raycast(Input.mousePosition, out lastHit) ? lastHit.collider.gameObject : null;

		for (int i = 0; i < 3; ++i)
		{
			MouseOrTouch touch = mMouse[i];
			bool pressed = Input.GetMouseButtonDown(i);
			bool unpressed = Input.GetMouseButtonUp(i);

			// The camera is not changed while a press is held.
			if (pressed) touch.pressedCam = currentCamera;
			else if (touch.pressed != null) currentCamera = touch.pressedCam;

			ProcessTouch(touch, delta, pressed, unpressed);
		}
	}

	static void ProcessTouch (MouseOrTouch touch, Vector2 delta, bool pressed, bool unpressed)
	{
		if (pressed)
		{
			touch.pressed = hoveredObject;
			touch.totalDelta = Vector2.zero;
			touch.click = true;
			Notify(touch.pressed, "OnPress", true);

			// A press on anything else clears the selection.
			if (touch.pressed != mSel) mSel = null;
		}
		else if (touch.pressed != null && delta.sqrMagnitude > 0f)
		{
			touch.totalDelta += delta;
			if (touch.totalDelta.magnitude > mouseClickThreshold) touch.click = false;
		}

		if (unpressed)
		{
			if (touch.pressed != null)
			{
				Notify(touch.pressed, "OnPress", false);

				// Released on the pressed object, or near where it was pressed: it is selected and clicked.
				if (touch.pressed == hoveredObject || (touch.click && touch.totalDelta.magnitude < mouseDragThreshold))
				{
					mSel = touch.pressed;
					if (touch.click) Notify(touch.pressed, "OnClick", null);
				}
			}
			touch.pressed = null;
		}
	}

	static void Notify (GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
