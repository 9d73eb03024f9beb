/*
 * Shows the mute sign exactly while GameState reports music muted. It refreshes on enable and
 * registers for the ToggleMuteMusic notification, which matches its refresh method's name, falling
 * back to this object's Image.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicMuteButton : MonoBehaviour {
	
	public Image muteSign;

	void Awake()
	{
		if( muteSign == null )
		{
			muteSign = GetComponent<Image>();
		}
		
		NotificationCenter.DefaultCenter.AddObserver(this,"ToggleMuteMusic");
	}
	
	void OnEnable()
	{
		ToggleMuteMusic();
	}
	
	void ToggleMuteMusic()
	{
		if (GameState.Instance.musicMuted)
		{
			muteSign.enabled = true;
		}
		else
		{
			muteSign.enabled = false;
		}
	}
}
