/*
 * Runs the end-of-level sequence the first time anything enters. It centres the player, clears
 * their tweens, disables stomp and dodge-down, fades the fog to zero, turns off power-ups, posts
 * OnLevelEnd and cross-fades the music to the playlist's last clip. Half a second later StopCamera
 * detaches the camera and tweens it toward its look target. CancelInvoke in OnDisable stops that
 * delayed call if the object is disabled first.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class CompleteLevelTrigger : MonoBehaviour
{
    public CameraController camController;
    public Renderer[] curvedObjectsToChange;

	/// <summary>
	/// Nothing resets this, so the sequence runs once for the object's lifetime.
	/// </summary>
	private bool triggered = false;
	private CharacterMotor playerMotor;
	
	void Start()
	{
        if (camController == null)
        {
            camController = Camera.main.transform.root.GetComponent<CameraController>();
        }
	}

    void OnDisable()
    {
        CancelInvoke();
    }
	
	void OnTriggerEnter()
	{
		if (!triggered)
		{
            Invoke("StopCamera", 0.5f);

			playerMotor = Singlet<GameState>.Instance.playerMotor;
			if (playerMotor.currentLane != (int)Lane.Center)
			{
                playerMotor.ChangeLane(Lane.Center);
			}
            playerMotor.tweenManager.Clear();

            playerMotor.state.stompEnabled = false;
			playerMotor.state.dodgeDownEnabled = false;
			if (playerMotor.state.inAir)
			{
                playerMotor.shouldDodgeWhenGrounded = true;
			}

			// Fog drops by 0.0002 each frame; for example, a density of 0.01 reaches zero after 50
			// frames.
			StartCoroutine(DecreaseFog(0f, 0.0002f));
            playerMotor.powerUpper.DeactivateAll();
			NotificationCenter.DefaultCenter.PostNotification(this, "OnLevelEnd");

			if (MasterAudio.SoundsReady)
			{
				MasterAudio.PlaySoundAndForget("BellTree");
	
				var playlist = PlaylistController.InstanceByName("MusicPlaylistController").CurrentPlaylist;
				playlist.crossFadeTime = 0.5f;
				// The clip is chosen by the name of the last entry in MusicSettings, at index
				// Count - 1.
				MasterAudio.TriggerPlaylistClip("MusicPlaylistController", playlist.MusicSettings[playlist.MusicSettings.Count - 1].clip.name);
			}
			
			if (playerMotor.state.syncMoveActive)
			{
				Singlet<GameState>.Instance.playStats.levelCompleteWithFlyer++;
			}

            Camera.main.transform.GetChild(0).renderer.enabled = false;
			triggered = true;
		}
	}

    void StopCamera()
    {
        camController.StopFollowing(false);
        camController.SetHeight(2f);
        camController.TweenLookAtTarget(0.95f);
    }
	
	private IEnumerator DecreaseFog(float density, float rate)
	{
		float currentDensity = RenderSettings.fogDensity;
		// The last step can take the density below the target, so the value is set to exactly the
		// target after the loop.
		while (currentDensity > density)
		{
			currentDensity -= rate;
			RenderSettings.fogDensity = currentDensity;
			yield return null;
		}
		RenderSettings.fogDensity = density;
	}

    /// <summary>
    /// Lerps the _QOffset vector of each renderer's shared material from its starting value toward
    /// curvature, advancing t by deltaTime / transitionDuration each frame. Because sharedMaterial
    /// is changed, every renderer using those materials changes too.
    /// </summary>
    private IEnumerator ChangeCurvature(Vector3 curvature, float transitionDuration)
    {
        float t = 0f;
        int count = curvedObjectsToChange.Length;
        string propertyName = "_QOffset";

        Material[] mats = new Material[count];
        Vector3[] origVectors = new Vector3[count];
        for (int i = 0; i < count; i++)
        {
            mats[i] = curvedObjectsToChange[i].sharedMaterial;
            origVectors[i] = mats[i].GetVector(propertyName);
        }

        while (t < 1f)
        {
            for (int i = 0; i < mats.Length; i++)
            {
                mats[i].SetVector(propertyName, Vector3.Lerp(origVectors[i], curvature, t));
            }
            t += Time.deltaTime / transitionDuration;
            yield return null;
        }
    }
}
