/*
 * Drops one crystal when PlayerDistanceTrigger raises Triggered. DropCrystal plays an optional 3D
 * sound with a random factor between 0.8 and 1.2 and shows the fx, then after turnOnCrystalTime
 * ShowCrystal reveals the crystal and shakes the camera. On each enable the fx is hidden, and the
 * first active obstacle variation becomes the crystal and is hidden until then.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[RequireComponent(typeof(PlayerDistanceTrigger))]
public class CrystalFallTrigger : MonoBehaviour
{
    public GameObject fx;
    public float turnOnCrystalTime;
    public PlayerDistanceTrigger playerDistanceTrigger;
    public Obstacle obstacle;

    public string soundName;

    private GameObject crystalGo;
    private CameraShake camShake;

    void Awake()
    {
        if (playerDistanceTrigger == null)
        {
            playerDistanceTrigger = GetComponent<PlayerDistanceTrigger>();
        }

        if (obstacle == null)
        {
            obstacle = GetComponent<Obstacle>();
        }

        camShake = Camera.main.GetComponent<CameraShake>();
        playerDistanceTrigger.Triggered += delegate
            {
                DropCrystal();
            };
    }

    void DropCrystal()
    {
        if (!string.IsNullOrEmpty(soundName))
        {
            MasterAudio.PlaySound3DAtTransform(soundName, transform, 1f, Random.Range(0.8f, 1.2f));
        }
        fx.SetActive(true);
        Invoke("ShowCrystal", turnOnCrystalTime);
    }

    void ShowCrystal()
    {
        crystalGo.SetActive(true);
        camShake.Shake(0.5f, 0.05f);
    }

    void OnEnable()
    {
        fx.SetActive(false);
        // If no variation is active, crystalGo keeps whatever it held before.
        for (int i = 0; i < obstacle.variations.Count; i++)
        {
            if (obstacle.variations[i].activeSelf)
            {
                crystalGo = obstacle.variations[i];
                crystalGo.SetActive(false);
                break;
            }
        }
    }
}
