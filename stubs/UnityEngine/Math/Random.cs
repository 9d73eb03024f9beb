// Stand-in for UnityEngine.Random (Unity engine): the engine's seeded random number source, with ranges, points and rotations.
namespace UnityEngine
{
	public sealed class Random
	{
		static int currentSeed = System.Environment.TickCount;
		static System.Random generator = new System.Random(currentSeed);

		// 0..1, both ends included.
		public static float value
		{
			get { return (float)(generator.Next(0, 16777217) / 16777216.0); }
		}

		// min..max, both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min..max-1; min when max equals min; when max is below min, max+1..min.
		public static int Range(int min, int max)
		{
			if (max > min)
				return (int)(min + (long)(generator.NextDouble() * ((long)max - min)));
			if (max < min)
				return (int)(min - (long)(generator.NextDouble() * ((long)min - max)));
			return min;
		}

		// A point inside or on a sphere of radius 1, evenly spread.
		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
						return p;
				}
			}
		}

		// A rotation drawn evenly from all rotations.
		public static Quaternion rotation
		{
			get
			{
				double u1 = generator.NextDouble();
				double u2 = generator.NextDouble() * 2.0 * System.Math.PI;
				double u3 = generator.NextDouble() * 2.0 * System.Math.PI;
				double a = System.Math.Sqrt(1.0 - u1);
				double b = System.Math.Sqrt(u1);
				return new Quaternion(
					(float)(a * System.Math.Sin(u2)),
					(float)(a * System.Math.Cos(u2)),
					(float)(b * System.Math.Sin(u3)),
					(float)(b * System.Math.Cos(u3)));
			}
		}
	}
}
