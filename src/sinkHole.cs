/*
 * Hides every initiallyDisabled object each time this obstacle is enabled. When the player
 * distance trigger fires, it plays the attached animation and, if soundName is set, a 3D sound at
 * this transform.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
[RequireComponent(typeof(PlayerDistanceTrigger))]
public class SinkHole : MonoBehaviour
{
	public PlayerDistanceTrigger playerDistanceTrigger;
	public GameObject[] initiallyDisabled;//disable anything hidden within this obstacle
	public string soundName;
	
	private void Start () {
		playerDistanceTrigger.Triggered += () => PlayAnimation ();
	}
	
	private void OnEnable() {
		for(int i = 0; i < initiallyDisabled.Length; i++)
			initiallyDisabled[i].SetActive(false);
	}
	
	private void PlayAnimation() {
		animation.Play();
		
		if(!string.IsNullOrEmpty(soundName))
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform(soundName, transform, 
			                                                         1f, Random.Range(0.8f, 1.2f));
	}
}
