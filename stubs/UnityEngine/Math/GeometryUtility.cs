// Stand-in for UnityEngine.GeometryUtility (Unity engine): view-frustum planes and the plane-box visibility test.
namespace UnityEngine
{
	// Partial so that the overload taking a Camera can sit beside Camera's stand-in.
	public sealed partial class GeometryUtility
	{
		// The six planes of the frustum of a world-to-clip matrix (projection * worldToCamera), in
		// Unity's order left, right, bottom, top, near, far, with normals pointing inside.
		public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
		{
			Matrix4x4 m = worldToProjectionMatrix;
			Vector4 row0 = m.GetRow(0);
			Vector4 row1 = m.GetRow(1);
			Vector4 row2 = m.GetRow(2);
			Vector4 row3 = m.GetRow(3);
			Plane[] planes = new Plane[6];
			planes[0] = PlaneFrom(row3 + row0);
			planes[1] = PlaneFrom(row3 - row0);
			planes[2] = PlaneFrom(row3 + row1);
			planes[3] = PlaneFrom(row3 - row1);
			planes[4] = PlaneFrom(row3 + row2);
			planes[5] = PlaneFrom(row3 - row2);
			return planes;
		}

		static Plane PlaneFrom(Vector4 coefficients)
		{
			Vector3 normal = new Vector3(coefficients.x, coefficients.y, coefficients.z);
			float length = normal.magnitude;
			Plane plane = new Plane();
			if (length > 0f)
			{
				plane.normal = normal / length;
				plane.distance = coefficients.w / length;
			}
			return plane;
		}

		// True unless the box lies wholly behind (on the negative side of) one of the planes, so
		// a box near a frustum corner can still count as visible.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 center = bounds.center;
			Vector3 extents = bounds.extents;
			for (int i = 0; i < planes.Length; i++)
			{
				Vector3 n = planes[i].normal;
				float reach = Mathf.Abs(n.x) * extents.x + Mathf.Abs(n.y) * extents.y + Mathf.Abs(n.z) * extents.z;
				if (Vector3.Dot(n, center) + planes[i].distance + reach < 0f)
					return false;
			}
			return true;
		}
	}
}
