/*
 * Animates the Image on the same object by stepping through sprites at frameRate frames per second
 * of unscaled time, so it keeps playing when the time scale is 0. currentTime counts frames modulo
 * the sprite count, and a wrap is detected when it drops below its previous value; Loop continues,
 * PingPong flips direction, and other modes hold the last frame.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SpriteCarousel : MonoBehaviour
{
    public Sprite[] sprites;
    public AnimationCurve timing = AnimationCurve.Linear(0, 0, 1, 1);
    public float frameRate = 8;
    public WrapMode wrapMode;

    private Image image;
    private float previousTime;
    private float currentTime;
    private int currentSpriteIndex;
    private bool reverse;

    private void Start()
    {
        image = GetComponent<Image>();
    }

    private void Update()
    {
        int length = sprites.Length;
        if (length == 0)
        {
            return;
        }

        if (reverse)
        {
            currentSpriteIndex = (int)Mathf.Floor(Mathf.Clamp(length - currentTime, 0, length));
        }
        else
        {
            currentSpriteIndex = (int)Mathf.Floor(Mathf.Clamp(currentTime, 0, length));
        }
        image.sprite = sprites[currentSpriteIndex];

        previousTime = currentTime;
        currentTime = (currentTime + Time.unscaledDeltaTime * frameRate) % length;
        // With 4 sprites, frameRate 8 and a 0.1 s frame, time 3.5 advances to 4.3 % 4 = 0.3, which
        // counts as a wrap; the default case restores 3.5, so frame 3 stays on screen.
        if (previousTime > currentTime)
        {
            switch (wrapMode)
            {
                case WrapMode.Loop:
                    break;
                case WrapMode.PingPong:
                    reverse = !reverse;
                    break;
                default:
                    currentTime = previousTime;
                    break;
            }
        }
    }
}
