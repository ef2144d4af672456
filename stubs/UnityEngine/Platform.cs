// Stand-in for the Unity engine: the platform (Application, Screen, Time, SystemInfo, Debug), HTTP (WWW) and the
// Android Java bridge, which answers as an unpaid store would.
using System;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace UnityEngine {

	public enum RuntimePlatform {
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		MetroPlayerARM = 20
	}

	public static class Application {
		// A desktop player: every platform branch of the callers takes its desktop path.
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

		public static void OpenURL(string url) {
			Console.Out.WriteLine("OpenURL: " + url);
		}

		public static string persistentDataPath { get { return Host.DataPath; } }

		// Nothing is drawn, so the shot is a blank PNG of the screen's size; a bare file name goes into persistentDataPath.
		public static void CaptureScreenshot(string filename) {
			string path = System.IO.Path.Combine(persistentDataPath, filename);
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
			System.IO.File.WriteAllBytes(path, Texture2D.BlankPng(Screen.width, Screen.height));
		}
	}

	public static class Screen {
		internal static int m_Width = 1024, m_Height = 768;

		public static int width { get { return m_Width; } }
		public static int height { get { return m_Height; } }
	}

	public static class Time {
		internal static float m_Time, m_DeltaTime, m_SmoothDeltaTime;

		public static float time { get { return m_Time; } }
		public static float deltaTime { get { return m_DeltaTime; } }
		public static float smoothDeltaTime { get { return m_SmoothDeltaTime; } }
		// The device's clock is the frames' time: the player runs frames as fast as it can.
		public static float realtimeSinceStartup { get { return m_Time; } }

		const float fixedDeltaTime = 0.02f;
		static float fixedTime, frameDeltaTime;

		internal static void Reset() {
			m_Time = m_DeltaTime = m_SmoothDeltaTime = fixedTime = 0f;
		}

		internal static void Advance(float dt) {
			m_DeltaTime = dt;
			m_Time += dt;
			m_SmoothDeltaTime = m_SmoothDeltaTime == 0f ? dt : m_SmoothDeltaTime * 0.8f + dt * 0.2f;
		}

		// While a fixed step runs, deltaTime is the fixed step, as in Unity.
		internal static bool BeginFixedStep() {
			if (fixedTime + fixedDeltaTime > m_Time + 1e-6f) return false;
			fixedTime += fixedDeltaTime;
			frameDeltaTime = m_DeltaTime;
			m_DeltaTime = fixedDeltaTime;
			return true;
		}

		internal static void EndFixedStep() {
			m_DeltaTime = frameDeltaTime;
		}
	}

	public static class SystemInfo {
		public static string deviceModel { get { return RuntimeInformation.OSDescription + " " + RuntimeInformation.OSArchitecture; } }
	}

	public static class Debug {
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine(message); }
	}

	// A real HTTP GET, started at construction and run in the background.
	public class WWW {
		static readonly HttpClient client = new HttpClient();

		readonly string m_Url;
		readonly Task<Result> task;

		class Result {
			internal byte[] bytes;
			internal string error;
		}

		public WWW(string url) {
			m_Url = url;
			task = Task.Run(() => Get(url));
		}

		static async Task<Result> Get(string url) {
			Result r = new Result();
			try {
				using (HttpResponseMessage response = await client.GetAsync(url)) {
					r.bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) r.error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				r.error = e.Message;
				r.bytes = new byte[0];
			}
			return r;
		}

		public string url { get { return m_Url; } }
		public bool isDone { get { return task.IsCompleted; } }
		public string error { get { return isDone ? task.Result.error : null; } }

		public string text {
			get { return isDone ? System.Text.Encoding.UTF8.GetString(task.Result.bytes) : ""; }
		}

		public Texture2D texture {
			get {
				if (!isDone || task.Result.error != null) return null;
				Texture2D t = new Texture2D(0, 0);
				return t.LoadImage(task.Result.bytes) ? t : null;
			}
		}
	}

	// The Android Java bridge off Android: no Java side, so every call answers as an unpaid store: false, 0, "" or null.
	public class AndroidJavaObject {
		public AndroidJavaObject(string className, params object[] args) {
		}

		public void Call(string methodName, params object[] args) {
		}

		public ReturnType Call<ReturnType>(string methodName, params object[] args) {
			return Unpaid<ReturnType>();
		}

		public FieldType GetStatic<FieldType>(string fieldName) {
			return Unpaid<FieldType>();
		}

		static T Unpaid<T>() {
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {
		}
	}
}
