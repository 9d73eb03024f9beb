// Stand-in for LeanTween (Dented Pixel's tweening plug-in): tweens of position, rotation, scale, colour and values that advance each frame in scaled time and call their callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only three ease curves exist here, while the plug-in has many more; Ease gives the cubic and
/// quartic ease-ins and treats any other value as linear.
/// </summary>
public enum LeanTweenType
{
	linear,
	easeInCubic,
	easeInQuart
}

public class LTDescr
{
	internal GameObject gameObject;
	internal float time;
	internal float delay;
	internal float passed;
	internal float direction = 1f;
	internal bool started;
	internal bool cancelled;
	internal bool loopPingPong;
	internal bool destroyOnComplete;
	internal LeanTweenType tweenType = LeanTweenType.linear;
	internal Action begin;
	internal Action<float> update;
	public Action onComplete;
	internal Action<object> onCompleteObject;
	internal object onCompleteParam;

	public LTDescr setEase(LeanTweenType easeType)
	{
		tweenType = easeType;
		return this;
	}

	public LTDescr setDelay(float delay)
	{
		this.delay = delay;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setOnComplete(Action<object> onComplete)
	{
		onCompleteObject = onComplete;
		return this;
	}

	public LTDescr setOnComplete(Action<object> onComplete, object onCompleteParam)
	{
		onCompleteObject = onComplete;
		this.onCompleteParam = onCompleteParam;
		return this;
	}

	/// <summary>Goes back and forth between the start and the end for ever; it never completes.</summary>
	public LTDescr setLoopPingPong()
	{
		loopPingPong = true;
		return this;
	}

	public LTDescr setDestroyOnComplete(bool doesDestroy)
	{
		destroyOnComplete = doesDestroy;
		return this;
	}

	public void cancel()
	{
		cancelled = true;
	}

	/// <summary>Advances by dt seconds; true when the tween is over and may be dropped.</summary>
	internal bool Advance(float dt)
	{
		if (cancelled)
			return true;
		if (!ReferenceEquals(gameObject, null) && gameObject == null)
			return true;
		if (delay > 0f)
		{
			delay -= dt;
			if (delay > 0f)
				return false;
			dt = -delay;
			delay = 0f;
		}
		if (!started)
		{
			started = true;
			if (begin != null)
				begin();
		}
		if (time <= 0f)
		{
			update(1f);
			return Complete();
		}
		passed += dt * direction;
		if (loopPingPong)
		{
			while (passed > time || passed < 0f)
			{
				if (passed > time)
					passed = 2f * time - passed;
				else
					passed = -passed;
				direction = -direction;
			}
			update(LeanTween.Ease(tweenType, passed / time));
			return false;
		}
		if (passed >= time)
		{
			update(1f);
			return Complete();
		}
		update(LeanTween.Ease(tweenType, passed / time));
		return false;
	}

	bool Complete()
	{
		if (onComplete != null)
			onComplete();
		if (onCompleteObject != null)
			onCompleteObject(onCompleteParam);
		if (destroyOnComplete && gameObject != null)
			UnityEngine.Object.Destroy(gameObject);
		return true;
	}
}

public class LeanTween : MonoBehaviour
{
	/// <summary>
	/// Tweens live in one growing static list driven by a single hidden object's Update, with no
	/// pool or cap, unlike the plug-in's preallocated tween slots set by init.
	/// </summary>
	static readonly List<LTDescr> tweens = new List<LTDescr>();
	static GameObject driver;

	/// <summary>Makes the hidden "~LeanTween" object whose Update drives the tweens.</summary>
	public static void init()
	{
		if (driver != null)
			return;
		tweens.Clear();
		driver = new GameObject("~LeanTween");
		DontDestroyOnLoad(driver);
		driver.AddComponent<LeanTween>();
	}

	void Update()
	{
		float dt = Time.deltaTime;
		foreach (LTDescr tween in tweens.ToArray())
		{
			if (!tweens.Contains(tween))
				continue;
			bool done;
			try
			{
				done = tween.Advance(dt);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				done = true;
			}
			if (done)
				tweens.Remove(tween);
		}
	}

	void OnDestroy()
	{
		if (driver == gameObject || driver == null)
		{
			driver = null;
			tweens.Clear();
		}
	}

	internal static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeInCubic:
				return t * t * t;
			case LeanTweenType.easeInQuart:
				return t * t * t * t;
		}
		return t;
	}

	static LTDescr Add(GameObject gameObject, float time, Action begin, Action<float> update)
	{
		init();
		LTDescr tween = new LTDescr();
		tween.gameObject = gameObject;
		tween.time = time;
		tween.begin = begin;
		tween.update = update;
		tweens.Add(tween);
		return tween;
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = t.position, r => t.position = Vector3.LerpUnclamped(from, to, r));
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = t.localPosition, r => t.localPosition = Vector3.LerpUnclamped(from, to, r));
	}

	public static LTDescr moveLocalZ(GameObject gameObject, float to, float time)
	{
		Transform t = gameObject.transform;
		float from = 0f;
		return Add(gameObject, time, () => from = t.localPosition.z, r =>
		{
			Vector3 p = t.localPosition;
			p.z = from + (to - from) * r;
			t.localPosition = p;
		});
	}

	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = t.localEulerAngles, r => t.localEulerAngles = Vector3.LerpUnclamped(from, to, r));
	}

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
	{
		Transform t = gameObject.transform;
		Vector3 from = Vector3.zero;
		return Add(gameObject, time, () => from = t.localScale, r => t.localScale = Vector3.LerpUnclamped(from, to, r));
	}

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(gameObject, time, null, r => callOnUpdate(from + (to - from) * r));
	}

	public static LTDescr value(GameObject gameObject, Action<Color> callOnUpdate, Color from, Color to, float time)
	{
		return Add(gameObject, time, null, r => callOnUpdate(Color.Lerp(from, to, r)));
	}

	/// <summary>Fades the colour of the uGUI Text on the object to the given one.</summary>
	public static LTDescr textColor(RectTransform rectTransform, Color to, float time)
	{
		UnityEngine.UI.Text text = rectTransform.GetComponent<UnityEngine.UI.Text>();
		Color from = Color.white;
		return Add(rectTransform.gameObject, time, () =>
		{
			if (text != null)
				from = text.color;
		}, r =>
		{
			if (text != null)
				text.color = Color.Lerp(from, to, r);
		});
	}

	public static bool isTweening(GameObject gameObject)
	{
		foreach (LTDescr tween in tweens)
		{
			if (tween.gameObject == gameObject && !tween.cancelled)
				return true;
		}
		return false;
	}

	public static void cancel(GameObject gameObject)
	{
		foreach (LTDescr tween in tweens)
		{
			if (tween.gameObject == gameObject)
				tween.cancel();
		}
	}
}
