// Stand-in for UnityEngine.Quaternion (Unity engine): rotations as unit quaternions, with Unity's left-handed, Z-X-Y Euler convention.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// Unity's Quaternion also offers Slerp, Lerp, RotateTowards, ToAngleAxis, SetLookRotation, the
	/// normalized property and an x/y/z/w indexer; this stub defines none of them.
	/// </summary>
	public struct Quaternion
	{
		public const float kEpsilon = 1E-06f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		// Rotation of angle degrees about axis; a zero axis gives the identity.
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			double length = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
			if (length < 1E-06)
				return identity;
			double half = angle * (Math.PI / 180.0) * 0.5;
			double s = Math.Sin(half) / length;
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
		}

		// Rotation about z, then x, then y (all in degrees), i.e. Y * X * Z.
		public static Quaternion Euler(float x, float y, float z)
		{
			const double halfDeg = Math.PI / 360.0;
			double sx = Math.Sin(x * halfDeg), cx = Math.Cos(x * halfDeg);
			double sy = Math.Sin(y * halfDeg), cy = Math.Cos(y * halfDeg);
			double sz = Math.Sin(z * halfDeg), cz = Math.Cos(z * halfDeg);
			// Expanded product (0, sy, 0, cy) * (sx, 0, 0, cx) * (0, 0, sz, cz).
			return new Quaternion(
				(float)(cy * sx * cz + sy * cx * sz),
				(float)(sy * cx * cz - cy * sx * sz),
				(float)(cy * cx * sz - sy * sx * cz),
				(float)(cy * cx * cz + sy * sx * sz));
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		static float WrapDegrees(double degrees)
		{
			float result = (float)(degrees % 360.0);
			if (result < 0f)
				result += 360f;
			if (result >= 360f)
				result -= 360f;
			return result;
		}

		// Angles in degrees, each in 0..360, such that Euler(eulerAngles) gives this rotation.
		public Vector3 eulerAngles
		{
			// Unity's eulerAngles can also be assigned, but in this stub it is read-only, so code
			// that sets it will not compile.
			get
			{
				double qx = x, qy = y, qz = z, qw = w;
				double norm = qx * qx + qy * qy + qz * qz + qw * qw;
				if (norm < 1E-12)
					return Vector3.zero;
				double scale = 2.0 / norm;
				// Entries of the rotation matrix that the decomposition needs.
				double m12 = scale * (qy * qz - qw * qx);
				double m02 = scale * (qx * qz + qw * qy);
				double m22 = 1.0 - scale * (qx * qx + qy * qy);
				double m10 = scale * (qx * qy + qw * qz);
				double m11 = 1.0 - scale * (qx * qx + qz * qz);
				double m20 = scale * (qx * qz - qw * qy);
				double m00 = 1.0 - scale * (qy * qy + qz * qz);
				double sinX = -m12;
				double ex, ey, ez;
				if (sinX > 0.999999)
				{
					// Looking straight down: y and z turn about the same axis, so z is taken as 0.
					ex = Math.PI * 0.5;
					ey = Math.Atan2(-m20, m00);
					ez = 0.0;
				}
				else if (sinX < -0.999999)
				{
					ex = -Math.PI * 0.5;
					ey = Math.Atan2(-m20, m00);
					ez = 0.0;
				}
				else
				{
					ex = Math.Asin(sinX);
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
				}
				const double rad2Deg = 180.0 / Math.PI;
				return new Vector3(WrapDegrees(ex * rad2Deg), WrapDegrees(ey * rad2Deg), WrapDegrees(ez * rad2Deg));
			}
		}

		// Rotation whose forward (z) axis points along forward and whose up (y) axis lies in the
		// plane of forward and upwards.
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 zAxis = Vector3.Normalize(forward);
			// A zero forward vector gives the identity here without any message, whereas Unity
			// also logs a "Look rotation viewing vector is zero" message before returning the
			// identity.
			if (zAxis == Vector3.zero)
				return identity;
			Vector3 xAxis = Vector3.Cross(upwards, zAxis);
			if (xAxis.sqrMagnitude < 1E-10f)
				return FromToRotation(Vector3.forward, zAxis);
			xAxis = Vector3.Normalize(xAxis);
			Vector3 yAxis = Vector3.Cross(zAxis, xAxis);
			return FromAxes(xAxis, yAxis, zAxis);
		}

		public static Quaternion LookRotation(Vector3 forward)
		{
			return LookRotation(forward, Vector3.up);
		}

		// Quaternion of the rotation matrix whose columns are the given orthonormal axes.
		static Quaternion FromAxes(Vector3 xAxis, Vector3 yAxis, Vector3 zAxis)
		{
			double m00 = xAxis.x, m10 = xAxis.y, m20 = xAxis.z;
			double m01 = yAxis.x, m11 = yAxis.y, m21 = yAxis.z;
			double m02 = zAxis.x, m12 = zAxis.y, m22 = zAxis.z;
			double trace = m00 + m11 + m22;
			double qx, qy, qz, qw;
			if (trace > 0.0)
			{
				double s = Math.Sqrt(trace + 1.0) * 2.0;
				qw = 0.25 * s;
				qx = (m21 - m12) / s;
				qy = (m02 - m20) / s;
				qz = (m10 - m01) / s;
			}
			else if (m00 > m11 && m00 > m22)
			{
				double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
				qw = (m21 - m12) / s;
				qx = 0.25 * s;
				qy = (m01 + m10) / s;
				qz = (m02 + m20) / s;
			}
			else if (m11 > m22)
			{
				double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
				qw = (m02 - m20) / s;
				qx = (m01 + m10) / s;
				qy = 0.25 * s;
				qz = (m12 + m21) / s;
			}
			else
			{
				double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
				qw = (m10 - m01) / s;
				qx = (m02 + m20) / s;
				qy = (m12 + m21) / s;
				qz = 0.25 * s;
			}
			double length = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
			return new Quaternion((float)(qx / length), (float)(qy / length), (float)(qz / length), (float)(qw / length));
		}

		// Shortest rotation that turns fromDirection onto toDirection.
		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 from = Vector3.Normalize(fromDirection);
			Vector3 to = Vector3.Normalize(toDirection);
			if (from == Vector3.zero || to == Vector3.zero)
				return identity;
			float cos = Vector3.Dot(from, to);
			if (cos >= 1f - 1E-06f)
				return identity;
			if (cos <= -1f + 1E-06f)
			{
				// Opposite directions: half a turn about any axis perpendicular to from.
				Vector3 axis = Vector3.Cross(from, Vector3.right);
				if (axis.sqrMagnitude < 1E-06f)
					axis = Vector3.Cross(from, Vector3.up);
				axis = Vector3.Normalize(axis);
				return new Quaternion(axis.x, axis.y, axis.z, 0f);
			}
			Vector3 cross = Vector3.Cross(from, to);
			Quaternion q = new Quaternion(cross.x, cross.y, cross.z, 1f + cos);
			return Normalize(q);
		}

		/// <summary>
		/// This is private in this stub, unlike Unity's public static Quaternion.Normalize, so code
		/// outside this struct cannot call it.
		/// </summary>
		static Quaternion Normalize(Quaternion q)
		{
			double length = Math.Sqrt((double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w);
			if (length < 1E-12)
				return identity;
			return new Quaternion((float)(q.x / length), (float)(q.y / length), (float)(q.z / length), (float)(q.w / length));
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float norm = Dot(rotation, rotation);
			if (norm < 1E-12f)
				return rotation;
			float inv = 1f / norm;
			return new Quaternion(-rotation.x * inv, -rotation.y * inv, -rotation.z * inv, rotation.w * inv);
		}

		// Angle in degrees of the rotation that turns a into b.
		public static float Angle(Quaternion a, Quaternion b)
		{
			// Here only a dot above 1 - kEpsilon is cut short to 0. Unity tests the absolute dot,
			// so for the same rotation with every sign flipped (dot near -1) Unity returns exactly
			// 0, while this stub returns twice the Acos of the absolute dot, a small angle that
			// need not be 0.
			float dot = Dot(a, b);
			if (dot > 1f - kEpsilon)
				return 0f;
			return Mathf.Acos(Mathf.Min(Mathf.Abs(dot), 1f)) * 2f * Mathf.Rad2Deg;
		}

		// Applies rhs first, then lhs.
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x2 = rotation.x * 2f;
			float y2 = rotation.y * 2f;
			float z2 = rotation.z * 2f;
			float xx = rotation.x * x2;
			float yy = rotation.y * y2;
			float zz = rotation.z * z2;
			float xy = rotation.x * y2;
			float xz = rotation.x * z2;
			float yz = rotation.y * z2;
			float wx = rotation.w * x2;
			float wy = rotation.w * y2;
			float wz = rotation.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
		}

		// Approximate: rotations that are nearly the same count as equal.
		public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 1f - kEpsilon; }
		public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

		public override bool Equals(object other)
		{
			if (!(other is Quaternion))
				return false;
			Quaternion q = (Quaternion)other;
			return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}

		public string ToString(string format)
		{
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2}, {3})",
				x.ToString(format, CultureInfo.InvariantCulture),
				y.ToString(format, CultureInfo.InvariantCulture),
				z.ToString(format, CultureInfo.InvariantCulture),
				w.ToString(format, CultureInfo.InvariantCulture));
		}
	}
}
