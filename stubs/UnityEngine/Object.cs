// Plain stand-in for the Unity engine: objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		string objName;
		internal bool destroyed;

		public string name {
			get { Component c = this as Component; return c != null ? c.gameObject.objName : objName; }
			set { Component c = this as Component; if (c != null) c.gameObject.objName = value; else objName = value; }
		}

		// A destroyed object equals null, as in the engine.
		public static bool operator ==(Object a, Object b) {
			if ((object)a == null || (object)b == null) return ((object)a == null || a.destroyed) && ((object)b == null || b.destroyed);
			return (object)a == (object)b;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return (object)this == o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		// Deep copy of a game object with its children and components, at the original's world pose.
		public static Object Instantiate(Object original) {
			// Only a GameObject or a Component can be copied here: any other object, such as a
			// Material, fails the cast to Component, while Unity clones it.
			GameObject go = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Copy(go, map);
			copy.name = go.name + "(Clone)";
			copy.transform.SetWorld(go.transform.position, go.transform.rotation);
			foreach (Object o in map.Values) {
				Component c = o as Component;
				if (c == null || c is Transform) continue;
				foreach (FieldInfo f in Host.ObjectFields(c.GetType())) {
					Object v = (Object)f.GetValue(c), nv;
					if ((object)v != null && map.TryGetValue(v, out nv)) f.SetValue(c, nv);
				}
			}
			if (!Host.loading && copy.activeInHierarchy) Host.WakeTree(copy);
			return map[original];
		}

		static GameObject Copy(GameObject go, Dictionary<Object, Object> map) {
			GameObject g = new GameObject(go.name, false);
			g.tag = go.tag;
			g.activeSelf = go.activeSelf;
			map[go] = g;
			foreach (Component c in go.components) {
				Component n = c.CloneFor(g);
				map[c] = n;
				g.components.Add(n);
				if (!(n is Transform)) Host.Register(n, false);
			}
			foreach (Transform child in go.transform.children) {
				GameObject cg = Copy(child.gameObject, map);
				cg.transform.parentT = g.transform;
				g.transform.children.Add(cg.transform);
			}
			return g;
		}

		// Destroyed at the end of the frame.
		public static void Destroy(Object obj) {
			if ((object)obj != null) Host.toDestroy.Add(obj);
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public bool activeSelf { get; internal set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool withTransform) {
			this.name = name;
			activeSelf = true;
			Host.objects.Add(this);
			if (withTransform) components.Add(new Transform { gameObject = this });
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeInHierarchy {
			get { Transform p = transform.parentT; return activeSelf && (p == null || p.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (activeSelf == value) return;
			activeSelf = value;
			// Only Awake is sent, to behaviours not yet awoken; Unity also sends OnEnable on
			// activation and OnDisable on deactivation, which SetActive never does here.
			if (value && !Host.loading && activeInHierarchy) Host.WakeTree(this);
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponentInChildren<T>() where T : class { return transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class {
			return transform.GetComponentsInChildren<T>(includeInactive);
		}

		public T AddComponent<T>() where T : Component {
			T c = (T)Activator.CreateInstance(typeof(T), true);
			c.gameObject = this;
			components.Add(c);
			Host.Register(c, !Host.loading && activeInHierarchy);
			return c;
		}

		// A name, or a path such as "root/child"; active objects only.
		public static GameObject Find(string name) {
			string[] path = name.Split('/');
			foreach (GameObject g in Host.objects) {
				if (g.destroyed || g.name != path[path.Length - 1] || !g.activeInHierarchy) continue;
				Transform t = g.transform;
				int i = path.Length - 2;
				for (; i >= 0 && t.parentT != null && t.parentT.name == path[i]; i--) t = t.parentT;
				if (i < 0) return g;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			List<GameObject> found = new List<GameObject>();
			// A tag that was never defined simply matches nothing here, while Unity throws a
			// UnityException for it.
			foreach (GameObject g in Host.objects) if (!g.destroyed && g.tag == tag && g.activeInHierarchy) found.Add(g);
			return found.ToArray();
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

		public T GetComponentInChildren<T>() where T : class {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class {
			List<T> found = new List<T>();
			Collect(transform, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(Transform t, bool inactive, List<T> found) where T : class {
			if (!inactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.components) if (c is T && !c.destroyed) found.Add(c as T);
			foreach (Transform child in t.children) Collect(child, inactive, found);
		}

		public Camera camera { get { return gameObject.camera; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public GUITexture guiTexture { get { return gameObject.guiTexture; } }
		public GUIText guiText { get { return gameObject.guiText; } }
		public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }

		// The copy made by Instantiate; components with engine state reset it in an override.
		internal virtual Component CloneFor(GameObject g) {
			// MemberwiseClone copies every field, private ones too, and leaves arrays and lists
			// shared between original and copy; Unity copies only serialized fields and gives the
			// copy its own arrays and lists.
			Component c = (Component)MemberwiseClone();
			c.gameObject = g;
			return c;
		}
	}

	public class Transform : Component {
		internal Transform parentT;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal Transform() { }

		public Transform parent {
			get { return parentT; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentT != null) parentT.children.Remove(this);
				parentT = value;
				if (value != null) value.children.Add(this);
				// World position and rotation are kept, but localScale stays as it was, so the
				// world scale can change; Unity adjusts the local scale to keep it as well.
				SetWorld(p, r);
			}
		}
		internal void SetWorld(Vector3 p, Quaternion r) { position = p; rotation = r; }

		public Vector3 lossyScale {
			get { return parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale); }
		}
		public Vector3 position {
			get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 s = lossyScale, l = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
		}
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }

		// Rotation by Euler angles in local space.
		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }


		// A child's name or a path of names below this transform, active or not.
		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part && !c.destroyed) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		internal override Component CloneFor(GameObject g) {
			Transform t = (Transform)base.CloneFor(g);
			t.parentT = null;
			t.children = new List<Transform>();
			return t;
		}
	}

	public class Behaviour : Component {
		/// <summary>
		/// A plain field: changing it sends no OnEnable or OnDisable, which Unity does for a
		/// MonoBehaviour.
		/// </summary>
		public bool enabled = true;
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal float resumeAt;
		internal int lastFrame;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		internal Action fixedUpdate, update, onGUI;

		public void Invoke(string methodName, float time) {
			Host.invokes.Add(new Host.PendingInvoke { owner = this, method = methodName, due = Time.time + time });
		}
		public void CancelInvoke(string methodName) {
			foreach (Host.PendingInvoke p in Host.invokes) if (p.owner == this && p.method == methodName) p.done = true;
		}

		// Runs the routine to its first yield now, then on later frames.
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Host.coroutines.Add(c);
			Host.Resume(c);
			return c;
		}

		internal override Component CloneFor(GameObject g) {
			MonoBehaviour b = (MonoBehaviour)base.CloneFor(g);
			b.awoken = b.started = false;
			b.fixedUpdate = b.update = b.onGUI = null;
			return b;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
