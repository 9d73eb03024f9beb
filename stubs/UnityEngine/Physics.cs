// Stand-in for UnityEngine.Physics and its query results (Unity engine): raycasts and sphere overlaps against the colliders' shapes, ignored pairs and layers.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Physics
	{
		/// <summary>Every layer but "Ignore Raycast" (2), as in Unity.</summary>
		internal const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			RaycastHit hit;
			return PhysicsWorld.Raycast(origin, direction, maxDistance, layerMask, out hit);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return PhysicsWorld.Raycast(origin, direction, maxDistance, DefaultRaycastLayers, out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return PhysicsWorld.Raycast(origin, direction, maxDistance, layerMask, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return PhysicsWorld.Raycast(ray.origin, ray.direction, maxDistance, layerMask, out hitInfo);
		}

		/// <summary>Every enabled collider on the layers of the mask that touches or lies inside the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return PhysicsWorld.OverlapSphere(position, radius, layerMask);
		}

		/// <summary>The two colliders stop meeting (contacts, controller moves, triggers) until either is disabled.</summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			PhysicsWorld.IgnoreCollision(collider1, collider2, ignore);
		}

		/// <summary>The project's layer collision matrix: colliders on these layers don't meet.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			PhysicsWorld.IgnoreLayerCollision(layer1, layer2, ignore);
		}
	}

	public struct RaycastHit
	{
		internal Vector3 m_Point;
		internal float m_Distance;
		internal Collider m_Collider;
		internal Vector2 m_UV;

		public Vector3 point
		{
			get { return m_Point; }
		}

		public float distance
		{
			get { return m_Distance; }
		}

		public Collider collider
		{
			get { return m_Collider; }
		}

		/// <summary>The rigidbody's transform when the collider has one, else the collider's, as in Unity.</summary>
		public Transform transform
		{
			get
			{
				if (m_Collider == null)
					return null;
				Rigidbody body = PhysicsWorld.BodyOf(m_Collider);
				return body != null ? body.transform : m_Collider.transform;
			}
		}

		/// <summary>Where a mesh collider was hit on its texture; zero for other colliders.</summary>
		public Vector2 textureCoord
		{
			get { return m_UV; }
		}
	}

	public class ControllerColliderHit
	{
		internal Collider m_Collider;
		internal Vector3 m_MoveDirection;

		public Collider collider
		{
			get { return m_Collider; }
		}

		public Rigidbody rigidbody
		{
			get { return m_Collider == null ? null : PhysicsWorld.BodyOf(m_Collider); }
		}

		public Transform transform
		{
			get { return m_Collider == null ? null : m_Collider.transform; }
		}

		/// <summary>The direction of the part of the move that met the collider: straight down for the floor.</summary>
		public Vector3 moveDirection
		{
			get { return m_MoveDirection; }
		}
	}

	public class Collision
	{
		internal Collider m_Collider;

		public Collider collider
		{
			get { return m_Collider; }
		}
	}

	[System.Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}
}
