using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// When enabled, blinks the renderers of this object and its children on and off for a while,
/// leaves them as they were, then raises OnEnd.
/// </summary>
public class VisibilityToggler : MonoBehaviour
{
	public float duration = 1.5f;		// seconds of blinking
	public float interval = 0.1f;		// seconds each on or off phase lasts

	public Action OnEnd;

	Renderer[] renderers;
	bool[] initialStates;

	void OnEnable()
	{
		renderers = GetComponentsInChildren<Renderer>(true);
		initialStates = new bool[renderers.Length];
		for (int i = 0; i < renderers.Length; i++)
		{
			initialStates[i] = renderers[i].enabled;
		}

		StartCoroutine(Toggle());
	}

	void OnDisable()
	{
		StopAllCoroutines();
		Restore();
	}

	IEnumerator Toggle()
	{
		// Unscaled time, so the blinking also runs while the game is paused.
		float t = 0f;
		float phase = 0f;
		bool visible = true;

		while (t < duration)
		{
			yield return null;
			t += Time.unscaledDeltaTime;
			phase += Time.unscaledDeltaTime;

			if (phase >= interval)
			{
				phase = 0f;
				visible = !visible;
				for (int i = 0; i < renderers.Length; i++)
				{
					if (renderers[i] != null)
					{
						renderers[i].enabled = visible && initialStates[i];
					}
				}
			}
		}

		Restore();

		if (OnEnd != null)
		{
			OnEnd();
		}
	}

	void Restore()
	{
		if (renderers == null)
		{
			return;
		}
		for (int i = 0; i < renderers.Length; i++)
		{
			if (renderers[i] != null)
			{
				renderers[i].enabled = initialStates[i];
			}
		}
	}
}
