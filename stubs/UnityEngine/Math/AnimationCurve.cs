// Stand-in for UnityEngine.AnimationCurve (Unity engine): a curve through time-sorted keyframes, evaluated by cubic Hermite interpolation.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationCurve
	{
		readonly List<Keyframe> m_Keys = new List<Keyframe>();

		// Before the first key and after the last one; Loop and PingPong repeat the curve, any
		// other mode holds the end value.
		public WrapMode preWrapMode = WrapMode.ClampForever;
		public WrapMode postWrapMode = WrapMode.ClampForever;

		public AnimationCurve(params Keyframe[] keys)
		{
			SetKeys(keys);
		}

		public AnimationCurve()
		{
		}

		void SetKeys(Keyframe[] keys)
		{
			m_Keys.Clear();
			if (keys == null)
				return;
			foreach (Keyframe key in keys)
				Insert(key);
		}

		// Index at which a key of this time goes, after any keys of equal time.
		int InsertionIndex(float time)
		{
			int index = m_Keys.Count;
			while (index > 0 && m_Keys[index - 1].time > time)
				index--;
			return index;
		}

		int Insert(Keyframe key)
		{
			int index = InsertionIndex(key.time);
			m_Keys.Insert(index, key);
			return index;
		}

		static float WrapTime(float time, float start, float end, WrapMode mode)
		{
			float span = end - start;
			if (span <= 0f)
				return start;
			switch (mode)
			{
				case WrapMode.Loop:
					return start + Mathf.Repeat(time - start, span);
				case WrapMode.PingPong:
					return start + Mathf.PingPong(time - start, span);
				default:
					return Mathf.Clamp(time, start, end);
			}
		}

		public float Evaluate(float time)
		{
			int count = m_Keys.Count;
			if (count == 0)
				return 0f;
			if (count == 1)
				return m_Keys[0].value;
			float start = m_Keys[0].time;
			float end = m_Keys[count - 1].time;
			if (time < start)
				time = WrapTime(time, start, end, preWrapMode);
			else if (time > end)
				time = WrapTime(time, start, end, postWrapMode);
			if (time <= start)
				return m_Keys[0].value;
			if (time >= end)
				return m_Keys[count - 1].value;

			int next = 1;
			while (next < count - 1 && m_Keys[next].time < time)
				next++;
			Keyframe k0 = m_Keys[next - 1];
			Keyframe k1 = m_Keys[next];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			// An infinite tangent makes the segment a step that holds the first key's value.
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			return (2f * s3 - 3f * s2 + 1f) * k0.value
				+ (s3 - 2f * s2 + s) * m0
				+ (-2f * s3 + 3f * s2) * k1.value
				+ (s3 - s2) * m1;
		}

		// A straight line between two keys.
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			if (timeStart == timeEnd)
				return new AnimationCurve(new Keyframe(timeStart, valueStart));
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(
				new Keyframe(timeStart, valueStart, 0f, tangent),
				new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
	}
}
