/*
 * Writes the character level from GameState into every level label, at Start and again, with
 * effects and a fanfare, when the LevelUpCharacterComplete notification arrives.
 */
using UnityEngine;

public class CharacterLevelDisplay : MonoBehaviour 
{
	public GameObject[] fx;
	public TextMesh[] levelText;
	
	// Use this for initialization
	void Start () 
	{
		UpdateDisplay(false);
		NotificationCenter.DefaultCenter.AddObserver(this, "LevelUpCharacterComplete");
	}

	void LevelUpCharacterComplete()
	{
		UpdateDisplay(true);
	}
	
	public void UpdateDisplay(bool playFX = false)
	{
		if(levelText.Length > 0)
		{
			if(playFX)
			{
				for(int i = 0; i < fx.Length; ++i)
				{
					if(fx[i] != null)
					{
						// The slot is overwritten with the spawned copy, so a later level-up
						// clones that copy.
						fx[i] = (GameObject)Instantiate(fx[i], transform.position, Quaternion.identity);
					}
				}

				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("fanFare");
			}

			for(int i = 0; i < levelText.Length; ++i)
			{
				levelText[i].text = Singlet<GameState>.Instance.characterLevel.ToString();
			}
		}
	}
}
