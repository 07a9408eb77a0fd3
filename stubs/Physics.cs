// Stand-in for the engine's physics (UnityEngine): colliders as boxes in world space (position and
// scale, rotation left out), raycasts against them, and trigger and collision contacts worked out
// from their overlaps after each FixedUpdate. Bodies are not simulated: nothing moves unless the
// code or the host moves it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

	public class Collider : Behaviour {
		public bool isTrigger;
		internal virtual void Box(out Vector3 min, out Vector3 max) { min = max = transform.position; }
		internal void Around(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max) {
			Vector3 s = transform.lossyScale, c = transform.position + Vector3.Scale(center, s);
			Vector3 half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2;
			min = c - half;
			max = c + half;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override void Box(out Vector3 min, out Vector3 max) => Around(center, size, out min, out max);
	}

	public class CapsuleCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		internal override void Box(out Vector3 min, out Vector3 max) => Around(center, new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius), out min, out max);
	}

	public class Collider2D : Collider { }

	public class BoxCollider2D : Collider2D {
		public Vector2 offset;
		public Vector2 size = new Vector2(1, 1);
		internal override void Box(out Vector3 min, out Vector3 max) => Around(offset, new Vector3(size.x, size.y, 0), out min, out max);
	}

	public class EdgeCollider2D : Collider2D {
		public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
		internal override void Box(out Vector3 min, out Vector3 max) {
			float x0 = points.Min(p => p.x), x1 = points.Max(p => p.x), y0 = points.Min(p => p.y), y1 = points.Max(p => p.y);
			Around(new Vector2((x0 + x1) / 2, (y0 + y1) / 2), new Vector3(x1 - x0, y1 - y0, 0), out min, out max);
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float drag;
		public float mass = 1f;
		public Vector3 centerOfMass;
		public RigidbodyConstraints constraints;
		/// <summary>Velocity changes by force x fixedDeltaTime / mass.</summary>
		public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime / mass;
		/// <summary>
		/// The position is ignored here, so the force only changes velocity, unlike Unity, where a
		/// force away from the centre of mass also adds torque.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force);
		/// <summary>
		/// This stub always reports the body awake, and WakeUp does nothing, unlike Unity, where a
		/// resting body can fall asleep.
		/// </summary>
		public bool IsSleeping() => false;
		public void WakeUp() { }
	}

	public class Rigidbody2D : Component {
		public Vector2 velocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public void AddForce(Vector2 force) => velocity += force * (Time.fixedDeltaTime / mass);
	}

	public class WheelCollider : Component {
		/// <summary>
		/// Here rpm is a plain field that any code may set, unlike Unity, where it is read-only and
		/// comes from the simulated wheel spin.
		/// </summary>
		public float motorTorque, brakeTorque, steerAngle, rpm;
		/// <summary>
		/// This stub gives the collider's own transform pose, unlike Unity, where the pose follows
		/// the suspension travel and the wheel's spin.
		/// </summary>
		public void GetWorldPose(out Vector3 pos, out Quaternion quat) {
			pos = transform.position;
			quat = transform.rotation;
		}
	}

	public class DistanceJoint2D : Behaviour {
		public Rigidbody2D connectedBody;
		public Vector2 connectedAnchor;
		public float distance;
	}

	public struct RaycastHit {
		public Transform transform;
		public Collider collider;
		public float distance;
		public Vector3 point;
	}

	public struct RaycastHit2D {
		public Transform transform;
		public Collider2D collider;
		public float distance;
		public Vector2 point;
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Collision {
		public Collider collider;
		public Transform transform => collider.transform;
		public GameObject gameObject => collider.gameObject;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
		/// <summary>Relative velocity times mass.</summary>
		public Vector3 impulse;
	}

	public class Collision2D : Collision { }

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public static bool queriesHitTriggers = true;
		internal static HashSet<(Collider, Collider)> pairs = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity) => Raycast(origin, direction, out _, maxDistance);
		/// <summary>
		/// The layerMask argument is ignored here, so every layer is hit, unlike Unity, where only
		/// colliders on layers in the mask are hit.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
			int layerMask = -1, QueryTriggerInteraction query = QueryTriggerInteraction.UseGlobal) {
			bool triggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			// A collider that holds the start is not hit.
			Collider c = Cast(origin, direction, maxDistance, false, triggers, false, out float t);
			hitInfo = c == null ? default : new RaycastHit { collider = c, transform = c.transform, distance = t, point = origin + direction.normalized * t };
			return c != null;
		}

		internal static IEnumerable<Collider> Live(bool twoD) => Engine.objects.ToList()
			.Where(g => !g.destroyed && g.activeInHierarchy)
			.SelectMany(g => g.GetComponents<Collider>())
			.Where(c => c.enabled && c is Collider2D == twoD);

		internal static Collider Cast(Vector3 o, Vector3 dir, float maxDistance, bool twoD, bool triggers, bool hitStart, out float distance) {
			Vector3 d = dir.normalized;
			Collider best = null;
			distance = 0;
			if (d == Vector3.zero)
				return null;
			foreach (Collider c in Live(twoD)) {
				if (c.isTrigger && !triggers)
					continue;
				c.Box(out Vector3 min, out Vector3 max);
				float near = float.NegativeInfinity, far = float.PositiveInfinity;
				bool miss = false;
				for (int i = 0; i < (twoD ? 2 : 3) && !miss; i++) {
					if (Math.Abs(d[i]) < 1e-7f) {
						miss = o[i] < min[i] || o[i] > max[i];
						continue;
					}
					float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (miss || far < near || far < 0 || (near <= 0 && !hitStart))
					continue;
				float t = Math.Max(near, 0);
				if (t <= maxDistance && (best == null || t < distance)) {
					best = c;
					distance = t;
				}
			}
			return best;
		}

		static bool Overlap(Collider a, Collider b, bool twoD, out Vector3 point) {
			a.Box(out Vector3 amin, out Vector3 amax);
			b.Box(out Vector3 bmin, out Vector3 bmax);
			point = Vector3.zero;
			for (int i = 0; i < (twoD ? 2 : 3); i++) {
				if (amin[i] >= bmax[i] || bmin[i] >= amax[i])
					return false;
				point[i] = (Math.Max(amin[i], bmin[i]) + Math.Min(amax[i], bmax[i])) / 2;
			}
			return true;
		}

		/// <summary>
		/// Pairs that start to overlap, one side with a body, get OnTriggerEnter(2D) if either is a
		/// trigger, else OnCollisionEnter(2D); trigger pairs that part get OnTriggerExit(2D).
		/// </summary>
		internal static void Contacts() {
			// Only enter and trigger-exit messages are sent here, unlike Unity, which also sends
			// OnTriggerStay, OnCollisionStay and OnCollisionExit.
			List<(Collider a, Collider b, Vector3 point)> now = new List<(Collider, Collider, Vector3)>();
			foreach (bool twoD in new[] { false, true }) {
				List<Collider> all = Live(twoD).ToList();
				for (int i = 0; i < all.Count; i++)
					for (int j = i + 1; j < all.Count; j++) {
						Collider a = all[i], b = all[j];
						Component ra = Body(a, twoD), rb = Body(b, twoD);
						if ((ra != null || rb != null) && ra != rb && a.gameObject != b.gameObject && Overlap(a, b, twoD, out Vector3 point))
							now.Add((a, b, point));
					}
			}
			HashSet<(Collider, Collider)> before = pairs;
			pairs = new HashSet<(Collider, Collider)>(now.Select(p => (p.a, p.b)));
			// Pairs that part are told first, then pairs that meet.
			foreach ((Collider a, Collider b) in before.Except(pairs))
				if ((a.isTrigger || b.isTrigger) && Live(a is Collider2D).Contains(a) && Live(a is Collider2D).Contains(b)) {
					string s = a is Collider2D ? "2D" : "";
					a.gameObject.SendMessage("OnTriggerExit" + s, b);
					b.gameObject.SendMessage("OnTriggerExit" + s, a);
				}
			foreach ((Collider a, Collider b, Vector3 point) in now.Where(p => !before.Contains((p.a, p.b)))) {
				bool twoD = a is Collider2D;
				string s = twoD ? "2D" : "";
				if (a.isTrigger || b.isTrigger) {
					a.gameObject.SendMessage("OnTriggerEnter" + s, b);
					b.gameObject.SendMessage("OnTriggerEnter" + s, a);
				} else {
					Component ra = Body(a, twoD), rb = Body(b, twoD);
					a.gameObject.SendMessage("OnCollisionEnter" + s, Hit(b, ra, rb, point, twoD));
					b.gameObject.SendMessage("OnCollisionEnter" + s, Hit(a, rb, ra, point, twoD));
				}
			}
		}

		static Component Body(Collider c, bool twoD) => twoD ? c.GetComponentInParent<Rigidbody2D>() : c.GetComponentInParent<Rigidbody>();

		static Vector3 Velocity(Component body) => body is Rigidbody r ? r.velocity : body is Rigidbody2D r2 ? (Vector3)r2.velocity : Vector3.zero;

		/// <summary>What one side is told of the other.</summary>
		static Collision Hit(Collider other, Component own, Component others, Vector3 point, bool twoD) {
			Collision c = twoD ? new Collision2D() : new Collision();
			c.collider = other;
			c.contacts = new[] { new ContactPoint { point = point } };
			c.relativeVelocity = Velocity(others) - Velocity(own);
			Component body = others ?? own;
			c.impulse = c.relativeVelocity * (body is Rigidbody r ? r.mass : ((Rigidbody2D)body).mass);
			return c;
		}
	}

	public static class Physics2D {
		public static bool queriesHitTriggers = true;

		/// <summary>A collider that holds the start is hit at distance 0.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity) {
			Collider c = Physics.Cast(origin, direction, distance, true, queriesHitTriggers, true, out float t);
			return c == null ? default : new RaycastHit2D { collider = (Collider2D)c, transform = c.transform, distance = t, point = origin + direction * t };
		}
	}
}
