/*
 * Jitters a RectTransform's offsets and rotation by a random amount each frame. The amplitude
 * drops by a fixed decay per frame, and when it reaches zero the element snaps back to rest. Shake
 * and DoShake save the rest pose only when not already shaking, so restarting mid-shake keeps the
 * true rest pose.
 */
using UnityEngine;

public class UIShake : MonoBehaviour
{
	public bool shaking = false;
	public float shakeIntensity = 0.0f;
	public float shakeDecay = 0.0f;
	public RectTransform rectTrans;
	
	private Vector2 originalOffsetMin;
	private Vector2 originalOffsetMax;
	private Vector3 originalRotation; 
	private Vector2 offset;
	private float intensity;
	
	public bool position = true;
	public bool rotation = true;
	
	void Awake()
	{
		if (rectTrans == null)
		{
			rectTrans = GetComponent<RectTransform>();
		}
	}
	
	void Update()
	{
		if (shaking)
		{
			if (intensity > 0)
			{
				offset = new Vector2(Random.Range(-intensity, intensity), Random.Range(-intensity, intensity));
				
				if (position)
				{
					rectTrans.offsetMin = originalOffsetMin + offset;
					// offsetMin moves by +offset and offsetMax by -offset, so opposite edges move
					// against each other. For example, offset (2, 1) pulls the left and right
					// edges 2 inward and the bottom and top 1 inward.
					rectTrans.offsetMax = originalOffsetMax - offset;
				}
				if (rotation)
				{
					rectTrans.localEulerAngles = originalRotation + new Vector3(offset.x, offset.y);
				}
				// Decay is applied per frame, not per second. For example, intensity 5 with decay
				// 0.5 shakes for 10 frames.
				intensity -= shakeDecay;
			}
			else
			{
				StopShake();
			}
		}
	}
	
	public void Shake()
	{
		if (!shaking)
		{
			originalOffsetMin = rectTrans.offsetMin;
			originalOffsetMax = rectTrans.offsetMax;
			originalRotation = rectTrans.localEulerAngles;
		}
		intensity = shakeIntensity;
		shaking = true;
	}
	
	public void DoShake(float theIntensity, float decay)
	{
		if (!shaking)
		{
			originalOffsetMin = rectTrans.offsetMin;
			originalOffsetMax = rectTrans.offsetMax;
			originalRotation = rectTrans.localEulerAngles;
		}
		shakeIntensity = theIntensity;
		intensity = theIntensity;
		shakeDecay = decay;
		shaking = true;
	}
	
	public void StopShake()
	{
		shaking = false;
		shakeDecay = 0.0f;
		shakeIntensity = 0.0f;
		intensity = 0.0f;
		// The offsets and the rotation are put back to their resting values.
		rectTrans.offsetMin = originalOffsetMin;
		rectTrans.offsetMax = originalOffsetMax;
		rectTrans.localEulerAngles = originalRotation;
	}
}
