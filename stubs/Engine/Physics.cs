// Stand-in for UnityEngine physics, kept plain: colliders are world axis-aligned boxes; rigidbodies fall and
// land on box tops or the ground plane y = 0; raycasts, sphere casts and trigger enter/exit messages.
// Collisions are not simulated: the host sends OnCollisionEnter (SendMessage) with a Collision it builds.
using System;
using System.Collections.Generic;
using Q = UnityEngine.QueryTriggerInteraction;
namespace UnityEngine;

public enum ForceMode { Force, Impulse, Acceleration = 5 }
public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
public enum CollisionFlags { Below = 4 }

public abstract class Collider : Component
{
	public bool enabled = true, isTrigger;
	public Rigidbody attachedRigidbody => m_go.GetComponentInParent<Rigidbody>(true);
	/// <summary>The world axis-aligned box.</summary>
	public abstract Bounds bounds { get; }
	internal override void Attached() => Physics.colliders.Add(this);
	internal bool Live => enabled && !m_dying && m_go.activeInHierarchy;
	internal Bounds Box(Vector3 center, Vector3 ext)
	{
		var t = transform; var r = t.rotation; var e = Vector3.Scale(ext, t.lossyScale);
		Vector3 A(Vector3 v) => new(MathF.Abs(v.x), MathF.Abs(v.y), MathF.Abs(v.z));
		return new(t.TransformPoint(center), (A(r * new Vector3(e.x, 0)) + A(r * new Vector3(0, e.y)) + A(r * new Vector3(0, 0, e.z))) * 2);
	}
}
public class BoxCollider : Collider
{
	public Vector3 center, size = Vector3.one;
	public override Bounds bounds => Box(center, size / 2);
}
/// <summary>A box (radius, height, center) moved by Move(): horizontal movement is free; moving down it lands
/// on box tops or y = 0 and climbs up to stepOffset.</summary>
public class CharacterController : Collider
{
	public float height = 2, radius = 0.5f, stepOffset = 0.3f;
	public Vector3 center = new(0, 1, 0);
	public Vector3 velocity { get; private set; }
	public bool isGrounded { get; private set; }
	public override Bounds bounds => new(transform.position + center, new(2 * radius, Mathf.Max(height, 2 * radius), 2 * radius));
	public CollisionFlags Move(Vector3 motion)
	{
		if (!Live) return 0;
		var t = transform; Vector3 p = t.position, n = p + motion; float off = center.y - Mathf.Max(height, 2 * radius) / 2, s = Physics.Support(p, p.y + off, stepOffset, t);
		isGrounded = motion.y <= 0 && p.y + off + motion.y <= s;
		if (isGrounded) n.y = s - off;
		t.position = n; velocity = (n - p) / Time.deltaTime;
		return isGrounded ? CollisionFlags.Below : 0;
	}
}
public class Rigidbody : Component
{
	public Vector3 velocity, angularVelocity;
	public float mass = 1, drag, angularDrag = 0.05f;
	public bool useGravity = true, isKinematic;
	internal override void Attached() => Physics.bodies.Add(this);
	Vector3 Dv(Vector3 f, ForceMode m) => m == ForceMode.Force ? f * Loop.Step / mass : m == ForceMode.Acceleration ? f * Loop.Step : m == ForceMode.Impulse ? f / mass : f;
	public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { if (!isKinematic) velocity += Dv(force, mode); }
	public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Dv(torque, mode); }
}
public class CharacterJoint : Component { }

public struct RaycastHit
{
	public Vector3 point; public float distance; public Collider collider;
}
public struct ContactPoint
{
	public Vector3 point;
	public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; }
}
/// <summary>Built by the host: new Collision { relativeVelocity = v, contacts = new[] { new ContactPoint(p, n) } }.</summary>
public class Collision
{
	public Vector3 relativeVelocity; public ContactPoint[] contacts = new ContactPoint[0];
	public ContactPoint GetContact(int index) => contacts[index];
}

public static class Physics
{
	public static Vector3 gravity = new(0, -9.81f, 0);
	internal static readonly List<Collider> colliders = new();
	internal static readonly List<Rigidbody> bodies = new();
	internal static Dictionary<long, (Collider, Collider)> pairs = new(), next = new();
	static readonly List<(Collider c, Bounds b)> live = new();

	// The highest top of an enabled, non-trigger box (not of `self`) under p that starts below `bottom` and is at most `tol` above
	// `bottom`, or the ground y = 0 (which also pushes up what is below it).
	internal static float Support(Vector3 p, float bottom, float tol, Transform self, List<(Collider c, Bounds b)> solids = null)
	{
		float best = 0;
		foreach (var (c, b) in solids ?? Solids())
			if (p.x >= b.min.x && p.x <= b.max.x && p.z >= b.min.z && p.z <= b.max.z && b.min.y < bottom && b.max.y <= bottom + tol && b.max.y > best && !c.transform.IsChildOf(self)) best = b.max.y;
		return best;
	}
	static List<(Collider, Bounds)> Solids() => colliders.FindAll(c => c is BoxCollider && !c.isTrigger && c.Live).ConvertAll(c => (c, c.bounds));
	internal static void Simulate()
	{
		float dt = Time.deltaTime; var solids = bodies.Count > 0 ? Solids() : null;
		foreach (var rb in bodies)
		{
			if (rb.isKinematic || rb.m_dying || !rb.m_go.activeInHierarchy) continue;
			var t = rb.transform; var p = t.position; var v = rb.velocity + (rb.useGravity ? gravity * dt : Vector3.zero); var w = rb.angularVelocity;
			v *= 1 / (1 + rb.drag * dt); w *= 1 / (1 + rb.angularDrag * dt);
			var own = rb.GetComponent<Collider>(); float off = own != null && own.Live && !own.isTrigger ? p.y - own.bounds.min.y : 0, s;
			var n = p + v * dt;
			if (v.y <= 0 && n.y - off <= (s = Support(p, p.y - off, 0.05f, t, solids)))
			{
				n.y = s + off; v.y = 0; w *= 0.9f;
				var h = new Vector3(v.x, 0, v.z); float m = h.magnitude, f = 0.6f * -gravity.y * dt; // sliding friction
				v = m <= f ? Vector3.zero : v - h / m * f;
			}
			t.position = n;
			if (w.sqrMagnitude > 1e-10f) t.rotation = Quaternion.AngleAxis(w.magnitude * Mathf.Rad2Deg * dt, w) * t.rotation;
			rb.velocity = v; rb.angularVelocity = w;
		}
		// Trigger pairs: colliders of two different objects, one a trigger, whose boxes overlap.
		live.Clear();
		foreach (var c in colliders) if (c.Live) live.Add((c, c.bounds));
		for (int i = 0; i < live.Count; i++)
			if (live[i].c.isTrigger)
				for (int j = 0; j < live.Count; j++)
				{
					var (a, b) = (live[i].c, live[j].c);
					if (j != i && !(b.isTrigger && j < i) && a.m_go != (object)b.m_go && live[i].b.Intersects(live[j].b))
						next[Math.Min(a.m_id, b.m_id) * (1L << 32) + Math.Max(a.m_id, b.m_id)] = (a, b);
				}
		var old = pairs; pairs = next; next = old;
		foreach (var (k, (a, b)) in old) if (!pairs.ContainsKey(k)) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
		foreach (var (k, (a, b)) in pairs) if (!old.ContainsKey(k)) { Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
		old.Clear();
	}
	// To the collider's object, and to its rigidbody's object if that is another one (as Unity).
	static void Send(Collider self, string msg, Collider other)
	{
		if (self.m_go.m_dying || !self.m_go.activeInHierarchy) return;
		self.m_go.Message(msg, other);
		var rb = self.attachedRigidbody;
		if (rb != null && rb.m_go != (object)self.m_go) rb.m_go.Message(msg, other);
	}

	// The nearest enabled collider of an active object in the mask (triggers per q) that the ray, or the sphere
	// (as the box grown by r), meets; a collider the cast starts in is not hit.
	static bool Cast(Vector3 o, Vector3 d, float r, out RaycastHit hit, float max, int mask, Q q)
	{
		hit = default; d = d.normalized;
		if (d == Vector3.zero) return false;
		foreach (var c in colliders)
		{
			if (!c.Live || (mask & 1 << c.m_go.layer) == 0 || c.isTrigger && q == Q.Ignore) continue;
			var b = c.bounds; Vector3 mn = b.min - Vector3.one * r, mx = b.max + Vector3.one * r, n = default, lo = o, ld = d;
			Quaternion rot = Quaternion.identity;
			if (c is BoxCollider box) // a box is cast against as oriented with its transform, as Unity does
			{
				var t = c.transform; rot = t.rotation; var s = t.lossyScale; s = new(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z));
				Vector3 ct = Vector3.Scale(box.center, t.lossyScale), e = Vector3.Scale(box.size / 2, s) + Vector3.one * r;
				mn = ct - e; mx = ct + e; lo = Quaternion.Inverse(rot) * (o - t.position); ld = Quaternion.Inverse(rot) * d;
			}
			float tn = float.NegativeInfinity, tf = float.PositiveInfinity;
			for (int i = 0; i < 3 && tn <= tf; i++)
			{
				if (MathF.Abs(ld[i]) < 1e-9f) { if (lo[i] < mn[i] || lo[i] > mx[i]) tn = float.PositiveInfinity; continue; }
				float t1 = (mn[i] - lo[i]) / ld[i], t2 = (mx[i] - lo[i]) / ld[i];
				if (Math.Min(t1, t2) > tn) { tn = Math.Min(t1, t2); n = default; n[i] = -Math.Sign(ld[i]); }
				tf = Math.Min(tf, Math.Max(t1, t2));
			}
			n = rot * n;
			if (tn <= tf && tn >= 0 && tn <= max && (hit.collider == null || tn < hit.distance))
				hit = new RaycastHit { point = o + d * tn - n * r, distance = tn, collider = c };
		}
		return hit.collider != null;
	}
	const float Inf = float.PositiveInfinity;
	public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Inf, int layerMask = -5, Q queryTriggerInteraction = 0)
		=> Cast(origin, direction, 0, out _, maxDistance, layerMask, queryTriggerInteraction);
	public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = -5, Q queryTriggerInteraction = 0)
		=> Cast(ray.origin, ray.direction, 0, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
	public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = -5, Q queryTriggerInteraction = 0)
		=> Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
	public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Inf, int layerMask = -5, Q queryTriggerInteraction = 0)
		=> Cast(ray.origin, ray.direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
}
