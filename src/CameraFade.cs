using UnityEngine;
using System.Collections;

/// <summary>
/// Fades a full-screen plane in front of the camera by its material's alpha, e.g. to black at the
/// end of the intro.
/// </summary>
public class CameraFade : MonoBehaviour
{
	public Renderer fadePlane;		// the plane's own renderer is used when unset

	void Awake()
	{
		if (fadePlane == null)
		{
			fadePlane = GetComponent<Renderer>();
		}
	}

	/// <summary>
	/// Moves the plane's alpha from its current value to alpha over duration seconds; 1 covers the
	/// screen. A new call replaces a fade still running.
	/// </summary>
	public void FadeOut(float alpha, float duration)
	{
		StopAllCoroutines();
		StartCoroutine(Fade(alpha, duration));
	}

	IEnumerator Fade(float alpha, float duration)
	{
		fadePlane.enabled = true;
		Material mat = fadePlane.material;
		Color col = mat.color;
		float startAlpha = col.a;

		float t = 0;
		while (t < duration)
		{
			mat.color = new Color(col.r, col.g, col.b, Mathf.Lerp(startAlpha, alpha, t / duration));

			t += Time.deltaTime;

			yield return null;
		}

		mat.color = new Color(col.r, col.g, col.b, alpha);
	}
}
