/*
 * Subscribes to the camera mask's end event when StartLevel arrives; when the mask ends, it shows
 * the screen cover and tweens each text object's color to color over time after delay.
 */
using UnityEngine;

public class LoadingTextAnimator : MonoBehaviour {

    public float time;
    public float delay;
    public RectTransform[] textObjs;
    public GameObject screenCover;

    public UICameraMask camMask;
    public Color color = Color.white;

    void Awake()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "StartLevel");
    }

    void StartLevel()
    {
        if (camMask != null)
        {
            camMask.OnEnd += OnMaskEnd;
        }
    }

    void OnMaskEnd()
    {
        screenCover.SetActive(true);
        foreach (RectTransform r in textObjs)
        {
            LeanTween.textColor(r, color, time).setDelay(delay);
        }
    }
}
