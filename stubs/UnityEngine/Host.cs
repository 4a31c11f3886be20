// Plain stand-in for the Unity engine: the host's side, not the engine's API (screen, scenes, frame step, input state),
// and the engine's loop that sends the messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public class GuiCall {
		public string Kind;   // "Label", "Button", "TextField", "TextArea", "Texture"
		public Rect Rect;
		public string Text;
	}

	public static class Host {
		public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }

		static string resourcesFolder;
		public static string ResourcesFolder {
			get { return resourcesFolder ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
			set { resourcesFolder = value; Resources.cache.Clear(); }
		}

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Ends the current scene's objects, builds the named one, then wakes its active objects.
		public static void LoadScene(string name) {
			Action build = scenes[name];
			foreach (GameObject g in objects) Mark(g);
			objects.Clear(); behaviours.Clear(); invokes.Clear(); coroutines.Clear(); toDestroy.Clear();
			pendingLevel = null;
			LastGui = new List<GuiCall>();
			GUI.focus = -1;
			Application.loadedLevelName = name;
			loading = true;
			try { build(); } finally { loading = false; }
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Awake(b);
		}

		// One frame of 1/50 s.
		public static void Step() {
			// The loop itself sends no LateUpdate, OnEnable or OnDisable, which Unity sends to
			// active behaviours.
			Time.frame++;
			Input.BeginFrame();
			for (int i = 0, n = behaviours.Count; i < n; i++) Ready(behaviours[i]);
			for (int i = 0, n = behaviours.Count; i < n; i++) {
				MonoBehaviour b = behaviours[i];
				if (b.fixedUpdate != null && Ready(b)) b.fixedUpdate();
			}
			Physics.Step(Time.deltaTime);
			for (int i = 0, n = behaviours.Count; i < n; i++) {
				MonoBehaviour b = behaviours[i];
				if (Ready(b) && b.update != null) b.update();
			}
			RunInvokes();
			RunCoroutines();
			List<GuiCall> gui = GUI.Begin();
			for (int i = 0, n = behaviours.Count; i < n; i++) {
				MonoBehaviour b = behaviours[i];
				if (b.onGUI == null || !b.started || !Ready(b)) continue;
				GUI.matrix = Matrix4x4.identity;
				// OnGUI runs once a frame here, while Unity calls it once for each GUI event, at
				// least a layout and a repaint pass every frame.
				b.onGUI();
			}
			GUI.typed = string.Empty;
			LastGui = gui;
			EndOfFrame();
			Input.EndFrame();
			if (pendingLevel != null) LoadScene(pendingLevel);
		}

		public static void SetMouse(float x, float y, bool down) { Input.mouse = new Vector3(x, y, 0); Input.mouseHeld = down; }
		public static void SetKey(KeyCode key, bool down) { if (down) Input.held.Add(key); else Input.held.Remove(key); }
		public static void SetAcceleration(Vector3 acc) { Input.acceleration = acc; }
		public static void TypeText(string text) { GUI.typed += text; }
		public static List<GuiCall> LastGui { get; private set; } = new List<GuiCall>();
		public static List<GameObject> AllObjects() { return objects.FindAll(g => !g.destroyed); }
		public static Action<string> Print = Console.WriteLine;
		public static void ReloadPlayerPrefs() { PlayerPrefs.Load(); }

		// The engine's state.
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Object> toDestroy = new List<Object>();
		internal static List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static bool loading;
		internal static string pendingLevel;

		internal class PendingInvoke {
			public MonoBehaviour owner;
			public string method;
			public float due;
			public bool done;
		}

		internal static void Register(Component c, bool wake) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			Type t = b.GetType();
			b.fixedUpdate = Bind(Method(t, "FixedUpdate"), b);
			b.update = Bind(Method(t, "Update"), b);
			b.onGUI = Bind(Method(t, "OnGUI"), b);
			behaviours.Add(b);
			if (wake) Awake(b);
		}

		static Action Bind(MethodInfo m, MonoBehaviour b) {
			return m == null || m.GetParameters().Length > 0 ? null : (Action)m.CreateDelegate(typeof(Action), b);
		}

		static void Awake(MonoBehaviour b) {
			b.awoken = true;
			Call(b, "Awake", null);
		}

		// Wakes the behaviours of an object that became active, and of its active children.
		internal static void WakeTree(GameObject g) {
			if (!g.activeSelf) return;
			foreach (Component c in g.components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.awoken && !b.destroyed) Awake(b);
			}
			foreach (Transform child in g.transform.children.ToArray()) WakeTree(child.gameObject);
		}

		static bool Ready(MonoBehaviour b) {
			if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy) return false;
			if (!b.awoken) Awake(b);
			if (!b.started) {
				b.started = true;
				IEnumerator routine = Call(b, "Start", null) as IEnumerator;
				if (routine != null) b.StartCoroutine(routine);
			}
			return true;
		}

		// Calls a message by name whatever its access; a one-parameter method gets arg.
		internal static object Call(MonoBehaviour b, string name, object arg) {
			MethodInfo m = Method(b.GetType(), name);
			if (m == null) return null;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { arg };
			return m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo Method(Type type, string name) {
			MethodInfo found;
			if (methods.TryGetValue((type, name), out found)) return found;
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(all))
					if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
			methods[(type, name)] = found;
			return found;
		}

		// Fields that refer to engine objects: Instantiate points them at the copies.
		static readonly Dictionary<Type, List<FieldInfo>> objectFields = new Dictionary<Type, List<FieldInfo>>();
		internal static List<FieldInfo> ObjectFields(Type type) {
			List<FieldInfo> found;
			if (objectFields.TryGetValue(type, out found)) return found;
			found = new List<FieldInfo>();
			const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(all))
					if (typeof(Object).IsAssignableFrom(f.FieldType)) found.Add(f);
			objectFields[type] = found;
			return found;
		}

		static void RunInvokes() {
			for (int i = 0, n = invokes.Count; i < n; i++) {
				PendingInvoke p = invokes[i];
				if (p.done || p.owner.destroyed || Time.time < p.due - 1e-4f) continue;
				p.done = true;
				Call(p.owner, p.method, null);
			}
			invokes.RemoveAll(p => p.done || p.owner.destroyed);
		}

		internal static void Resume(Coroutine c) {
			c.lastFrame = Time.frame;
			if (!c.routine.MoveNext()) { c.done = true; return; }
			c.wait = c.routine.Current;
			WaitForSeconds w = c.wait as WaitForSeconds;
			if (w != null) c.resumeAt = Time.time + w.seconds;
		}

		// At most one step a frame; a WWW is waited for, so the coroutine goes on in the next frame.
		static void RunCoroutines() {
			for (int i = 0, n = coroutines.Count; i < n; i++) {
				Coroutine c = coroutines[i];
				if (c.done || c.lastFrame == Time.frame) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (c.wait is WaitForSeconds && Time.time < c.resumeAt - 1e-4f) continue;
				Coroutine inner = c.wait as Coroutine;
				if (inner != null && !inner.done) continue;
				WWW www = c.wait as WWW;
				if (www != null) www.Wait();
				Resume(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		static void EndOfFrame() {
			if (toDestroy.Count == 0) return;
			foreach (Object o in toDestroy) {
				GameObject g = o as GameObject;
				Component c = o as Component;
				if (g != null) {
					if (g.transform.parentT != null) g.transform.parentT.children.Remove(g.transform);
					Mark(g);
				} else if (c != null) {
					// A destroyed component is only marked here and gets no OnDestroy, while Unity
					// sends OnDestroy to an awoken MonoBehaviour removed with Destroy.
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				} else o.destroyed = true;
			}
			toDestroy.Clear();
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void Mark(GameObject g) {
			g.destroyed = true;
			foreach (Component c in g.components) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.awoken && !c.destroyed) Call(b, "OnDestroy", null);
				c.destroyed = true;
			}
			foreach (Transform child in g.transform.children) Mark(child.gameObject);
		}
	}
}
