// Stand-in for the Unity engine's physics: box colliders, rigidbodies, ray and sphere casts,
// trigger and collision messages, and layers read from ProjectSettings/TagManager.asset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyConstraints { None = 0, FreezeRotation = 112 }

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);
		/// <summary>
		/// Unlike Unity, which gives the world-space box around the rotated and scaled collider,
		/// these bounds ignore rotation and scale and use only position plus center with the raw
		/// size.
		/// </summary>
		public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		public Vector3 velocity;
		internal Vector3 angularVelocity, acceleration;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			// With no mass here, this acts as if the mass were 1: Unity divides Force and Impulse
			// by the body's mass, but this stub adds them as they are.
			if(mode == ForceMode.Impulse || mode == ForceMode.VelocityChange) velocity += force;
			else acceleration += force;
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			angularVelocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? torque : torque * Time.fixedDeltaTime;
		}
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 force;
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		public int value { get; set; }
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

		static string[] layers;
		public static int NameToLayer(string layerName)
		{
			if(layers == null)
				layers = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
					.SkipWhile(l => l.Trim() != "layers:").Skip(1).TakeWhile(l => l.StartsWith("  - "))
					.Select(l => l.Substring(4).Trim()).ToArray();
			return Array.IndexOf(layers, layerName);
		}
	}

	public static class Physics
	{
		internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		static List<Collider> Colliders()
		{
			return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<Collider>().Where(c => c && c.enabled).ToList();
		}

		static Rigidbody Body(Collider c)
		{
			for(Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
				if(body != null) return body;
			}
			return null;
		}

		// One fixed step: moves the bodies, then sends the trigger and collision messages.
		internal static void Step(float dt)
		{
			foreach(Rigidbody body in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<Rigidbody>().ToList())
			{
				if(body.isKinematic) { body.acceleration = Vector3.zero; continue; }
				ConstantForce constant = body.GetComponent<ConstantForce>();
				if(constant != null && constant.enabled) body.acceleration += constant.force;
				if(body.useGravity) body.acceleration += new Vector3(0f, -9.81f, 0f);
				body.velocity += body.acceleration * dt;
				body.acceleration = Vector3.zero;
				body.transform.position += body.velocity * dt;
				if(body.constraints != RigidbodyConstraints.FreezeRotation && body.angularVelocity != Vector3.zero)
					body.transform.rotation = Quaternion.AngleAxis(body.angularVelocity.magnitude * dt / Mathf.Deg2Rad, body.angularVelocity) * body.transform.rotation;
			}

			List<Collider> colliders = Colliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for(int i = 0; i < colliders.Count; i++)
				for(int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody bodyA = Body(a), bodyB = Body(b);
					// Overlap is tested on these bounds alone and nothing pushes the bodies apart,
					// so solid colliders pass through each other, unlike in Unity.
					if(a.gameObject == b.gameObject || !a.bounds.Intersects(b.bounds) || bodyA == null && bodyB == null) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if(!trigger && (bodyA == null || bodyA.isKinematic) && (bodyB == null || bodyB.isKinematic)) continue;
					now.Add((a, b));
					bool enter = !contacts.Contains((a, b));
					if(trigger)
					{
						string message = enter ? "OnTriggerEnter" : "OnTriggerStay";
						if(a) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
						if(b) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
					}
					else if(enter)
					{
						if(a) a.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = b.gameObject }, SendMessageOptions.DontRequireReceiver);
						if(b) b.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = a.gameObject }, SendMessageOptions.DontRequireReceiver);
					}
				}
			contacts = now;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask = ~(1 << 2))
		{
			return Cast(ray, 0f, out hitInfo, maxDistance, layerMask);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(ray, radius, out hitInfo, maxDistance, layerMask);
		}

		// The nearest hit of the ray on the boxes, each grown by the radius, in the box's own frame.
		// A box that holds the ray's origin is not hit, as in Unity.
		static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			// Only box colliders can be hit, unlike Unity, which casts against every collider.
			foreach(BoxCollider c in Colliders().OfType<BoxCollider>().Where(i => (layerMask & (1 << i.gameObject.layer)) != 0))
			{
				Quaternion rotation = c.transform.rotation;
				Quaternion inverse = Quaternion.Inverse(rotation);
				Vector3 center = c.transform.position + rotation * c.center;
				Vector3 half = c.size * 0.5f + new Vector3(radius, radius, radius);
				Vector3 o = inverse * (ray.origin - center), d = inverse * ray.direction;
				float near = 0f, far = maxDistance;
				int axis = -1;
				float sign = 0f;
				bool miss = false;
				for(int k = 0; k < 3 && !miss; k++)
				{
					float ok = k == 0 ? o.x : k == 1 ? o.y : o.z, dk = k == 0 ? d.x : k == 1 ? d.y : d.z, hk = k == 0 ? half.x : k == 1 ? half.y : half.z;
					if(Math.Abs(dk) < 1e-8f) { miss = ok < -hk || ok > hk; continue; }
					float t1 = (-hk - ok) / dk, t2 = (hk - ok) / dk;
					float s = -1f;
					if(t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
					if(t1 > near) { near = t1; axis = k; sign = s; }
					if(t2 < far) far = t2;
					miss = near > far;
				}
				if(miss || axis < 0 || found && near >= hitInfo.distance) continue;
				Vector3 normal = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
				hitInfo = new RaycastHit { point = ray.GetPoint(near), normal = rotation * normal, distance = near, collider = c };
				found = true;
			}
			return found;
		}
	}
}
