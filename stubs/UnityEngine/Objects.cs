// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour),
// Instantiate as a deep copy of a GameObject hierarchy, Destroy, messages found by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	// Marks a behaviour that Unity also runs in the editor; the player stand-in has no editor, so it changes nothing.
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
	}

	public enum SendMessageOptions {
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public class Object {
		internal bool destroyed;
		string m_Name = "";

		// A component's name is its object's name, as in Unity.
		public string name {
			get { Component c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.name : m_Name; }
			set { Component c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other) { return other is Object ? this == (Object)other : (other == null && destroyed); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroyed at the end of the current frame, as Unity does; at once when no frame runs.
		public static void Destroy(Object obj) {
			if (IsNull(obj)) return;
			if (Scene.inFrame) Scene.pendingDestroy.Add(obj);
			else Scene.DestroyNow(obj);
		}

		public static Object Instantiate(Object original) {
			return Scene.Clone(original, null, Quaternion.identity, false);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Scene.Clone(original, position, rotation, true);
		}
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool m_Active = true;
		// false for assets (loaded prefabs): never updated, never found.
		internal bool inScene;

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name) : this(name, true) {
		}

		internal GameObject(string name, bool inScene) {
			this.name = name;
			this.inScene = inScene;
			Transform t = new Transform();
			t.gameObject = this;
			components.Add(t);
			if (inScene) Scene.roots.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return (Renderer)GetComponent(typeof(Renderer)); } }

		// Unity 4: the object's own flag; behaviours get OnEnable/OnDisable as the object enters or leaves the live hierarchy.
		public bool active {
			get { return m_Active; }
			set {
				if (m_Active != value) Scene.ChangeActivation(this, () => m_Active = value);
			}
		}

		internal bool activeInHierarchy {
			get {
				for (Transform t = transform; t != null; t = t.m_Parent) {
					if (!t.gameObject.m_Active) return false;
				}
				return true;
			}
		}

		public void SetActiveRecursively(bool state) {
			List<GameObject> all = new List<GameObject>();
			Scene.Collect(this, all);
			Scene.ChangeActivation(this, () => { foreach (GameObject g in all) g.m_Active = state; });
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className) {
			Type t = Scene.FindType(className);
			if (t == null) {
				Debug.LogError("AddComponent: no component type named " + className);
				return null;
			}
			return AddComponent(t);
		}

		internal Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (inScene) Scene.Register(c, true);
			return c;
		}

		public T GetComponent<T>() where T : Component {
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(string type) {
			foreach (Component c in components) {
				if (!c.destroyed && c.GetType().Name == type) return c;
			}
			Type t = Scene.FindType(type);
			return t == null ? null : GetComponent(t);
		}

		internal Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component {
			return (T)Scene.InChildren(this, typeof(T), null);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) {
			Scene.Broadcast(this, methodName, options);
		}

		internal void SendMessage(string methodName, object value, SendMessageOptions options) {
			Scene.Send(this, methodName, value, options);
		}
	}

	public class Component : Object {
		internal GameObject m_GameObject;

		public GameObject gameObject {
			get { return m_GameObject; }
			internal set { m_GameObject = value; }
		}

		public Transform transform { get { return m_GameObject.transform; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }

		public T GetComponent<T>() where T : Component {
			return m_GameObject.GetComponent<T>();
		}

		public Component[] GetComponents(Type type) {
			List<Component> list = new List<Component>();
			foreach (Component c in m_GameObject.components) {
				if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}

		public T[] GetComponentsInChildren<T>() where T : Component {
			List<Component> list = new List<Component>();
			Scene.InChildren(m_GameObject, typeof(T), list);
			T[] result = new T[list.Count];
			for (int i = 0; i < list.Count; i++) result[i] = (T)list[i];
			return result;
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options) {
			m_GameObject.BroadcastMessage(methodName, options);
		}
	}

	public class Behaviour : Component {
		internal bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && mb.awoken && m_GameObject != null && m_GameObject.inScene && m_GameObject.activeInHierarchy) {
					Scene.Call(mb, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;
	}

	// The live scene: roots, behaviours in creation order, the frame loop's calls and Instantiate.
	internal static class Scene {
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static bool inFrame;

		internal static void Collect(GameObject go, List<GameObject> into) {
			into.Add(go);
			foreach (Transform c in go.transform.children) Collect(c.gameObject, into);
		}

		// A component joins the scene: Awake then OnEnable if its object is live.
		internal static void Register(Component c, bool wake) {
			if (c is Camera) Camera.Add((Camera)c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null) return;
			behaviours.Add(mb);
			if (wake && c.gameObject.activeInHierarchy) Wake(mb);
		}

		static void Wake(MonoBehaviour mb) {
			if (!mb.awoken) {
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.destroyed) Call(mb, "OnEnable");
		}

		// Applies a change to active flags or parents under top; each object that enters or leaves the live
		// hierarchy by it gets its behaviours' Awake/OnEnable or OnDisable.
		internal static void ChangeActivation(GameObject top, Action change) {
			List<GameObject> all = new List<GameObject>();
			Collect(top, all);
			bool[] before = new bool[all.Count];
			for (int i = 0; i < all.Count; i++) before[i] = all[i].activeInHierarchy;
			change();
			if (!top.inScene) return;
			for (int i = 0; i < all.Count; i++) {
				bool now = all[i].activeInHierarchy;
				if (now != before[i]) NotifyObject(all[i], now);
			}
		}

		static void NotifyObject(GameObject g, bool now) {
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (now) Wake(mb);
				else if (mb.awoken && mb.m_Enabled) Call(mb, "OnDisable");
			}
		}

		// ---- messages ----

		static readonly Dictionary<(Type, string, bool), MethodInfo> methodCache = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name, bool withArg) {
			(Type, string, bool) key = (type, name, withArg);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(flags)) {
					if (m.Name != name) continue;
					int n = m.GetParameters().Length;
					if (n == 0 || (withArg && n == 1)) {
						if (found == null || (withArg && n == 1)) found = m;
					}
				}
			}
			methodCache[key] = found;
			return found;
		}

		internal static bool Call(Component c, string method) {
			MethodInfo m = FindMethod(c.GetType(), method, false);
			if (m == null) return false;
			Invoke(m, c, null);
			return true;
		}

		static void Invoke(MethodInfo m, object target, object[] args) {
			try {
				m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				// Unity logs an exception in a message and carries on with the frame.
				Debug.LogError(e.InnerException.ToString());
			}
		}

		internal static bool Send(GameObject go, string method, object value, SendMessageOptions options) {
			bool any = false;
			foreach (Component c in go.components.ToArray()) {
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = FindMethod(c.GetType(), method, true);
				if (m == null) continue;
				any = true;
				Invoke(m, c, m.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			if (!any && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + method + " has no receiver!");
			}
			return any;
		}

		internal static void Broadcast(GameObject go, string method, SendMessageOptions options) {
			List<GameObject> all = new List<GameObject>();
			Collect(go, all);
			bool any = false;
			foreach (GameObject g in all) {
				if (g.activeInHierarchy && Send(g, method, null, SendMessageOptions.DontRequireReceiver)) any = true;
			}
			if (!any && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("BroadcastMessage " + method + " has no receiver!");
			}
		}

		internal static Component InChildren(GameObject go, Type type, List<Component> all) {
			List<GameObject> objects = new List<GameObject>();
			Collect(go, objects);
			foreach (GameObject g in objects) {
				if (!g.activeInHierarchy && g.inScene) continue;
				foreach (Component c in g.components) {
					if (c.destroyed || !type.IsInstanceOfType(c)) continue;
					if (all == null) return c;
					all.Add(c);
				}
			}
			return null;
		}

		// ---- frame loop ----

		internal static void RunFrame() {
			inFrame = true;
			try {
				MonoBehaviour[] list = behaviours.ToArray();
				foreach (MonoBehaviour mb in list) {
					if (Live(mb) && !mb.started) {
						mb.started = true;
						Call(mb, "Start");
					}
				}
				// FixedUpdate runs once per fixed step (0.02 s) that the frame's time covers, as in Unity.
				while (Time.BeginFixedStep()) {
					foreach (MonoBehaviour mb in list) {
						if (Live(mb) && mb.started) Call(mb, "FixedUpdate");
					}
					Time.EndFixedStep();
				}
				// Each live, started behaviour gets OnGUI once per frame here, unlike Unity, which
				// calls it at least twice per frame (a layout pass and a repaint pass) and again
				// for each input event.
				foreach (string message in new string[] { "Update", "LateUpdate", "OnGUI" }) {
					foreach (MonoBehaviour mb in list) {
						if (Live(mb) && mb.started) Call(mb, message);
					}
				}
			} finally {
				inFrame = false;
			}
			while (pendingDestroy.Count > 0) {
				Object[] pending = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in pending) DestroyNow(o);
			}
		}

		static bool Live(MonoBehaviour mb) {
			return !mb.destroyed && mb.awoken && mb.m_Enabled && mb.gameObject.inScene && mb.gameObject.activeInHierarchy;
		}

		// ---- destroy ----

		internal static void DestroyNow(Object obj) {
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				bool live = go.inScene && go.activeInHierarchy;
				foreach (Component c in go.components.ToArray()) DestroyComponent(c, live);
				go.destroyed = true;
				Transform p = go.transform.m_Parent;
				if (p != null) p.children.Remove(go.transform);
				roots.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null) {
				// Destroying a Transform is ignored here without a message, unlike Unity, which
				// refuses it and logs an error.
				if (comp is Transform) return;
				DestroyComponent(comp, comp.gameObject.inScene && comp.gameObject.activeInHierarchy);
				comp.gameObject.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}

		static void DestroyComponent(Component c, bool live) {
			if (c.destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && live && mb.awoken && mb.m_Enabled) Call(mb, "OnDisable");
			if (mb != null && mb.awoken) Call(mb, "OnDestroy");
			c.destroyed = true;
			if (mb != null) behaviours.Remove(mb);
		}

		internal static void Clear() {
			inFrame = false;
			pendingDestroy.Clear();
			foreach (GameObject go in roots.ToArray()) DestroyNow(go);
			roots.Clear();
			behaviours.Clear();
		}

		// ---- type lookup by simple name ----

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

		// Global namespace first, then UnityEngine, then any namespace; a name with dots is a full name.
		internal static Type FindType(string name) {
			Type found;
			if (typeCache.TryGetValue(name, out found)) return found;
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			string[] wanted = name.Contains(".") ? new string[] { name } : new string[] { name, "UnityEngine." + name };
			foreach (string full in wanted) {
				foreach (Assembly a in assemblies) {
					Type t = a.GetType(full, false);
					if (t != null) { found = t; break; }
				}
				if (found != null) break;
			}
			if (found == null && !name.Contains(".")) {
				foreach (Assembly a in assemblies) {
					if (a.IsDynamic) continue;
					Type[] types;
					try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types) {
						if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
					}
					if (found != null) break;
				}
			}
			if (found != null) typeCache[name] = found;
			return found;
		}

		// ---- Instantiate: a deep copy of a GameObject hierarchy ----

		internal static Object Clone(Object original, Vector3? position, Quaternion rotation, bool place) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null) {
				// An object that is neither a GameObject nor a Component is copied field by field,
				// so its array and class fields stay shared with the original; Unity copies such
				// an object's serialised data instead.
				Object copy = (Object)CloneMemberwise(original);
				copy.destroyed = false;
				return copy;
			}
			GameObject source = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
			GameObject root = CopyObject(source, map);
			root.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			// The copy is a root object, placed where asked or where the original stands in the world.
			root.transform.position = place ? position.Value : source.transform.position;
			root.transform.rotation = place ? rotation : source.transform.rotation;
			roots.Add(root);
			List<GameObject> all = new List<GameObject>();
			Collect(root, all);
			foreach (GameObject g in all) g.inScene = true;
			foreach (GameObject g in all) {
				foreach (Component c in g.components.ToArray()) Register(c, false);
			}
			foreach (GameObject g in all) {
				if (g.activeInHierarchy) NotifyObject(g, true);
			}
			return go != null ? (Object)root : map[comp];
		}

		static GameObject CopyObject(GameObject src, Dictionary<Object, Object> map) {
			GameObject dst = new GameObject(src.name, false);
			dst.m_Active = src.m_Active;
			map[src] = dst;
			Transform st = src.transform, dt = dst.transform;
			map[st] = dt;
			dt.m_LocalPosition = st.m_LocalPosition;
			dt.m_LocalRotation = st.m_LocalRotation;
			dt.m_LocalScale = st.m_LocalScale;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_GameObject = dst;
				dst.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in st.children) {
				GameObject nchild = CopyObject(child.gameObject, map);
				nchild.transform.m_Parent = dt;
				dt.children.Add(nchild.transform);
			}
			return dst;
		}

		static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		static object CloneMemberwise(object o) { return memberwise.Invoke(o, null); }

		// The copy starts new (field initialisers run) and takes the fields Unity would copy: the public ones of
		// the project's components that Unity serialises, every field of the engine's own. Fields that point into
		// the copied hierarchy are re-pointed to the copy; arrays, lists and [Serializable] objects are copied.
		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map) {
			for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType) {
				if (t == typeof(MonoBehaviour)) continue;
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!engine && (!f.IsPublic || !Serialised(f.FieldType))) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}

		// What Unity keeps of a public field: values, engine objects, arrays and lists of them, [Serializable]
		// classes of the project; not dictionaries, delegates or other classes.
		static bool Serialised(Type t) {
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serialised(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialised(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !IsFramework(t.Assembly);
		}

		static bool IsFramework(Assembly a) {
			string n = a.GetName().Name;
			return a == typeof(object).Assembly || n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib";
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			if (v == null) return null;
			Object o = v as Object;
			if (o != null) {
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : v;
			}
			Array arr = v as Array;
			if (arr != null && arr.Rank == 1) {
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)) {
				IList list = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v) list.Add(Remap(item, map));
				return list;
			}
			if (vt.IsClass && vt.IsSerializable && !IsFramework(vt.Assembly) && !(v is Delegate)) return CloneMemberwise(v);
			return v;
		}

		sealed class ReferenceComparer : IEqualityComparer<Object> {
			internal static readonly ReferenceComparer Instance = new ReferenceComparer();
			public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
		}
	}
}
