using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// Crystal that drops after Release, hurting the player only once its collider is on.
/// </summary>
public class FallingCrystalSet : MonoBehaviour
{		
	public float turnOnCrystalTime = .5f;
	public GameObject fx;
	public string soundName;
	public float soundDelay;
	public bool playSoundOnLand;
	public GameObject[] crystals;
	public Collider theCollider;
	
	[HideInInspector]
	public Transform transform;
	[HideInInspector]
	public CameraShake camShake;
	
	private GameObject theCrystal;
	
    void Awake()
	{
		if(theCollider == null)
			theCollider = collider;
		
		transform = gameObject.transform;
		// One crystal variant is chosen per instance at Awake and kept for its whole life;
		// crystals must not be empty.
		theCrystal = (GameObject)Instantiate(crystals[Random.Range(0, crystals.Length)]);
		theCrystal.transform.SetParent(transform, false);
		theCrystal.SetActive(false);
	}

	//Set collider to false in case it activated itself somehow
	void OnEnable()
	{
		Reset();
	}
	
	//Only applies to items that appear to hit the player, checks for the player and then hurts
	void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			Singlet<GameState>.Instance.playerMotor.TakeDamage(transform.root.name);
		}
	}
	
	//Recall that the set crystals fall and it should animate
	//Also calls sound delays and enables it
	public void Release()
	{
		// The sound plays either from release or from landing, after soundDelay, depending on
		// playSoundOnLand.
		if(!playSoundOnLand && !string.IsNullOrEmpty(soundName))
				Invoke("PlaySound", soundDelay
		                      );
		
		fx.SetActive(true);
		
		Invoke("ShowCrystal", turnOnCrystalTime);
	}
	
	private void ShowCrystal()
	{
		if(playSoundOnLand && !string.IsNullOrEmpty(soundName))
			Invoke("PlaySound", soundDelay);
		
		theCrystal.SetActive(true);
		
		if(camShake != null)
			camShake.Shake(0.5f, 0.05f);
		
		// The hitbox comes on slightly after the crystal appears.
		Invoke("EnableCollider", 0.05f);
	}
	
	//Turn off everything
	public void Reset()
	{
		if(theCollider != null)
			theCollider.enabled = false;
		
		theCrystal.SetActive(false);
		fx.SetActive(false);
	}
	
	//Turns on its hitbox
	public void EnableCollider()
	{
		if(theCollider != null)
			theCollider.enabled = true;
	}
	
	public void PlaySound()
	{
		// Pitch varies between 0.8 and 1.2 so repeated drops sound different.
		MasterAudio.PlaySound3DAtTransform(soundName, transform, 1, Random.Range(0.8f, 1.2f));
	}
}
