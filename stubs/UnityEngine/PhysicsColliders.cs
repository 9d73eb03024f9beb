// Stand-in for the physics components of UnityEngine (Unity engine): colliders with their shapes from the transform, the character controller's Move, rigidbodies moved by their velocity; no forces between bodies.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal bool m_Enabled = true;
		public bool isTrigger;

		public Collider()
		{
			PhysicsWorld.Register(this);
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				if (!value)
					PhysicsWorld.Disabled(this);
			}
		}

		/// <summary>The collider in world space, or null when it has no shape.</summary>
		internal virtual Shape WorldShape()
		{
			return null;
		}

		/// <summary>The collider's own shape settings, to tell when a kept shape is out of date.</summary>
		internal virtual void ShapeSettings(float[] into)
		{
		}

		internal const int SettingCount = 8;

		internal static void Put(float[] into, Vector3 a, float b, float c)
		{
			into[0] = a.x;
			into[1] = a.y;
			into[2] = a.z;
			into[3] = b;
			into[4] = c;
		}

		internal static float MaxAbs(float a, float b)
		{
			return Math.Max(Math.Abs(a), Math.Abs(b));
		}

		internal Shape OrientedBox(Vector3 localCenter, Vector3 localSize)
		{
			Transform t = transform;
			Quaternion r = t.rotation;
			Vector3 s = t.lossyScale;
			D3 half = new D3(Math.Abs(localSize.x * s.x) * 0.5, Math.Abs(localSize.y * s.y) * 0.5, Math.Abs(localSize.z * s.z) * 0.5);
			Shape shape = Shape.Box(t.TransformPoint(localCenter), ((D3)(r * Vector3.right)).Normalized, ((D3)(r * Vector3.up)).Normalized, ((D3)(r * Vector3.forward)).Normalized, half);
			shape.collider = this;
			return shape;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override Shape WorldShape()
		{
			return OrientedBox(center, size);
		}

		internal override void ShapeSettings(float[] into)
		{
			Put(into, center, size.x, size.y);
			into[5] = size.z;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Shape WorldShape()
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Shape shape = Shape.Point(t.TransformPoint(center), Math.Abs(radius) * Math.Max(MaxAbs(s.x, s.y), Math.Abs(s.z)));
			shape.collider = this;
			return shape;
		}

		internal override void ShapeSettings(float[] into)
		{
			Put(into, center, radius, 0f);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>The axis of the capsule: 0 x, 1 y, 2 z.</summary>
		public int direction = 1;

		internal override Shape WorldShape()
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			int axis = direction < 0 || direction > 2 ? 1 : direction;
			Vector3 local = axis == 0 ? Vector3.right : axis == 2 ? Vector3.forward : Vector3.up;
			float along = Math.Abs(s[axis]);
			float across = MaxAbs(s[(axis + 1) % 3], s[(axis + 2) % 3]);
			double r = Math.Abs(radius) * across;
			double halfSegment = Math.Max(0.0, Math.Abs(height) * along * 0.5 - r);
			D3 c = t.TransformPoint(center);
			D3 dir = ((D3)(t.rotation * local)).Normalized;
			Shape shape = Shape.Segment(c - dir * halfSegment, c + dir * halfSegment, r);
			shape.collider = this;
			return shape;
		}

		internal override void ShapeSettings(float[] into)
		{
			Put(into, center, radius, height);
			into[5] = direction;
		}
	}

	/// <summary>Taken as the box of its mesh's bounds.</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		/// <summary>Its mesh; without one, the MeshFilter's, which Unity gives a new mesh collider.</summary>
		Mesh ShapeMesh()
		{
			if (sharedMesh != null)
				return sharedMesh;
			MeshFilter filter = GetComponent<MeshFilter>();
			return filter != null ? filter.sharedMesh : null;
		}

		internal override Shape WorldShape()
		{
			Mesh mesh = ShapeMesh();
			if (mesh == null)
				return null;
			Bounds b = mesh.bounds;
			Shape shape = OrientedBox(b.center, b.size);
			shape.textured = true;
			return shape;
		}

		internal override void ShapeSettings(float[] into)
		{
			Mesh mesh = ShapeMesh();
			if (mesh == null)
			{
				into[7] = -1f;
				return;
			}
			Bounds b = mesh.bounds;
			Put(into, b.center, b.size.x, b.size.y);
			into[5] = b.size.z;
			into[7] = mesh.GetInstanceID();
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;
		public float skinWidth = 0.08f;
		internal bool m_Grounded;
		internal Vector3 m_Velocity;

		/// <summary>True when the last Move was stopped by something below.</summary>
		public bool isGrounded
		{
			get { return m_Grounded; }
		}

		/// <summary>What the last Move covered, per second.</summary>
		public Vector3 velocity
		{
			get { return m_Velocity; }
		}

		/// <summary>Moves the capsule by motion, stopping at and sliding along the colliders in the way, and
		/// sends OnControllerColliderHit for each one met.</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			return PhysicsWorld.MoveController(this, motion);
		}

		/// <summary>An upright capsule, whatever the rotation.</summary>
		internal override Shape WorldShape()
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			double r = Math.Abs(radius) * MaxAbs(s.x, s.z);
			double halfSegment = Math.Max(0.0, Math.Abs(height * s.y) * 0.5 - r);
			D3 c = t.TransformPoint(center);
			Shape shape = Shape.Segment(c - D3.up * halfSegment, c + D3.up * halfSegment, r);
			shape.collider = this;
			return shape;
		}

		internal override void ShapeSettings(float[] into)
		{
			Put(into, center, radius, height);
		}
	}

	/// <summary>A body that physics moves: a non-kinematic one goes by its velocity (gravity and added forces
	/// change it) and stops against colliders; a kinematic one is moved only by its transform.</summary>
	public class Rigidbody : Component
	{
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 velocity;
		/// <summary>Radians per second in world space.</summary>
		public Vector3 angularVelocity;
		public bool freezeRotation;
		public float mass = 1f;
		internal Vector3 m_Force;

		public Rigidbody()
		{
			PhysicsWorld.Register(this);
		}

		/// <summary>A force in the body's own axes, applied over the next physics step.</summary>
		public void AddRelativeForce(Vector3 relativeForce)
		{
			m_Force += transform.rotation * relativeForce;
		}
	}
}
