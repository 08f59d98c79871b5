// Stand-in of the Unity engine's physics, kept plain: colliders are axis-aligned boxes in world space; each
// fixed step raises OnTriggerEnter/Stay/Exit for overlapping pairs where one is a trigger; rays and spheres test
// those boxes; CharacterController.Move stops on colliders below and beside; Rigidbody moves by velocity and gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Each collider reports only a world box, and every query and movement test works on those
	/// boxes. Simulate first steps each Rigidbody. It then gathers the overlapping pairs that
	/// include a trigger and compares them with the touching set kept from the last step to choose
	/// enter, stay or exit. Casts run a slab test against each live collider.
	/// </summary>
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		public PhysicMaterial material { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
		// World-space box: local shape scaled by lossyScale around the transform's position (rotation ignored).
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal bool Live { get { return m_Enabled && !m_Destroyed && gameObject.activeInHierarchy; } }
		protected Vector3 Scale(Vector3 v) { Vector3 s = transform.lossyScale; return new Vector3(Math.Abs(v.x * s.x), Math.Abs(v.y * s.y), Math.Abs(v.z * s.z)); }
		protected float MaxScale { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Physics.RayBox(this, ray, maxDistance, out hitInfo);
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Size = Vector3.one;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		public override Bounds bounds { get { return new Bounds(transform.position + Vector3.Scale(transform.lossyScale, m_Center), Scale(m_Size)); } }
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] float m_Radius = 0.5f;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public override Bounds bounds { get { float d = m_Radius * 2f * MaxScale; return new Bounds(transform.position + Vector3.Scale(transform.lossyScale, m_Center), new Vector3(d, d, d)); } }
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		[SerializeField] int m_Direction = 1;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public int direction { get { return m_Direction; } set { m_Direction = value; } }
		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Radius * 2f, m_Radius * 2f, m_Radius * 2f);
				size[m_Direction] = Math.Max(m_Height, m_Radius * 2f);
				return new Bounds(transform.position + Vector3.Scale(transform.lossyScale, m_Center), Scale(size));
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
		/// <summary>
		/// The mesh is ignored here: the box is a unit cube scaled by the transform, whereas Unity
		/// collides with the shape of sharedMesh.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.position, Scale(Vector3.one)); } }
	}

	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		[SerializeField] float m_SlopeLimit = 45f;
		[SerializeField] float m_StepOffset = 0.3f;
		bool m_Grounded;
		Vector3 m_Velocity;
		CollisionFlags m_Flags;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		public float slopeLimit { get { return m_SlopeLimit; } set { m_SlopeLimit = value; } }
		public float stepOffset { get { return m_StepOffset; } set { m_StepOffset = value; } }
		public bool detectCollisions { get; set; } = true;
		public bool isGrounded { get { return m_Grounded; } }
		public Vector3 velocity { get { return m_Velocity; } }
		public CollisionFlags collisionFlags { get { return m_Flags; } }
		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Radius * 2f, Math.Max(m_Height, m_Radius * 2f), m_Radius * 2f);
				return new Bounds(transform.position + Vector3.Scale(transform.lossyScale, m_Center), Scale(size));
			}
		}

		/// <summary>
		/// slopeLimit and stepOffset are never read, the Above flag is never set, rising motion is
		/// never stopped from overhead, and no OnControllerColliderHit is sent, unlike Unity's
		/// CharacterController.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			m_Flags = CollisionFlags.None;
			Bounds b = bounds;
			float bottom = b.min.y;
			List<Collider> solids = Physics.Solids().Where(c => c != this && !c.transform.IsChildOf(transform) && !(c is CharacterController)).ToList();
			// x and z stop at the face of a solid beside the body (one whose top is above the feet), and hit its side
			foreach (Collider c in solids)
			{
				Bounds o = c.bounds;
				if (b.max.y <= o.min.y || bottom >= o.max.y - 0.05f) continue;
				for (int i = 0; i < 3; i += 2)
				{
					if (b.max[2 - i] <= o.min[2 - i] || b.min[2 - i] >= o.max[2 - i]) continue;
					if (motion[i] > 0 && b.max[i] <= o.min[i] + 0.01f && b.max[i] + motion[i] > o.min[i]) motion[i] = o.min[i] - b.max[i];
					else if (motion[i] < 0 && b.min[i] >= o.max[i] - 0.01f && b.min[i] + motion[i] < o.max[i]) motion[i] = o.max[i] - b.min[i];
					else continue;
					m_Flags |= CollisionFlags.Sides;
				}
			}
			float target = bottom + motion.y;
			Collider ground = null;
			if (motion.y <= 0)
			{
				foreach (Collider c in solids)
				{
					Bounds o = c.bounds;
					Vector3 mn = b.min + new Vector3(motion.x, 0, motion.z), mx = b.max + new Vector3(motion.x, 0, motion.z);
					if (mx.x <= o.min.x || mn.x >= o.max.x || mx.z <= o.min.z || mn.z >= o.max.z) continue;
					float top = o.max.y;
					if (bottom >= top - 0.05f && target <= top + 0.001f && (ground == null || top > ground.bounds.max.y))
						ground = c;
				}
			}
			if (ground != null)
			{
				motion.y = ground.bounds.max.y - bottom;
				m_Flags |= CollisionFlags.Below;
			}
			m_Grounded = ground != null;
			transform.position = start + motion;
			float dt = Time.deltaTime;
			m_Velocity = dt > 0 ? motion / dt : Vector3.zero;
			return m_Flags;
		}
		public bool SimpleMove(Vector3 speed)
		{
			// speed.y is kept and added to gravity, so a fall runs at a steady 9.81 units per
			// second, whereas Unity's SimpleMove ignores the y of speed.
			Move((speed + Physics.gravity) * Time.deltaTime);
			return m_Grounded;
		}
	}

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public class Rigidbody : Component
	{
		[SerializeField] float m_Mass = 1f;
		[SerializeField] float m_Drag;
		[SerializeField] float m_AngularDrag = 0.05f;
		[SerializeField] bool m_UseGravity = true;
		[SerializeField] bool m_IsKinematic;
		[SerializeField] RigidbodyConstraints m_Constraints;
		Vector3 m_Velocity;
		bool m_Sleeping;
		public float mass { get { return m_Mass; } set { m_Mass = value; } }
		public float drag { get { return m_Drag; } set { m_Drag = value; } }
		public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }
		public bool freezeRotation { get; set; }
		public bool detectCollisions { get; set; } = true;
		public RigidbodyInterpolation interpolation { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_Sleeping = false; } }
		public Vector3 angularVelocity { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public Vector3 centerOfMass { get; set; }
		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (m_IsKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: m_Velocity += force / m_Mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: m_Velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: m_Velocity += force / m_Mass; break;
				default: m_Velocity += force; break;
			}
			m_Sleeping = false;
		}
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) { AddForce(transform.TransformDirection(force), mode); }
		/// <summary>
		/// Torque is dropped, and angularVelocity and the rotation constraints are never applied,
		/// so no Rigidbody spins by itself, unlike Unity.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { }
		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { }
		/// <summary>
		/// upwardsModifier is ignored and distance is measured to the transform's position, whereas
		/// Unity raises the explosion point by upwardsModifier.
		/// </summary>
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 d = transform.position - position;
			if (d.magnitude <= radius) AddForce(d.normalized * force * (1f - d.magnitude / radius), mode);
		}
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
		/// <summary>
		/// Bodies never fall asleep on their own. A sleeping body wakes only through WakeUp, a
		/// velocity set or AddForce, not on contact as in Unity.
		/// </summary>
		public bool IsSleeping() { return m_Sleeping; }
		public void Sleep() { m_Sleeping = true; m_Velocity = Vector3.zero; }
		public void WakeUp() { m_Sleeping = false; }

		internal void Step(float dt)
		{
			if (m_IsKinematic || m_Sleeping) return;
			if (m_UseGravity) m_Velocity += Physics.gravity * dt;
			if (m_Drag > 0) m_Velocity *= Math.Max(0f, 1f - m_Drag * dt);
			Vector3 v = m_Velocity;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((m_Constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			Vector3 motion = v * dt;
			Collider own = GetComponent<Collider>();
			// The only collision is a downward stop on the top of a solid below. Sideways or
			// rising motion passes through solids, and material bounce and friction play no part,
			// unlike Unity.
			if (own != null && !own.isTrigger && motion.y < 0)
			{
				Bounds b = own.bounds;
				foreach (Collider c in Physics.Solids())
				{
					if (c.transform.IsChildOf(transform)) continue;
					Bounds o = c.bounds;
					if (b.max.x <= o.min.x || b.min.x >= o.max.x || b.max.z <= o.min.z || b.min.z >= o.max.z) continue;
					if (b.min.y >= o.max.y - 0.001f && b.min.y + motion.y < o.max.y)
					{
						motion.y = o.max.y - b.min.y;
						m_Velocity.y = 0;
					}
				}
			}
			transform.position += motion;
		}
	}

	public class PhysicMaterial : Object
	{
		public float bounciness, dynamicFriction, staticFriction;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
	}
	public struct ContactPoint { public Vector3 point { get; set; } public Vector3 normal { get; set; } }

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;
		public const int IgnoreRaycastLayer = 1 << 2;
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		static readonly HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
		static readonly HashSet<KeyValuePair<Collider, Collider>> ignored = new HashSet<KeyValuePair<Collider, Collider>>();
		static readonly HashSet<int> ignoredLayers = new HashSet<int>();

		internal static void Reset() { touching.Clear(); ignored.Clear(); ignoredLayers.Clear(); gravity = new Vector3(0, -9.81f, 0); }
		internal static List<Collider> Live() { return UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.Live).ToList(); }
		internal static IEnumerable<Collider> Solids() { return Live().Where(c => !c.isTrigger); }

		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true)
		{
			if (a == null || b == null) return;
			if (ignore) { ignored.Add(new KeyValuePair<Collider, Collider>(a, b)); ignored.Add(new KeyValuePair<Collider, Collider>(b, a)); }
			else { ignored.Remove(new KeyValuePair<Collider, Collider>(a, b)); ignored.Remove(new KeyValuePair<Collider, Collider>(b, a)); }
		}
		public static void IgnoreLayerCollision(int a, int b, bool ignore = true)
		{
			int k = Math.Min(a, b) * 32 + Math.Max(a, b);
			if (ignore) ignoredLayers.Add(k); else ignoredLayers.Remove(k);
		}
		public static bool GetIgnoreLayerCollision(int a, int b) { return ignoredLayers.Contains(Math.Min(a, b) * 32 + Math.Max(a, b)); }

		// One fixed step: bodies move, then trigger pairs are compared with the last step's.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody r in UnityEngine.Object.FindObjectsOfType<Rigidbody>()) r.Step(dt);
			List<Collider> all = Live();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					// A pair counts here with no Rigidbody on either side, whereas Unity raises
					// trigger messages only when at least one of the two has a Rigidbody or
					// CharacterController.
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject) continue;
					if (ignored.Contains(new KeyValuePair<Collider, Collider>(a, b)) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					if (a.bounds.Intersects(b.bounds)) now.Add(new KeyValuePair<Collider, Collider>(a, b));
				}
			foreach (KeyValuePair<Collider, Collider> p in now.ToList())
				Notify(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (KeyValuePair<Collider, Collider> p in touching.ToList())
				if (!now.Contains(p) && !now.Contains(new KeyValuePair<Collider, Collider>(p.Value, p.Key)))
				{
					touching.Remove(p);
					if (p.Key && p.Value) Notify(p, "OnTriggerExit");
				}
			foreach (KeyValuePair<Collider, Collider> p in now) touching.Add(p);
		}
		static void Notify(KeyValuePair<Collider, Collider> p, string message)
		{
			Send(p.Key, p.Value, message);
			Send(p.Value, p.Key, message);
		}
		static void Send(Collider self, Collider other, string message)
		{
			if (!self || !other || !self.gameObject.activeInHierarchy) return;
			Engine.SendMessage(self.gameObject, message, other);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject && rb.gameObject.activeInHierarchy) Engine.SendMessage(rb.gameObject, message, other);
		}

		// Slab test of a ray against a box: the entry distance and the axis it enters across (-1 when it starts inside).
		static bool Slab(Bounds b, Ray ray, float maxDistance, out float tmin, out int axis)
		{
			Vector3 o = ray.origin, d = ray.direction, mn = b.min, mx = b.max;
			float tmax = maxDistance;
			tmin = 0f;
			axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < mn[i] || o[i] > mx[i]) return false;
					continue;
				}
				float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			return true;
		}

		internal static bool RayBox(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float tmin;
			int axis;
			if (!Slab(c.bounds, ray, maxDistance, out tmin, out axis)) return false;
			Vector3 n = Vector3.zero;
			// A ray that starts inside a box hits it at distance 0 with a zero normal, whereas
			// Unity's raycasts do not report colliders that contain the origin.
			if (axis >= 0) n[axis] = -Math.Sign(ray.direction[axis]);
			hit = new RaycastHit { point = ray.GetPoint(tmin), distance = tmin, normal = n, collider = c };
			return true;
		}

		static bool InMask(Collider c, int mask) { return (mask & (1 << c.gameObject.layer)) != 0; }

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Live())
			{
				RaycastHit h;
				if (InMask(c, layerMask) && RayBox(c, ray, maxDistance, out h)) hits.Add(h);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h; return Raycast(new Ray(origin, direction), out h, maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h; return Raycast(ray, out h, maxDistance, layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, (end - start).magnitude, layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			return Live().Where(c => InMask(c, layerMask) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius).ToArray();
		}
		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			return OverlapSphere(position, radius, layerMask).Length > 0;
		}
		// A sphere swept along the ray: the boxes grown by the radius, tested with the ray.
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Live())
			{
				if (!InMask(c, layerMask)) continue;
				Bounds b = c.bounds;
				// Expand adds to the full size, so each face moves out by radius. The grown box
				// keeps square corners, so near edges it finds hits a real sphere would miss, and
				// the normal is always -ray.direction rather than the surface normal Unity gives.
				b.Expand(radius * 2f);
				float t;
				int axis;
				if (Slab(b, ray, maxDistance, out t, out axis))
					hits.Add(new RaycastHit { point = c.bounds.ClosestPoint(ray.GetPoint(t)), distance = t, normal = -ray.direction, collider = c });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCastAll(new Ray(origin, direction), radius, maxDistance, layerMask);
		}
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = SphereCastAll(ray, radius, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
	}
}
