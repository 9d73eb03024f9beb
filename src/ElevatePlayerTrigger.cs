/*
 * Ends a level by lifting the camera away from the player. Entry stops the player, turns off
 * power-ups and starts the effects with emission at zero. After 0.3 s ElevatePlayer hides the
 * player and tweens a new camera target, which carries the audio listener, to finalDestination
 * over 5 s. After 8 s OnLevelComplete is posted.
 */
using UnityEngine;

public class ElevatePlayerTrigger : MonoBehaviour
{
    public GameObject elevateFX;
    public GameObject starSpreadFX;

    public ParticleSystem elevateLightFX;
    public ParticleSystem starDustFX;

    public Transform finalDestination;

    private CharacterMotor playerMotor;
	private CameraController camController;

	void Start()
	{
		camController = Camera.main.transform.root.GetComponent<CameraController>();
		elevateFX.SetActive(false);
		starSpreadFX.SetActive(false);
	}

    void OnTriggerEnter()
    {
        playerMotor = Singlet<GameState>.Instance.playerMotor;
        playerMotor.StopRunning();
        playerMotor.powerUpper.DeactivateAll();

        elevateFX.SetActive(true);
        starSpreadFX.SetActive(true);
        elevateLightFX.emissionRate = 0f;
        starDustFX.emissionRate = 0f;

        Invoke("ElevatePlayer", .3f);
        Invoke("CompleteLevel", 8f);
    }

    void ElevatePlayer()
    {
		GameObject go = new GameObject("newCameraTarget");
		Transform newCamTarget = go.transform;
		// The new target starts where the old one was, so swapping targets does not move the
		// camera.
		newCamTarget.position = camController.target.position;
		go.AddComponent<AudioListener>();

		var tweenManager = go.AddComponent<TweenManager>();

		camController.target = newCamTarget;

		playerMotor.gameObject.SetActive(false);
		Tween tween = new Tween("elevate", new Transform[] { finalDestination }, EaseType.InOut, 0, TweenTrigger.None, null, delegate
		{
			camController.StopFollowing(true);
		});
		// The constructor is given a duration of 0, so the real 5 s duration is set here before
		// the tween is added.
		tween.tweenDuration = 5f;
		tweenManager.Add(tween, true);
    }

	void CompleteLevel()
	{
        NotificationCenter.DefaultCenter.PostNotification(this, "OnLevelComplete");
	}
}
