// Stand-in for the Unity engine (UnityEngine): Camera projection, GeometryUtility, and ray/sphere casts against Box, Sphere and Mesh colliders (no simulation).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	// Looks along its transform's +z; perspective from fieldOfView (vertical), the viewport rect and Screen size.
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public static Camera[] allCameras => Host.Live<Camera>().Where(c => c.enabled).ToArray();

		internal Rect pixelRect
		{
			get
			{
				Rect r = rect; float sw = Screen.width, sh = Screen.height;
				float x0 = Mathf.Clamp01(r.x), x1 = Mathf.Clamp01(r.x + r.width), y0 = Mathf.Clamp01(r.y), y1 = Mathf.Clamp01(r.y + r.height);
				return new Rect(x0 * sw, y0 * sh, (x1 - x0) * sw, (y1 - y0) * sh);
			}
		}
		/// <summary>
		/// Here aspect always follows the pixel rect, and is 1 when the rect has no height. Unity's
		/// Camera.aspect can also be set by a script.
		/// </summary>
		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }
		float TanHalf => MathF.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

		// Camera space: x right, y up, z forward (distance in front of the camera), no scale.
		Vector3 ToCamera(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
		Vector3 FromCamera(Vector3 local) => transform.position + transform.rotation * local;

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 c = ToCamera(position); Rect p = pixelRect;
			float th = TanHalf, z = c.z == 0f ? 1e-6f : c.z;
			float nx = c.x / (z * th * aspect), ny = c.y / (z * th);
			return new Vector3(p.x + (nx + 1f) * 0.5f * p.width, p.y + (ny + 1f) * 0.5f * p.height, c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = pixelRect; float th = TanHalf;
			float nx = p.width > 0f ? (position.x - p.x) / p.width * 2f - 1f : 0f;
			float ny = p.height > 0f ? (position.y - p.y) / p.height * 2f - 1f : 0f;
			return FromCamera(new Vector3(nx * th * aspect * position.z, ny * th * position.z, position.z));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width > 0f ? (position.x - p.x) / p.width : 0f, p.height > 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		// From the near clip plane, away from the camera.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			return new Ray(o, o - transform.position);
		}

		internal Plane[] FrustumPlanes()
		{
			Quaternion q = transform.rotation; Vector3 pos = transform.position;
			float tv = TanHalf, tHz = tv * aspect;
			Vector3 fwd = q * new Vector3(0f, 0f, 1f);
			return new Plane[]
			{
				new Plane(q * new Vector3(1f, 0f, tHz), pos),
				new Plane(q * new Vector3(-1f, 0f, tHz), pos),
				new Plane(q * new Vector3(0f, 1f, tv), pos),
				new Plane(q * new Vector3(0f, -1f, tv), pos),
				new Plane(fwd, pos + fwd * nearClipPlane),
				new Plane(fwd * -1f, pos + fwd * farClipPlane),
			};
		}
	}

	public static class GeometryUtility
	{
		// Order as Unity: left, right, bottom, top, near, far; normals point inside.
		public static Plane[] CalculateFrustumPlanes(Camera camera) => camera.FrustumPlanes();

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal;
				Vector3 v = new Vector3(c.x + (n.x >= 0f ? e.x : -e.x), c.y + (n.y >= 0f ? e.y : -e.y), c.z + (n.z >= 0f ? e.z : -e.z));
				if (p.GetDistanceToPoint(v) < 0f) return false;
			}
			return true;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Vector3 point { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		internal override bool IsEnabled => enabled;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		// Sweeps a sphere of the given radius (0 for a ray) along the ray: the entry distance and the outward normal there;
		// startInside when the ray starts inside the shape.
		internal virtual bool Cast(Ray ray, float radius, out float distance, out Vector3 normal, out bool startInside)
		{
			distance = 0f; normal = Vector3.zero; startInside = false; return false;
		}
		internal virtual bool HitsFromInside => false;

		internal bool Live => enabled && gameObject != null && gameObject.activeInHierarchy;

		// One collider against a ray (radius 0) or a swept sphere, as Unity reports it.
		internal bool Query(Ray ray, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			if (!Live || ray.direction.sqrMagnitude == 0f) return false;
			if (!Cast(ray, radius, out float t, out Vector3 n, out bool inside)) return false;
			if (inside && radius > 0f)
			{
				hit = new RaycastHit { collider = this, distance = 0f, normal = ray.direction * -1f, point = Vector3.zero };
				return true;
			}
			if (inside && !HitsFromInside) return false;
			if (t > maxDistance) return false;
			hit = new RaycastHit { collider = this, distance = t, normal = n, point = ray.GetPoint(t) - n * radius };
			return true;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Query(ray, 0f, maxDistance, out hitInfo);

		// World AABB of a local box under the transform.
		internal Bounds WorldBounds(Vector3 center, Vector3 size)
		{
			Matrix4x4 m = transform.localToWorldMatrix; Vector3 e = size * 0.5f;
			Bounds b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return b;
		}

		// Slab test in the collider's local space; the box is grown by the sweep radius along each axis.
		internal bool CastBox(Vector3 center, Vector3 size, Ray ray, float radius, out float distance, out Vector3 normal, out bool startInside)
		{
			distance = 0f; normal = Vector3.zero; startInside = false;
			Matrix4x4 l2w = transform.localToWorldMatrix, w2l = transform.worldToLocalMatrix;
			Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction);
			float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
			int enterAxis = -1, exitAxis = -1; float enterSign = 0f, exitSign = 0f;
			for (int k = 0; k < 3; k++)
			{
				float colLen = new Vector3(l2w[0, k], l2w[1, k], l2w[2, k]).magnitude;
				float grow = radius > 0f && colLen > 0f ? radius / colLen : 0f;
				float lo = center[k] - Math.Abs(size[k]) * 0.5f - grow, hi = center[k] + Math.Abs(size[k]) * 0.5f + grow;
				float ok = o[k], dk = d[k];
				if (Math.Abs(dk) < 1e-12f)
				{
					if (ok < lo || ok > hi) return false;
					continue;
				}
				float t1 = (lo - ok) / dk, t2 = (hi - ok) / dk, s1 = -1f, s2 = 1f;
				if (t1 > t2) { float tt = t1; t1 = t2; t2 = tt; s1 = 1f; s2 = -1f; }
				if (t1 > tEnter) { tEnter = t1; enterAxis = k; enterSign = s1; }
				if (t2 < tExit) { tExit = t2; exitAxis = k; exitSign = s2; }
			}
			if (tEnter > tExit || tExit < 0f || enterAxis < 0) return false;
			int axis = enterAxis; float sign = enterSign;
			if (tEnter < 0f) { startInside = true; distance = tExit; axis = exitAxis; sign = -exitSign; }
			else distance = tEnter;
			// Normals go through the inverse transpose: row k of worldToLocal.
			normal = (new Vector3(w2l[axis, 0], w2l[axis, 1], w2l[axis, 2]) * sign).normalized;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds => WorldBounds(center, size);
		internal override bool Cast(Ray ray, float radius, out float distance, out Vector3 normal, out bool startInside)
			=> CastBox(center, size, ray, radius, out distance, out normal, out startInside);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		Vector3 WorldCenter => transform.TransformPoint(center);
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Math.Abs(s.x), Mathf.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		public override Bounds bounds => new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius));
		internal override bool Cast(Ray ray, float castRadius, out float distance, out Vector3 normal, out bool startInside)
		{
			distance = 0f; normal = Vector3.zero; startInside = false;
			Vector3 c = WorldCenter, oc = ray.origin - c, d = ray.direction;
			float r = WorldRadius + castRadius;
			float b = Vector3.Dot(oc, d), cc = oc.sqrMagnitude - r * r;
			if (cc <= 0f) { startInside = true; distance = -b + MathF.Sqrt(Math.Max(0f, b * b - cc)); normal = (ray.GetPoint(distance) - c).normalized; return true; }
			if (b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			distance = -b - MathF.Sqrt(disc);
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
	}

	// Stands for its mesh by the mesh's bounds (an oriented box); a ray starting inside them hits where it leaves them.
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public override Bounds bounds => sharedMesh != null ? WorldBounds(sharedMesh.bounds.center, sharedMesh.bounds.size) : new Bounds(transform.position, Vector3.zero);
		internal override bool HitsFromInside => true;
		internal override bool Cast(Ray ray, float radius, out float distance, out Vector3 normal, out bool startInside)
		{
			distance = 0f; normal = Vector3.zero; startInside = false;
			if (sharedMesh == null) return false;
			Bounds mb = sharedMesh.bounds;
			return CastBox(mb.center, mb.size, ray, radius, out distance, out normal, out startInside);
		}
	}

	public static class Physics
	{
		internal const int DefaultRaycastLayers = ~(1 << 2);
		internal const int AllLayers = -1;

		static List<RaycastHit> Cast(Ray ray, float radius, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			if (ray.direction.sqrMagnitude == 0f) return hits;
			foreach (Collider c in Host.Live<Collider>().ToList())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (c.Query(ray, radius, maxDistance, out RaycastHit h)) hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(ray, 0f, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : default;
			return hits.Count > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Cast(ray, 0f, maxDistance, layerMask).ToArray();
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Cast(new Ray(origin, direction), 0f, maxDistance, layerMask).ToArray();

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Cast(ray, radius, maxDistance, layerMask).ToArray();
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
			=> Cast(new Ray(origin, direction), radius, maxDistance, layerMask).ToArray();
	}

	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112,
		FreezeAll = 126
	}

	// Keeps its settings; AddForce (ForceMode.Force) only accumulates velocity, nothing moves.
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		internal float mass { get; set; } = 1f;
		internal Vector3 velocity { get; set; }

		public void AddForce(Vector3 force)
		{
			if (isKinematic) return;
			Vector3 dv = force * (Time.fixedDeltaTime / mass);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) dv.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) dv.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) dv.z = 0f;
			// Here velocity changes at once. In Unity, a force added with ForceMode.Force appears
			// in velocity only after the next physics step.
			velocity += dv;
		}
	}

	public class Collision
	{
		public Vector3 relativeVelocity { get; internal set; }
	}
}
