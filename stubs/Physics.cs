// Stand-in for Unity's physics (UnityEngine.Physics and its types): every collider is a sphere at its transform;
// casts take the first hit, and a Rigidbody that touches another collider gets OnCollisionEnter.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider : Behaviour {
		public float radius = 0.5f;
		public Vector3 center;
		internal Vector3 world => transform.TransformPoint(center);
	}

	// Stands on a ground at y = 0.
	public class CharacterController : Collider {
		public bool isGrounded;

		public void Move(Vector3 motion) {
			Vector3 p = transform.position + motion;
			float bottom = p.y + center.y - radius;
			isGrounded = bottom <= 1e-4f;
			if (isGrounded) p.y -= bottom;
			transform.position = p;
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		internal Vector3? target;
		internal List<Collider> contacts = new List<Collider>();

		public void MovePosition(Vector3 position) {
			target = position;
		}
	}

	public class Collision {
		public Transform transform;
	}

	public struct Ray {
		public Vector3 origin, direction;
	}

	public struct RaycastHit {
		public Transform transform;
		public float distance;
	}

	public struct LayerMask {
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public static class Physics {
		/// <summary>
		/// Mask -1 counts every layer here, including Ignore Raycast, which Unity's own Linecast
		/// overload without a mask leaves out.
		/// </summary>
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hit) => Cast(start, end - start, 0, out hit, Vector3.Distance(start, end), -1);
		public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask) => Cast(ray.origin, ray.direction, radius, out _, maxDistance, layerMask);
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance, int layerMask) => Cast(ray.origin, ray.direction, radius, out hit, maxDistance, layerMask);

		// A collider the cast starts inside is not hit.
		static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hit, float maxDistance, int layerMask) {
			hit = new RaycastHit { distance = maxDistance };
			direction = direction.normalized;
			foreach (Collider c in PlayerLoop.Live<Collider>()) {
				Vector3 to = c.world - origin;
				float reach = c.radius + radius, along = Vector3.Dot(to, direction), off = to.sqrMagnitude - along * along;
				if ((layerMask & 1 << c.gameObject.layer) == 0 || to.sqrMagnitude <= reach * reach || off > reach * reach) continue;
				float distance = along - MathF.Sqrt(reach * reach - off);
				if (distance >= 0 && distance <= hit.distance) hit = new RaycastHit { transform = c.transform, distance = distance };
			}
			return hit.transform != null;
		}

		// One fixed step: bodies move, then new contacts are reported.
		internal static void Step() {
			List<Collider> colliders = PlayerLoop.Live<Collider>();
			foreach (Rigidbody body in PlayerLoop.Live<Rigidbody>()) {
				// No gravity or drag acts on the body here, unlike Unity. A target set by
				// MovePosition replaces this step's velocity motion and is then cleared.
				body.transform.position = body.target ?? body.transform.position + body.velocity * Time.fixedDeltaTime;
				body.target = null;
				Collider own = body.GetComponent<Collider>();
				if (!own || !own.enabled) continue;
				List<Collider> touching = colliders.FindAll(c => c != own && Vector3.Distance(c.world, own.world) < c.radius + own.radius);
				foreach (Collider c in touching) {
					if (!body.contacts.Contains(c) && body.gameObject.activeInHierarchy) {
						// Only the body's own object gets the message, carrying the other
						// collider's transform. Unity also notifies the other collider's object.
						own.SendMessage("OnCollisionEnter", new Collision { transform = c.transform }, SendMessageOptions.DontRequireReceiver);
					}
				}
				body.contacts = touching;
			}
		}
	}
}
