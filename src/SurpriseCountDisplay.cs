/*
 * Shows the player's remaining surprise count from GameState in whichever text component is set,
 * refreshing on enable and on each "OnPlaySurprise" notification, and hides the listed renderers
 * at zero.
 */
using UnityEngine;
using UI = UnityEngine.UI;

public class SurpriseCountDisplay : MonoBehaviour
{
	public TextMesh uiTextObject;
	public UI.Text uiText;
	public Renderer[] objectsToHide;
	
	void Awake()
	{
		// Components are looked up only when neither field was assigned in the Inspector.
		if(uiTextObject == null && uiText == null)
		{
			uiTextObject = GetComponent<TextMesh>();
			uiText = GetComponent<UI.Text>();
		}
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnPlaySurprise");
	}
	
	void OnEnable()
	{
		OnPlaySurprise();
	}
	
	void OnPlaySurprise()
	{
		if(Singlet<GameState>.IsReady())
		{
			if(uiTextObject != null)
			{
				uiTextObject.text = Singlet<GameState>.Instance.playStats.surprises.ToString();
			}
			else if(uiText != null)
			{
				uiText.text = Singlet<GameState>.Instance.playStats.surprises.ToString();
			}
			
			// Renderers are only hidden here, never re-enabled.
			if(Singlet<GameState>.Instance.playStats.surprises == 0)
			{
				foreach(Renderer go in objectsToHide)
				{
					go.enabled = false;
				}
			}
		}
	}
}
