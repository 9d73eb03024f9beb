// Stand-in for the collision geometry of the Unity engine's physics (Unity engine): world shapes of the colliders, distances between them (GJK) and ray tests.
using System;

namespace UnityEngine.StandIn
{
	/// <summary>A vector in double precision, for the geometry.</summary>
	internal struct D3
	{
		public double x, y, z;

		public D3(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static readonly D3 zero = new D3(0, 0, 0);
		public static readonly D3 up = new D3(0, 1, 0);

		public static implicit operator D3(Vector3 v)
		{
			return new D3(v.x, v.y, v.z);
		}

		public Vector3 ToVector3()
		{
			return new Vector3((float)x, (float)y, (float)z);
		}

		public double this[int axis]
		{
			get { return axis == 0 ? x : axis == 1 ? y : z; }
		}

		public static D3 operator +(D3 a, D3 b) { return new D3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static D3 operator -(D3 a, D3 b) { return new D3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static D3 operator -(D3 a) { return new D3(-a.x, -a.y, -a.z); }
		public static D3 operator *(D3 a, double d) { return new D3(a.x * d, a.y * d, a.z * d); }
		public static D3 operator *(double d, D3 a) { return new D3(a.x * d, a.y * d, a.z * d); }
		public static D3 operator /(D3 a, double d) { return new D3(a.x / d, a.y / d, a.z / d); }

		public static double Dot(D3 a, D3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static D3 Cross(D3 a, D3 b)
		{
			return new D3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public double SqrMagnitude
		{
			get { return x * x + y * y + z * z; }
		}

		public double Magnitude
		{
			get { return Math.Sqrt(x * x + y * y + z * z); }
		}

		public D3 Normalized
		{
			get
			{
				double m = Magnitude;
				return m > 1e-300 ? this / m : zero;
			}
		}

		public static D3 Min(D3 a, D3 b)
		{
			return new D3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
		}

		public static D3 Max(D3 a, D3 b)
		{
			return new D3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
		}

		public override string ToString()
		{
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}

	internal enum ShapeKind
	{
		Point,
		Segment,
		Box
	}

	/// <summary>A collider in world space: a convex core (a point, a segment or an oriented box) grown by a radius.
	/// A sphere is a point core, a capsule a segment core, a box a box core with no radius.</summary>
	internal sealed class Shape
	{
		public Collider collider;
		public ShapeKind kind;
		public D3 a, b;
		public D3 ax0, ax1, ax2;
		public D3 half;
		public double radius;
		public D3 min, max;
		/// <summary>A mesh collider taken as its bounds box: ray hits report a texture coordinate on the box face.</summary>
		public bool textured;

		public static Shape Point(D3 center, double radius)
		{
			Shape s = new Shape();
			s.kind = ShapeKind.Point;
			s.a = s.b = center;
			s.radius = radius;
			s.ComputeBounds();
			return s;
		}

		public static Shape Segment(D3 a, D3 b, double radius)
		{
			Shape s = new Shape();
			s.kind = (b - a).SqrMagnitude > 1e-24 ? ShapeKind.Segment : ShapeKind.Point;
			s.a = a;
			s.b = b;
			s.radius = radius;
			s.ComputeBounds();
			return s;
		}

		public static Shape Box(D3 center, D3 ax0, D3 ax1, D3 ax2, D3 half)
		{
			Shape s = new Shape();
			s.kind = ShapeKind.Box;
			s.a = s.b = center;
			s.ax0 = ax0;
			s.ax1 = ax1;
			s.ax2 = ax2;
			s.half = half;
			s.ComputeBounds();
			return s;
		}

		void ComputeBounds()
		{
			D3 r = new D3(radius, radius, radius);
			if (kind == ShapeKind.Box)
			{
				D3 e = new D3(
					Math.Abs(ax0.x) * half.x + Math.Abs(ax1.x) * half.y + Math.Abs(ax2.x) * half.z,
					Math.Abs(ax0.y) * half.x + Math.Abs(ax1.y) * half.y + Math.Abs(ax2.y) * half.z,
					Math.Abs(ax0.z) * half.x + Math.Abs(ax1.z) * half.y + Math.Abs(ax2.z) * half.z);
				min = a - e;
				max = a + e;
			}
			else
			{
				min = D3.Min(a, b) - r;
				max = D3.Max(a, b) + r;
			}
		}

		public D3 Center
		{
			get { return (a + b) * 0.5; }
		}

		/// <summary>The point of the core farthest along dir.</summary>
		public D3 Support(D3 dir)
		{
			switch (kind)
			{
				case ShapeKind.Segment:
					return D3.Dot(a, dir) >= D3.Dot(b, dir) ? a : b;
				case ShapeKind.Box:
					return a
						+ ax0 * (D3.Dot(ax0, dir) >= 0 ? half.x : -half.x)
						+ ax1 * (D3.Dot(ax1, dir) >= 0 ? half.y : -half.y)
						+ ax2 * (D3.Dot(ax2, dir) >= 0 ? half.z : -half.z);
				default:
					return a;
			}
		}

		public static bool BoundsOverlap(D3 minA, D3 maxA, D3 minB, D3 maxB)
		{
			return minA.x <= maxB.x && maxA.x >= minB.x
				&& minA.y <= maxB.y && maxA.y >= minB.y
				&& minA.z <= maxB.z && maxA.z >= minB.z;
		}
	}

	/// <summary>Distances between shapes and ray tests against them.</summary>
	internal static class Geometry
	{
		struct Vertex
		{
			public D3 w, pa, pb;
		}

		/// <summary>GJK: the distance between the cores of A (moved by offsetA) and B, with the nearest points
		/// of each. Zero when the cores overlap.</summary>
		public static double CoreDistance(Shape A, D3 offsetA, Shape B, out D3 pointA, out D3 pointB)
		{
			Vertex[] simplex = new Vertex[4];
			double[] lambda = new double[4];
			int count = 0;
			D3 v = A.Center + offsetA - B.Center;
			if (v.SqrMagnitude < 1e-24)
				v = new D3(1e-6, 0, 0);
			D3 pa = A.a + offsetA, pb = B.a;
			double best = double.MaxValue;
			bool haveBest = false;
			for (int iteration = 0; iteration < 64; iteration++)
			{
				Vertex nv;
				nv.pa = A.Support(-v) + offsetA;
				nv.pb = B.Support(v);
				nv.w = nv.pa - nv.pb;
				double vv = v.SqrMagnitude;
				if (haveBest && vv - D3.Dot(v, nv.w) <= 1e-12 * Math.Max(vv, 1e-12))
					break;
				bool duplicate = false;
				for (int i = 0; i < count; i++)
				{
					if ((simplex[i].w - nv.w).SqrMagnitude < 1e-24)
						duplicate = true;
				}
				if (duplicate && haveBest)
					break;
				if (!duplicate)
					simplex[count++] = nv;
				D3 closest;
				count = ClosestOnSimplex(simplex, count, lambda, out closest);
				double cc = closest.SqrMagnitude;
				if (count == 4 || cc < 1e-20)
				{
					Witness(simplex, count, lambda, out pa, out pb);
					pointA = pa;
					pointB = pb;
					return 0;
				}
				if (haveBest && cc >= best * (1 - 1e-12))
				{
					Witness(simplex, count, lambda, out pa, out pb);
					break;
				}
				best = cc;
				haveBest = true;
				v = closest;
				Witness(simplex, count, lambda, out pa, out pb);
			}
			pointA = pa;
			pointB = pb;
			return (pa - pb).Magnitude;
		}

		static void Witness(Vertex[] s, int count, double[] lambda, out D3 pa, out D3 pb)
		{
			pa = D3.zero;
			pb = D3.zero;
			for (int i = 0; i < count; i++)
			{
				pa = pa + s[i].pa * lambda[i];
				pb = pb + s[i].pb * lambda[i];
			}
		}

		/// <summary>Reduces the simplex to the vertices that span its point nearest the origin and gives their
		/// weights. Returns the new count; 4 means the origin is inside.</summary>
		static int ClosestOnSimplex(Vertex[] s, int count, double[] lambda, out D3 closest)
		{
			switch (count)
			{
				case 1:
					lambda[0] = 1;
					closest = s[0].w;
					return 1;
				case 2:
					return ClosestOnSegment(s, lambda, out closest);
				case 3:
					return ClosestOnTriangle(s, lambda, out closest);
				default:
					return ClosestOnTetrahedron(s, lambda, out closest);
			}
		}

		static int ClosestOnSegment(Vertex[] s, double[] lambda, out D3 closest)
		{
			D3 a = s[0].w, b = s[1].w;
			D3 ab = b - a;
			double len = ab.SqrMagnitude;
			double t = len > 1e-300 ? -D3.Dot(a, ab) / len : 0;
			if (t <= 0)
			{
				lambda[0] = 1;
				closest = a;
				return 1;
			}
			if (t >= 1)
			{
				s[0] = s[1];
				lambda[0] = 1;
				closest = b;
				return 1;
			}
			lambda[0] = 1 - t;
			lambda[1] = t;
			closest = a + ab * t;
			return 2;
		}

		static int Keep(Vertex[] s, double[] lambda, int i, double li, int j, double lj, int count)
		{
			Vertex vi = s[i], vj = s[j];
			if (count == 1)
			{
				s[0] = vi;
				lambda[0] = 1;
				return 1;
			}
			s[0] = vi;
			s[1] = vj;
			lambda[0] = li;
			lambda[1] = lj;
			return 2;
		}

		// Closest point of triangle s[0..2] to the origin, by its Voronoi regions.
		static int ClosestOnTriangle(Vertex[] s, double[] lambda, out D3 closest)
		{
			D3 a = s[0].w, b = s[1].w, c = s[2].w;
			D3 ab = b - a, ac = c - a;
			D3 ap = -a;
			double d1 = D3.Dot(ab, ap), d2 = D3.Dot(ac, ap);
			if (d1 <= 0 && d2 <= 0)
			{
				closest = a;
				return Keep(s, lambda, 0, 1, 0, 0, 1);
			}
			D3 bp = -b;
			double d3 = D3.Dot(ab, bp), d4 = D3.Dot(ac, bp);
			if (d3 >= 0 && d4 <= d3)
			{
				closest = b;
				return Keep(s, lambda, 1, 1, 1, 0, 1);
			}
			double vc = d1 * d4 - d3 * d2;
			if (vc <= 0 && d1 >= 0 && d3 <= 0)
			{
				double t = d1 / (d1 - d3);
				closest = a + ab * t;
				return Keep(s, lambda, 0, 1 - t, 1, t, 2);
			}
			D3 cp = -c;
			double d5 = D3.Dot(ab, cp), d6 = D3.Dot(ac, cp);
			if (d6 >= 0 && d5 <= d6)
			{
				closest = c;
				return Keep(s, lambda, 2, 1, 2, 0, 1);
			}
			double vb = d5 * d2 - d1 * d6;
			if (vb <= 0 && d2 >= 0 && d6 <= 0)
			{
				double t = d2 / (d2 - d6);
				closest = a + ac * t;
				return Keep(s, lambda, 0, 1 - t, 2, t, 2);
			}
			double va = d3 * d6 - d5 * d4;
			if (va <= 0 && (d4 - d3) >= 0 && (d5 - d6) >= 0)
			{
				double t = (d4 - d3) / ((d4 - d3) + (d5 - d6));
				closest = b + (c - b) * t;
				return Keep(s, lambda, 1, 1 - t, 2, t, 2);
			}
			double sum = va + vb + vc;
			if (Math.Abs(sum) < 1e-300)
			{
				// Degenerate triangle: the best of its edges.
				Vertex[] edge = new Vertex[2];
				double[] l = new double[2];
				double bestDist = double.MaxValue;
				int bestCount = 1;
				Vertex[] bestEdge = null;
				double[] bestL = null;
				closest = a;
				int[,] pairs = { { 0, 1 }, { 0, 2 }, { 1, 2 } };
				for (int k = 0; k < 3; k++)
				{
					edge[0] = s[pairs[k, 0]];
					edge[1] = s[pairs[k, 1]];
					D3 p;
					int n = ClosestOnSegment(edge, l, out p);
					if (p.SqrMagnitude < bestDist)
					{
						bestDist = p.SqrMagnitude;
						closest = p;
						bestCount = n;
						bestEdge = (Vertex[])edge.Clone();
						bestL = (double[])l.Clone();
					}
				}
				for (int k = 0; k < bestCount; k++)
				{
					s[k] = bestEdge[k];
					lambda[k] = bestL[k];
				}
				return bestCount;
			}
			double denom = 1 / sum;
			double v = vb * denom, w = vc * denom;
			lambda[0] = 1 - v - w;
			lambda[1] = v;
			lambda[2] = w;
			closest = a + ab * v + ac * w;
			return 3;
		}

		static int ClosestOnTetrahedron(Vertex[] s, double[] lambda, out D3 closest)
		{
			int[,] faces = { { 0, 1, 2, 3 }, { 0, 2, 3, 1 }, { 0, 3, 1, 2 }, { 1, 3, 2, 0 } };
			double bestDist = double.MaxValue;
			Vertex[] bestS = null;
			double[] bestL = null;
			int bestCount = 0;
			closest = D3.zero;
			Vertex[] tri = new Vertex[3];
			double[] l = new double[3];
			for (int f = 0; f < 4; f++)
			{
				D3 a = s[faces[f, 0]].w, b = s[faces[f, 1]].w, c = s[faces[f, 2]].w, d = s[faces[f, 3]].w;
				D3 n = D3.Cross(b - a, c - a);
				double signP = D3.Dot(-a, n);
				double signD = D3.Dot(d - a, n);
				bool outside = signP * signD < 0 || Math.Abs(signD) < 1e-18;
				if (!outside)
					continue;
				tri[0] = s[faces[f, 0]];
				tri[1] = s[faces[f, 1]];
				tri[2] = s[faces[f, 2]];
				D3 p;
				int k = ClosestOnTriangle(tri, l, out p);
				if (p.SqrMagnitude < bestDist)
				{
					bestDist = p.SqrMagnitude;
					closest = p;
					bestCount = k;
					bestS = (Vertex[])tri.Clone();
					bestL = (double[])l.Clone();
				}
			}
			if (bestS == null)
			{
				closest = D3.zero;
				// Inside: weights are not needed, the distance is zero.
				for (int i = 0; i < 4; i++)
					lambda[i] = 0.25;
				return 4;
			}
			for (int i = 0; i < bestCount; i++)
			{
				s[i] = bestS[i];
				lambda[i] = bestL[i];
			}
			return bestCount;
		}

		/// <summary>How far the grown shapes are apart (negative: overlapping), with the normal pointing from B
		/// towards A and the point on B's surface. A is moved by offsetA.</summary>
		public static double Gap(Shape A, D3 offsetA, double growA, Shape B, out D3 normal, out D3 pointOnB)
		{
			D3 pa, pb;
			double d = CoreDistance(A, offsetA, B, out pa, out pb);
			if (d > 1e-9)
				normal = (pa - pb) / d;
			else
				normal = ((A.Center + offsetA) - B.Center).Normalized;
			pointOnB = pb + normal * B.radius;
			return d - A.radius - growA - B.radius;
		}

		public static bool Overlap(Shape A, Shape B)
		{
			if (!Shape.BoundsOverlap(A.min, A.max, B.min, B.max))
				return false;
			D3 n, p;
			return Gap(A, D3.zero, 0, B, out n, out p) <= 0;
		}

		/// <summary>Conservative advancement: the first fraction t of motion at which A (moved by offsetA, grown by
		/// growA) touches B while moving into it. A contact that is only brushed or left is no hit.</summary>
		public static bool TimeOfImpact(Shape A, D3 offsetA, D3 motion, double growA, Shape B, out double toi, out D3 normal, out D3 point)
		{
			const double tolerance = 1e-4;
			double length = motion.Magnitude;
			toi = 0;
			normal = D3.zero;
			point = D3.zero;
			if (length < 1e-12)
				return false;
			double t = 0;
			for (int iteration = 0; iteration < 64; iteration++)
			{
				D3 n, p;
				double gap = Gap(A, offsetA + motion * t, growA, B, out n, out p);
				double closing = -D3.Dot(motion, n);
				if (gap <= tolerance)
				{
					if (gap < -(A.radius + growA + B.radius) + 1e-9)
						return false; // The cores already overlap: no way out of it, let it pass.
					if (closing > 1e-7 * length)
					{
						toi = t;
						normal = n;
						point = p;
						return true;
					}
					return false;
				}
				if (closing <= 0)
					return false; // The distance grows from here on: shapes are convex.
				// The gap is convex in t, so its tangent stays below it: a Newton step never passes the contact.
				t += (gap - tolerance * 0.5) / closing;
				if (t > 1)
					return false;
			}
			return false;
		}

		/// <summary>The ray (unit direction) against the shape. A ray that starts inside does not hit it, as in
		/// Unity.</summary>
		public static bool Ray(Shape s, D3 origin, D3 dir, double maxDistance, out double distance, out D3 normal, out Vector2 textureCoord)
		{
			textureCoord = Vector2.zero;
			switch (s.kind)
			{
				case ShapeKind.Box:
					return RayBox(s, origin, dir, maxDistance, out distance, out normal, out textureCoord);
				case ShapeKind.Segment:
					return RayCapsule(s.a, s.b, s.radius, origin, dir, maxDistance, out distance, out normal);
				default:
					return RaySphere(s.a, s.radius, origin, dir, maxDistance, out distance, out normal);
			}
		}

		// Slab test in the box's own axes.
		static bool RayBox(Shape s, D3 origin, D3 dir, double maxDistance, out double distance, out D3 normal, out Vector2 uv)
		{
			distance = 0;
			normal = D3.zero;
			uv = Vector2.zero;
			D3 rel = origin - s.a;
			D3 o = new D3(D3.Dot(rel, s.ax0), D3.Dot(rel, s.ax1), D3.Dot(rel, s.ax2));
			D3 d = new D3(D3.Dot(dir, s.ax0), D3.Dot(dir, s.ax1), D3.Dot(dir, s.ax2));
			double enter, exit;
			int enterAxis;
			double enterSign;
			if (!Slabs(o, d, -s.half, s.half, out enter, out exit, out enterAxis, out enterSign))
				return false;
			if (enterAxis < 0 || enter < 0 || enter > maxDistance)
				return false;
			distance = enter;
			normal = (enterAxis == 0 ? s.ax0 : enterAxis == 1 ? s.ax1 : s.ax2) * enterSign;
			if (s.textured)
			{
				// The face's own coordinates, 0..1 across it: u along x (z on the x faces), v along y (z on the
				// y faces).
				int ua = enterAxis == 0 ? 2 : 0;
				int va = enterAxis == 1 ? 2 : 1;
				double pu = o[ua] + d[ua] * enter, pv = o[va] + d[va] * enter;
				double hu = s.half[ua], hv = s.half[va];
				uv = new Vector2(
					hu > 0 ? (float)((pu + hu) / (2 * hu)) : 0f,
					hv > 0 ? (float)((pv + hv) / (2 * hv)) : 0f);
			}
			return true;
		}

		/// <summary>Where the ray enters and leaves the box lo..hi (its own axes); false when it misses.</summary>
		static bool Slabs(D3 o, D3 d, D3 lo, D3 hi, out double enter, out double exit, out int enterAxis, out double enterSign)
		{
			enter = double.NegativeInfinity;
			exit = double.PositiveInfinity;
			enterAxis = -1;
			enterSign = 0;
			for (int i = 0; i < 3; i++)
			{
				double oi = o[i], di = d[i];
				if (Math.Abs(di) < 1e-15)
				{
					if (oi < lo[i] || oi > hi[i])
						return false;
					continue;
				}
				double t1 = (lo[i] - oi) / di;
				double t2 = (hi[i] - oi) / di;
				double sign = -1;
				if (t1 > t2)
				{
					double tmp = t1;
					t1 = t2;
					t2 = tmp;
					sign = 1;
				}
				if (t1 > enter)
				{
					enter = t1;
					enterAxis = i;
					enterSign = sign;
				}
				if (t2 < exit)
					exit = t2;
			}
			return enter <= exit && exit >= 0;
		}

		/// <summary>Whether the ray can reach the shape's bounds within maxDistance.</summary>
		public static bool RayMeetsBounds(Shape s, D3 origin, D3 dir, double maxDistance)
		{
			double enter, exit, sign;
			int axis;
			return Slabs(origin, dir, s.min, s.max, out enter, out exit, out axis, out sign) && enter <= maxDistance;
		}

		static bool RaySphere(D3 center, double radius, D3 origin, D3 dir, double maxDistance, out double distance, out D3 normal)
		{
			distance = 0;
			normal = D3.zero;
			D3 m = origin - center;
			double c = m.SqrMagnitude - radius * radius;
			if (c <= 0)
				return false;
			double b = D3.Dot(m, dir);
			if (b > 0)
				return false;
			double disc = b * b - c;
			if (disc < 0)
				return false;
			double t = -b - Math.Sqrt(disc);
			if (t < 0 || t > maxDistance)
				return false;
			distance = t;
			normal = (origin + dir * t - center).Normalized;
			return true;
		}

		static bool RayCapsule(D3 a, D3 b, double radius, D3 origin, D3 dir, double maxDistance, out double distance, out D3 normal)
		{
			distance = 0;
			normal = D3.zero;
			D3 axis = b - a;
			double len2 = axis.SqrMagnitude;
			if (PointSegmentDistanceSqr(origin, a, b) <= radius * radius)
				return false;
			double best = double.PositiveInfinity;
			D3 bestNormal = D3.zero;
			// The side: the infinite cylinder, kept where the foot of the hit lies between the caps.
			D3 m = origin - a;
			double md = D3.Dot(m, axis) / len2;
			double dd = D3.Dot(dir, axis) / len2;
			D3 mPerp = m - axis * md;
			D3 dPerp = dir - axis * dd;
			double qa = dPerp.SqrMagnitude;
			if (qa > 1e-18)
			{
				double qb = 2 * D3.Dot(mPerp, dPerp);
				double qc = mPerp.SqrMagnitude - radius * radius;
				double disc = qb * qb - 4 * qa * qc;
				if (disc >= 0)
				{
					double t = (-qb - Math.Sqrt(disc)) / (2 * qa);
					double foot = md + dd * t;
					if (t >= 0 && foot >= 0 && foot <= 1)
					{
						best = t;
						D3 p = origin + dir * t;
						bestNormal = (p - (a + axis * foot)).Normalized;
					}
				}
			}
			double ts;
			D3 ns;
			if (RaySphere(a, radius, origin, dir, double.PositiveInfinity, out ts, out ns) && ts < best)
			{
				best = ts;
				bestNormal = ns;
			}
			if (RaySphere(b, radius, origin, dir, double.PositiveInfinity, out ts, out ns) && ts < best)
			{
				best = ts;
				bestNormal = ns;
			}
			if (double.IsInfinity(best) || best > maxDistance)
				return false;
			distance = best;
			normal = bestNormal;
			return true;
		}

		static double PointSegmentDistanceSqr(D3 p, D3 a, D3 b)
		{
			D3 ab = b - a;
			double len2 = ab.SqrMagnitude;
			double t = len2 > 1e-300 ? Math.Max(0, Math.Min(1, D3.Dot(p - a, ab) / len2)) : 0;
			return (p - (a + ab * t)).SqrMagnitude;
		}
	}
}
