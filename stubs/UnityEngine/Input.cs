// Stand-in for the Unity engine: Input (mouse, keys, touches), whose state the host sets between frames.
using System.Collections.Generic;

namespace UnityEngine {

	public enum KeyCode {
		Escape = 27,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		Q = 113,
		R = 114,
		T = 116
	}

	public enum TouchPhase {
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3
	}

	// Settable, as in later Unity versions, so that the host can make the touches it feeds in.
	public struct Touch {
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input {
		internal static Vector3 m_MousePosition;
		internal static readonly bool[] buttons = new bool[3];
		internal static readonly bool[] buttonsDown = new bool[3];
		internal static readonly bool[] buttonsUp = new bool[3];
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		internal static Touch[] touches = new Touch[0];
		internal static float scrollWheel;

		public static Vector3 mousePosition { get { return m_MousePosition; } }

		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && buttonsDown[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && buttonsUp[button]; }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		// The mouse wheel's turn this frame; the host has no joystick, so other axes rest at 0.
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? scrollWheel : 0f; }

		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		// After a frame: the Down/Up edges are spent; a touch that began or moved now rests, one that ended is gone.
		internal static void EndFrame() {
			for (int i = 0; i < 3; i++) buttonsDown[i] = buttonsUp[i] = false;
			scrollWheel = 0f;
			keysDown.Clear();
			keysUp.Clear();
			List<Touch> next = new List<Touch>();
			foreach (Touch t in touches) {
				if (t.phase == TouchPhase.Ended) continue;
				Touch rest = t;
				rest.phase = TouchPhase.Stationary;
				next.Add(rest);
			}
			touches = next.ToArray();
		}

		internal static void Reset() {
			m_MousePosition = Vector3.zero;
			for (int i = 0; i < 3; i++) buttons[i] = buttonsDown[i] = buttonsUp[i] = false;
			keys.Clear();
			keysDown.Clear();
			keysUp.Clear();
			touches = new Touch[0];
			scrollWheel = 0f;
		}
	}
}
