// Plain stand-in for the Unity engine: rigid bodies, box colliders, contacts and the physics step.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum ForceMode { Force, VelocityChange }

	public class Rigidbody : Component {
		public float mass = 1;
		public Vector3 velocity, angularVelocity;
		public Vector3 centerOfMass;   // local
		public bool useGravity = true, detectCollisions = true;
		bool kinematic;
		// Forces and torques gathered since the last step (world), and velocity changes.
		internal Vector3 force, torque, dVel, dAngVel;
		internal HashSet<Collider> touching = new HashSet<Collider>();

		public Rigidbody() { Physics.bodies.Add(this); }

		// A kinematic body stops; it moves again from rest.
		public bool isKinematic {
			get { return kinematic; }
			set { kinematic = value; if (value) velocity = angularVelocity = Vector3.zero; }
		}

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force) {
			if (mode == ForceMode.Force) force += f; else dVel += f;
		}
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force) {
			if (mode == ForceMode.Force) torque += t; else dAngVel += t;
		}
		// Adds the force and its torque about the world centre of mass.
		public void AddForceAtPosition(Vector3 f, Vector3 position) {
			Transform t = transform;
			force += f;
			torque += Vector3.Cross(position - (t.position + t.rotation * centerOfMass), f);
		}

		internal override Component CloneFor(GameObject g) {
			Rigidbody b = (Rigidbody)base.CloneFor(g);
			b.touching = new HashSet<Collider>();
			Physics.bodies.Add(b);
			return b;
		}
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// World shape: read again when the collider or its own transform changes (its parents are taken as still).
		internal Vector3 wCenter, wHalf;
		internal Quaternion wRot, wInv;
		internal float radius2;
		Vector3 seenPos, seenScale, seenCenter, seenSize;
		Quaternion seenRot;
		Transform seenParent;
		bool seen;

		public BoxCollider() { Physics.boxes.Add(this); }

		internal void Refresh() {
			Transform t = transform;
			Vector3 lp = t.localPosition;
			Quaternion lr = t.localRotation;
			if (seen && Same(lp, seenPos) && Same(t.localScale, seenScale) && lr.x == seenRot.x && lr.y == seenRot.y && lr.z == seenRot.z && lr.w == seenRot.w
				&& (object)t.parentT == seenParent && Same(center, seenCenter) && Same(size, seenSize)) return;
			seen = true;
			seenPos = lp; seenScale = t.localScale; seenRot = lr; seenParent = t.parentT; seenCenter = center; seenSize = size;
			Vector3 s = t.lossyScale;
			wRot = t.rotation;
			wInv = Quaternion.Inverse(wRot);
			wCenter = t.TransformPoint(center);
			wHalf = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
			float r = wHalf.magnitude + Physics.Skin;
			radius2 = r * r;
		}
		static bool Same(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }

		internal override Component CloneFor(GameObject g) {
			BoxCollider c = (BoxCollider)base.CloneFor(g);
			c.seen = false;
			Physics.boxes.Add(c);
			return c;
		}
	}

	// Not a contact shape here.
	public class MeshCollider : Collider {
		public Mesh sharedMesh;
	}

	public struct ContactPoint {
		public Vector3 normal;   // out of the touched face
	}

	public class Collision {
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		internal static List<Rigidbody> bodies = new List<Rigidbody>();
		internal static List<BoxCollider> boxes = new List<BoxCollider>();

		internal const float Skin = 0.01f;
		const float AngularDrag = 0.05f, MaxAngularVelocity = 7;

		// Moves every awake, non-kinematic body by dt, then resolves its contacts.
		internal static void Step(float dt) {
			bodies.RemoveAll(b => b.destroyed);
			boxes.RemoveAll(c => c.destroyed);
			foreach (BoxCollider c in boxes) c.Refresh();
			for (int i = 0, n = bodies.Count; i < n; i++) {
				Rigidbody b = bodies[i];
				if (b.destroyed || !b.gameObject.activeInHierarchy) continue;
				if (b.isKinematic) { b.force = b.torque = b.dVel = b.dAngVel = Vector3.zero; continue; }
				Move(b, dt);
				if (b.detectCollisions) Touch(b); else b.touching.Clear();
			}
		}

		// Colliders of an object that has a body, or is below one, are not static.
		static bool OnBody(Transform t) {
			for (; t != null; t = t.parentT) if (t.gameObject.GetComponent<Rigidbody>() != null) return true;
			return false;
		}

		// Integrates the centre of mass and the rotation about it; inertia of a 2x2x6 m box.
		static void Move(Rigidbody b, float dt) {
			Transform t = b.transform;
			Quaternion q = t.rotation;
			Vector3 com = t.position + q * b.centerOfMass;
			b.velocity += (b.force / b.mass + (b.useGravity ? gravity : Vector3.zero)) * dt + b.dVel;
			float ixy = b.mass * (4 + 36) / 12f, iz = b.mass * (4 + 4) / 12f;
			Vector3 tl = Quaternion.Inverse(q) * b.torque;
			b.angularVelocity += q * new Vector3(tl.x / ixy, tl.y / ixy, tl.z / iz) * dt + b.dAngVel;
			b.angularVelocity *= Math.Max(0, 1 - AngularDrag * dt);
			float w = b.angularVelocity.magnitude;
			if (w > MaxAngularVelocity) { b.angularVelocity *= MaxAngularVelocity / w; w = MaxAngularVelocity; }
			b.force = b.torque = b.dVel = b.dAngVel = Vector3.zero;
			com += b.velocity * dt;
			if (w > 0) q = (Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, b.angularVelocity) * q).Normalized();
			t.rotation = q;
			t.position = com - q * b.centerOfMass;
		}

		// The body's origin against the boxes: pushed out of solid ones, enter messages on a new touch.
		static void Touch(Rigidbody b) {
			Transform t = b.transform;
			Vector3 p = t.position;
			List<Collider> now = null;
			for (int i = 0, n = boxes.Count; i < n; i++) {
				BoxCollider box = boxes[i];
				float ex = p.x - box.wCenter.x, ey = p.y - box.wCenter.y, ez = p.z - box.wCenter.z;
				if (ex * ex + ey * ey + ez * ez > box.radius2 || !box.enabled || !box.gameObject.activeInHierarchy
					|| OnBody(box.transform)) continue;
				Vector3 l = box.wInv * new Vector3(ex, ey, ez);
				// Depth inside each pair of faces; the least is the nearest face.
				float dx = box.wHalf.x - Math.Abs(l.x), dy = box.wHalf.y - Math.Abs(l.y), dz = box.wHalf.z - Math.Abs(l.z);
				float skin = box.isTrigger ? 0 : Skin;
				if (dx <= -skin || dy <= -skin || dz <= -skin) continue;
				(now ??= new List<Collider>()).Add(box);
				bool isNew = !b.touching.Contains(box);
				if (box.isTrigger) {
					if (isNew) Send(b, "OnTriggerEnter", box);
					continue;
				}
				Vector3 axis;
				float depth;
				if (dx <= dy && dx <= dz) { axis = new Vector3(l.x < 0 ? -1 : 1, 0, 0); depth = dx; }
				else if (dy <= dz) { axis = new Vector3(0, l.y < 0 ? -1 : 1, 0); depth = dy; }
				else { axis = new Vector3(0, 0, l.z < 0 ? -1 : 1); depth = dz; }
				Vector3 normal = box.wRot * axis;
				Vector3 v = b.velocity;
				if (depth > 0) {
					p += normal * depth;
					t.position = p;
					float into = Vector3.Dot(b.velocity, normal);
					if (into < 0) b.velocity -= normal * into;
				}
				if (isNew) Send(b, "OnCollisionEnter", new Collision {
					relativeVelocity = -v, contacts = new[] { new ContactPoint { normal = normal } } });
			}
			b.touching.Clear();
			if (now != null) b.touching.UnionWith(now);
		}

		// Collision messages go to every behaviour of the body's object, enabled or not.
		static void Send(Rigidbody b, string message, object arg) {
			foreach (Component c in b.gameObject.components.ToArray()) {
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null && !m.destroyed) Host.Call(m, message, arg);
			}
		}
	}
}
