// Stand-in for UnityEngine.Mathf (Unity engine): single-precision math helpers, interpolation, smoothing and Perlin noise.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Only part of Unity's Mathf is defined here. Members such as Tan, Pow, Exp, Log, MoveTowards,
	/// InverseLerp, DeltaAngle and PerlinNoise are absent, so code that calls them will not build
	/// against this stub.
	/// </summary>
	public struct Mathf
	{
		public const float PI = 3.14159274f;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		/// <summary>
		/// In this stub this is always the smallest denormal float, whereas Unity uses the smallest
		/// normal float instead on platforms that flush denormals to zero.
		/// </summary>
		public static readonly float Epsilon = float.Epsilon;

		// Frame time used by the SmoothDamp overloads that take no deltaTime; the engine's Time
		// can keep it equal to Time.deltaTime.
		internal static float defaultDeltaTime = 1f / 60f;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }

		public static float Min(float a, float b) { return a < b ? a : b; }

		public static float Min(params float[] values)
		{
			int length = values.Length;
			if (length == 0)
				return 0f;
			float result = values[0];
			for (int i = 1; i < length; i++)
				if (values[i] < result)
					result = values[i];
			return result;
		}

		public static int Min(int a, int b) { return a < b ? a : b; }

		public static int Min(params int[] values)
		{
			int length = values.Length;
			if (length == 0)
				return 0;
			int result = values[0];
			for (int i = 1; i < length; i++)
				if (values[i] < result)
					result = values[i];
			return result;
		}

		public static float Max(float a, float b) { return a > b ? a : b; }

		public static float Max(params float[] values)
		{
			int length = values.Length;
			if (length == 0)
				return 0f;
			float result = values[0];
			for (int i = 1; i < length; i++)
				if (values[i] > result)
					result = values[i];
			return result;
		}

		public static int Max(int a, int b) { return a > b ? a : b; }

		public static int Max(params int[] values)
		{
			int length = values.Length;
			if (length == 0)
				return 0;
			int result = values[0];
			for (int i = 1; i < length; i++)
				if (values[i] > result)
					result = values[i];
			return result;
		}

		public static float Floor(float f) { return (float)Math.Floor(f); }
		// Halves round to the even neighbour, as System.Math.Round does.
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }

		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
				value = min;
			else if (value > max)
				value = max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
				value = min;
			else if (value > max)
				value = max;
			return value;
		}

		public static float Clamp01(float value)
		{
			if (value < 0f)
				return 0f;
			if (value > 1f)
				return 1f;
			return value;
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static float LerpUnclamped(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		// Interpolates along the shorter way round the circle.
		public static float LerpAngle(float a, float b, float t)
		{
			float delta = Repeat(b - a, 360f);
			if (delta > 180f)
				delta -= 360f;
			return a + delta * Clamp01(t);
		}

		public static float Repeat(float t, float length)
		{
			return Clamp(t - Floor(t / length) * length, 0f, length);
		}

		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Abs(t - length);
		}

		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = -2f * t * t * t + 3f * t * t;
			return to * t + from * (1f - t);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, defaultDeltaTime);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, defaultDeltaTime);
		}

		// Critically damped spring: approaches target in about smoothTime seconds without overshoot.
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float originalTarget = target;
			float maxChange = maxSpeed * smoothTime;
			change = Clamp(change, -maxChange, maxChange);
			target = current - change;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * decay;
			float result = target + (change + temp) * decay;
			// Do not overshoot the original target.
			if ((originalTarget - current > 0f) == (result > originalTarget))
			{
				result = originalTarget;
				currentVelocity = (result - originalTarget) / deltaTime;
			}
			return result;
		}

		public static bool Approximately(float a, float b)
		{
			return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), Epsilon * 8f);
		}
	}
}
