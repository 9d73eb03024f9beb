/*
 * Shakes its own transform by jittering local position and rotation each frame, with intensity
 * falling by a fixed step per frame until StopShake zeroes it.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {
    protected new Transform transform;

    #region Shake
    public bool shaking;
    public float shakeDecay;
    public float shakeIntensity;
    #endregion Shake

    void Awake()
    {
        transform = gameObject.transform;
    }

    void Update()
    {
        if (shaking)
        {
            if (shakeIntensity > 0)
            {
                // The offset radius is a tenth of the intensity and the rotation is up to
                // intensity degrees; 0.3 with decay 0.03 lasts about ten frames, so frame rate
                // sets the duration.
                transform.localPosition = Random.insideUnitSphere * shakeIntensity * 0.1f;
                transform.localEulerAngles = Random.insideUnitSphere * shakeIntensity;
                shakeIntensity -= shakeDecay;
            }
            else
            {
                StopShake();
            }
        }
    }

    public void Shake(float intensity = 0.3f, float decay = 0.03f)
    {
        shakeIntensity = intensity;
        shakeDecay = decay;
        shaking = true;
    }

    public void StopShake()
    {
        shaking = false;
        shakeDecay = 0;
        shakeIntensity = 0;
    }
}
