// Stand-in for Unity's engine: plain but real rigid-body physics. Forces, mass, drag and velocity
// integrate each fixed step; sphere colliders that touch send collision messages to both sides and
// lose their closing speed, momentum kept; a SpringJoint pulls a body towards its connectedBody.
// No gravity is applied.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force,
		Acceleration,
		Impulse,
		VelocityChange
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;
		internal Vector3 force;
		internal Vector3 impulse;

		public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);

		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
			case ForceMode.Force: this.force += force; break;
			case ForceMode.Acceleration: this.force += force * mass; break;
			case ForceMode.Impulse: impulse += force; break;
			case ForceMode.VelocityChange: impulse += force * mass; break;
			}
		}
	}

	public class Collider : Component
	{
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal float worldRadius
		{
			get
			{
				Vector3 scale = transform.lossyScale;
				return radius * Mathf.Abs(new[] { scale.x, scale.y, scale.z }.Max());
			}
		}
	}

	public class SpringJoint : Component
	{
		public Rigidbody connectedBody;
		public float spring = 10f;
		public float damper = 0.2f;
		internal float? restLength;
	}

	/// <summary>
	/// Carries only the other object and its Rigidbody, whereas Unity's Collision also gives the
	/// contact points, the relative velocity and the collider.
	/// </summary>
	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static HashSet<(SphereCollider, SphereCollider)> contacts = new HashSet<(SphereCollider, SphereCollider)>();

		static float InverseMass(Rigidbody body) => body == null || body.isKinematic ? 0f : 1f / body.mass;

		internal static void Step(float dt)
		{
			List<GameObject> scene = Engine.SceneObjects().Where(g => g.activeInHierarchy).ToList();
			foreach (SpringJoint joint in scene.SelectMany(g => g.components.OfType<SpringJoint>()).Where(j => j.connectedBody))
			{
				Rigidbody body = joint.rigidbody;
				Vector3 offset = joint.connectedBody.transform.position - body.transform.position;
				joint.restLength ??= offset.magnitude;
				Vector3 direction = offset.normalized;
				float stretch = offset.magnitude - joint.restLength.Value;
				float closing = Vector3.Dot(joint.connectedBody.velocity - body.velocity, direction);
				Vector3 pull = direction * (joint.spring * stretch + joint.damper * closing);
				body.AddForce(pull);
				joint.connectedBody.AddForce(-pull);
			}
			foreach (Rigidbody body in scene.SelectMany(g => g.components.OfType<Rigidbody>()))
			{
				if (!body.isKinematic)
				{
					body.velocity += body.force * (dt / body.mass) + body.impulse / body.mass;
					body.velocity *= System.Math.Max(0f, 1f - body.drag * dt);
					body.transform.position += body.velocity * dt;
				}
				body.force = Vector3.zero;
				body.impulse = Vector3.zero;
			}
			List<SphereCollider> colliders = scene.SelectMany(g => g.components.OfType<SphereCollider>()).ToList();
			HashSet<(SphereCollider, SphereCollider)> touching = new HashSet<(SphereCollider, SphereCollider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					SphereCollider a = colliders[i], b = colliders[j];
					Rigidbody bodyA = a.rigidbody, bodyB = b.rigidbody;
					Vector3 offset = b.transform.position - a.transform.position;
					float overlap = a.worldRadius + b.worldRadius - offset.magnitude;
					// Only a pair with no Rigidbody at all is skipped, so two kinematic bodies
					// still get collision messages here, unlike Unity, which sends them only when
					// one side has a non-kinematic Rigidbody.
					if ((bodyA == null && bodyB == null) || overlap <= 0f)
					{
						continue;
					}
					touching.Add((a, b));
					Notify(a, b, contacts.Contains((a, b)) ? "OnCollisionStay" : "OnCollisionEnter");
					Resolve(bodyA, bodyB, offset.normalized, overlap);
				}
			}
			foreach ((SphereCollider a, SphereCollider b) in contacts.Where(c => !touching.Contains(c) && c.Item1 && c.Item2))
			{
				Notify(a, b, "OnCollisionExit");
			}
			contacts = touching;
		}

		static void Notify(SphereCollider a, SphereCollider b, string message)
		{
			foreach ((SphereCollider self, SphereCollider other) in new[] { (a, b), (b, a) })
			{
				Collision collision = new Collision { gameObject = other.gameObject, rigidbody = other.rigidbody };
				foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().Where(m => m.live).ToList())
				{
					Engine.Send(behaviour, message, collision);
				}
			}
		}

		/// <summary>Removes the closing speed along the normal, momentum kept, and parts the bodies.</summary>
		static void Resolve(Rigidbody a, Rigidbody b, Vector3 normal, float overlap)
		{
			float inverseA = InverseMass(a), inverseB = InverseMass(b);
			if (inverseA + inverseB == 0f)
			{
				return;
			}
			Vector3 velocityA = a ? a.velocity : Vector3.zero, velocityB = b ? b.velocity : Vector3.zero;
			float closing = Vector3.Dot(velocityB - velocityA, normal);
			float share = overlap / (inverseA + inverseB);
			if (a && inverseA > 0f)
			{
				if (closing < 0f)
				{
					a.velocity += normal * (closing * inverseA / (inverseA + inverseB));
				}
				a.transform.position -= normal * (share * inverseA);
			}
			if (b && inverseB > 0f)
			{
				if (closing < 0f)
				{
					b.velocity -= normal * (closing * inverseB / (inverseA + inverseB));
				}
				b.transform.position += normal * (share * inverseB);
			}
		}
	}
}
