// Stand-in for the Unity engine: the host's controls (not Unity API). The Unity-player stand-in and the tests use
// them to set the data folder, the screen and the input, and to run frames.
using System;
using System.IO;

namespace UnityEngine {

	/// The stand-in's controls for the host (the Unity-player stand-in) and tests.
	public static class Host {
		static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");

		/// Folder of prefs.txt; default: a "data" folder in the current directory. Setting it re-reads PlayerPrefs from there.
		public static string DataPath {
			get { return dataPath; }
			set { dataPath = value; PlayerPrefs.Reload(); }
		}

		/// Folder that holds the Resources tree.
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// Destroys every scene object, forgets Camera.main and loaded assets, resets Time, Input and Random, re-reads PlayerPrefs.
		public static void Reset() {
			Scene.Clear();
			Camera.Forget();
			Resources.Forget();
			Time.Reset();
			Input.Reset();
			Random.Reset();
			PlayerPrefs.Reload();
		}

		public static void SetScreen(int width, int height) {
			Screen.m_Width = width;
			Screen.m_Height = height;
		}

		/// One frame: Time advances; pending Starts; FixedUpdate; Update; LateUpdate; OnGUI; end-of-frame destroys;
		/// PlayerPrefs written out; then the input Down/Up edges clear.
		public static void Frame(float deltaTime) {
			Time.Advance(deltaTime);
			Scene.RunFrame();
			PlayerPrefs.Flush();
			Input.EndFrame();
		}

		/// Input.mousePosition (screen pixels, origin bottom-left).
		public static void SetMouse(float x, float y) {
			Input.m_MousePosition = new Vector3(x, y, 0f);
		}

		public static void SetMouseButton(int button, bool down) {
			if (Input.buttons[button] == down) return;
			Input.buttons[button] = down;
			if (down) Input.buttonsDown[button] = true;
			else Input.buttonsUp[button] = true;
		}

		public static void SetKey(KeyCode key, bool down) {
			if (down ? !Input.keys.Add(key) : !Input.keys.Remove(key)) return;
			if (down) Input.keysDown.Add(key);
			else Input.keysUp.Add(key);
		}

		/// Turns the mouse wheel for the next frame (Input.GetAxis("Mouse ScrollWheel")).
		public static void SetScrollWheel(float delta) {
			Input.scrollWheel = delta;
		}

		public static void SetTouches(params Touch[] touches) {
			Input.touches = touches ?? new Touch[0];
		}
	}
}
