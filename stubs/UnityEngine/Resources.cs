// Stand-in for the Unity engine: Resources.Load from the Resources folder beside the program (text and binary
// assets, textures, sounds, shaders, and prefabs written as JSON views of their objects and components).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine {

	public class AsyncOperation {
	}

	public class TextAsset : Object {
		internal string m_Text;

		public string text { get { return m_Text; } }
	}

	public static class Resources {
		static readonly string[] extensions = { ".prefab", ".txt", ".bytes", ".xml", ".json", ".csv", ".png", ".jpg", ".jpeg", ".wav", ".ogg", ".shader" };
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// Resources/<path>.<ext> under Host.ResourcesPath; null when there is none. The same path gives the same asset.
		public static Object Load(string path) {
			Object asset;
			if (loaded.TryGetValue(path, out asset) && asset != null) return asset;
			string file = Find(path);
			if (file == null) return null;
			try {
				asset = Read(file);
			} catch (Exception e) {
				Debug.LogError("Resources.Load(\"" + path + "\"): " + e.Message);
				return null;
			}
			if (asset != null) {
				asset.name = Path.GetFileNameWithoutExtension(file);
				loaded[path] = asset;
			}
			return asset;
		}

		// Loaded assets that nothing holds are left to the garbage collector.
		public static AsyncOperation UnloadUnusedAssets() {
			// Unlike Unity, the cache is dropped at once and the operation returned has nothing to
			// poll or wait on, where Unity's reports progress until the unload is done.
			loaded.Clear();
			return new AsyncOperation();
		}

		internal static void Forget() { loaded.Clear(); }

		// As in Unity, the path is matched without regard to case.
		static string Find(string path) {
			string dir = Host.ResourcesPath;
			string[] parts = path.Replace('\\', '/').Split('/');
			for (int i = 0; i < parts.Length - 1; i++) {
				dir = Entry(dir, parts[i], true);
				if (dir == null) return null;
			}
			string last = parts[parts.Length - 1];
			foreach (string ext in extensions) {
				string f = Entry(dir, last + ext, false);
				if (f != null) return f;
			}
			return null;
		}

		static string Entry(string dir, string name, bool isDir) {
			string exact = Path.Combine(dir, name);
			if (isDir ? Directory.Exists(exact) : File.Exists(exact)) return exact;
			if (!Directory.Exists(dir)) return null;
			foreach (string e in isDir ? Directory.GetDirectories(dir) : Directory.GetFiles(dir)) {
				if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)) return e;
			}
			return null;
		}

		static Object Read(string file) {
			string ext = Path.GetExtension(file).ToLowerInvariant();
			byte[] bytes = File.ReadAllBytes(file);
			switch (ext) {
			case ".prefab":
				return Prefab.Read(Encoding.UTF8.GetString(bytes));
			case ".png":
			case ".jpg":
			case ".jpeg":
				Texture2D tex = new Texture2D(0, 0);
				tex.LoadImage(bytes);
				return tex;
			case ".wav":
			case ".ogg":
				AudioClip clip = new AudioClip();
				// Only the clip's length is set from the file; unlike Unity, no sound samples are
				// decoded into the clip.
				clip.length = AudioClip.ReadLength(bytes);
				return clip;
			case ".shader":
				// The shader file is neither read nor compiled, unlike Unity, so the asset is an
				// empty Shader whose only data is the name Load gives it afterwards.
				return new Shader();
			default:
				TextAsset t = new TextAsset();
				t.m_Text = Encoding.UTF8.GetString(bytes);
				if (t.m_Text.Length > 0 && t.m_Text[0] == '\uFEFF') t.m_Text = t.m_Text.Substring(1);
				return t;
			}
		}
	}

	// A prefab view: { "objects": [ { "path", "active", "position", "scale", "rotation", "components": [ { "type", "fields" } ] } ] },
	// objects parent before child, the first the root. The result is an asset: out of the scene until instantiated.
	internal static class Prefab {
		internal static GameObject Read(string json) {
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true })) {
				Dictionary<string, GameObject> byPath = new Dictionary<string, GameObject>();
				List<KeyValuePair<Component, JsonElement>> pending = new List<KeyValuePair<Component, JsonElement>>();
				GameObject root = null;
				foreach (JsonElement o in doc.RootElement.GetProperty("objects").EnumerateArray()) {
					string path = o.GetProperty("path").GetString();
					int slash = path.LastIndexOf('/');
					GameObject go = new GameObject(slash < 0 ? path : path.Substring(slash + 1), false);
					if (root == null) {
						root = go;
					} else {
						GameObject parent;
						if (slash < 0 || !byPath.TryGetValue(path.Substring(0, slash), out parent)) throw new FormatException("no parent listed before " + path);
						go.transform.m_Parent = parent.transform;
						parent.transform.children.Add(go.transform);
					}
					byPath[path] = go;
					JsonElement v;
					if (o.TryGetProperty("active", out v)) go.m_Active = v.GetBoolean();
					if (o.TryGetProperty("position", out v)) go.transform.m_LocalPosition = (Vector3)Numbers(v, typeof(Vector3));
					if (o.TryGetProperty("scale", out v)) go.transform.m_LocalScale = (Vector3)Numbers(v, typeof(Vector3));
					if (o.TryGetProperty("rotation", out v)) go.transform.m_LocalRotation = Quaternion.Euler((Vector3)Numbers(v, typeof(Vector3)));
					if (!o.TryGetProperty("components", out v)) continue;
					foreach (JsonElement c in v.EnumerateArray()) {
						string typeName = c.GetProperty("type").GetString();
						Type t = Scene.FindType(typeName);
						if (t == null || !typeof(Component).IsAssignableFrom(t)) {
							Debug.LogError("prefab " + path + ": no component type " + typeName);
							continue;
						}
						Component comp = t == typeof(Transform) ? go.transform : go.AddComponent(t);
						JsonElement fields;
						if (c.TryGetProperty("fields", out fields)) pending.Add(new KeyValuePair<Component, JsonElement>(comp, fields));
					}
				}
				// Fields are set once every object exists, so that references may point anywhere in the prefab.
				foreach (KeyValuePair<Component, JsonElement> p in pending) {
					foreach (JsonProperty f in p.Value.EnumerateObject()) SetMember(p.Key, f.Name, f.Value, byPath, root);
				}
				return root;
			}
		}

		static void SetMember(Component comp, string name, JsonElement value, Dictionary<string, GameObject> byPath, GameObject root) {
			Type t = comp.GetType();
			FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Public);
			PropertyInfo prop = field == null ? t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public) : null;
			if (field == null && (prop == null || prop.GetSetMethod() == null)) {
				Debug.LogError("prefab: " + t.Name + " has no public field or settable property " + name);
				return;
			}
			Type target = field != null ? field.FieldType : prop.PropertyType;
			object v = Convert(value, target, byPath, root);
			if (field != null) field.SetValue(comp, v);
			else prop.SetValue(comp, v);
		}

		static object Convert(JsonElement e, Type target, Dictionary<string, GameObject> byPath, GameObject root) {
			switch (e.ValueKind) {
			case JsonValueKind.Null:
				return target.IsValueType ? Activator.CreateInstance(target) : null;
			case JsonValueKind.True:
			case JsonValueKind.False:
				return e.GetBoolean();
			case JsonValueKind.Number:
				if (target.IsEnum) return Enum.ToObject(target, e.GetInt64());
				if (target == typeof(object)) return e.GetDouble();
				return System.Convert.ChangeType(e.GetDouble(), target, System.Globalization.CultureInfo.InvariantCulture);
			case JsonValueKind.String:
				string s = e.GetString();
				if (s.StartsWith("@")) return Reference(s.Substring(1), target, byPath, root);
				if (target.IsEnum) return Enum.Parse(target, s, true);
				return s;
			case JsonValueKind.Array:
				if (target == typeof(Vector2) || target == typeof(Vector3) || target == typeof(Vector4) || target == typeof(Color) || target == typeof(Rect) || target == typeof(Quaternion)) {
					return Numbers(e, target);
				}
				if (target.IsArray) {
					Type et = target.GetElementType();
					Array arr = Array.CreateInstance(et, e.GetArrayLength());
					int i = 0;
					foreach (JsonElement item in e.EnumerateArray()) arr.SetValue(Convert(item, et, byPath, root), i++);
					return arr;
				}
				if (target.IsGenericType && target.GetGenericTypeDefinition() == typeof(List<>)) {
					Type et = target.GetGenericArguments()[0];
					IList list = (IList)Activator.CreateInstance(target);
					foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item, et, byPath, root));
					return list;
				}
				throw new FormatException("an array cannot go into a " + target.Name);
			default:
				throw new FormatException("unsupported value " + e.GetRawText());
			}
		}

		static object Numbers(JsonElement e, Type target) {
			float[] n = new float[4];
			int count = 0;
			foreach (JsonElement x in e.EnumerateArray()) {
				if (count < 4) n[count] = (float)x.GetDouble();
				count++;
			}
			if (target == typeof(Vector2)) return new Vector2(n[0], n[1]);
			if (target == typeof(Vector3)) return new Vector3(n[0], n[1], n[2]);
			if (target == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n[3]);
			if (target == typeof(Color)) return new Color(n[0], n[1], n[2], count > 3 ? n[3] : 1f);
			if (target == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
			return count == 3 ? Quaternion.Euler(new Vector3(n[0], n[1], n[2])) : new Quaternion(n[0], n[1], n[2], n[3]);
		}

		// "path" gives the object (its Transform for a Transform member, its component of the member's type for a
		// component member); "path:Type" gives that object's component of that type.
		static object Reference(string reference, Type target, Dictionary<string, GameObject> byPath, GameObject root) {
			string path = reference, typeName = null;
			int colon = reference.LastIndexOf(':');
			if (colon >= 0) {
				path = reference.Substring(0, colon);
				typeName = reference.Substring(colon + 1);
			}
			GameObject go;
			if (!byPath.TryGetValue(path, out go) && !byPath.TryGetValue(root.name + "/" + path, out go)) {
				Debug.LogError("prefab: no object at " + path);
				return null;
			}
			if (typeName != null) {
				Type t = Scene.FindType(typeName);
				Component c = t == null ? null : go.GetComponent(t);
				if (c == null) Debug.LogError("prefab: no " + typeName + " on " + path);
				return c;
			}
			if (target == typeof(Transform)) return go.transform;
			if (typeof(Component).IsAssignableFrom(target)) return go.GetComponent(target);
			return go;
		}
	}
}
