/*
 * Turns pan gestures on this object into horizontal character panning. Pans move the characters by
 * the negated world x delta, except while leveling up or before the intro has played, and any pan
 * end stops panning.
 */
using UnityEngine;
using TouchScript.Gestures.Simple;

[RequireComponent (typeof (SimplePanGesture))]
public class UIPanCharacters : MonoBehaviour {

	public MenuCharacterManager characterManager;
	private SimplePanGesture panGesture;
	
	void Awake()
	{
		panGesture = GetComponent<SimplePanGesture>();
	}
	
	void OnPan(object sender, System.EventArgs e)
	{
		if (!Singlet<GameState>.Instance.levelingUp && PreviewLabs.PlayerPrefs.GetBool("introPlayed")) {
			characterManager.PanCharacters(-((SimplePanGesture)sender).WorldDeltaPosition.x);
		}
	}
	
	void OnPanEnd(object sender, System.EventArgs e)
	{
		characterManager.StopPanning();
	}
	
	void OnEnable()
	{
		panGesture.Panned += OnPan;
		panGesture.PanCompleted += OnPanEnd;
	}
	
	void OnDisable()
	{
		if (panGesture != null) {
			panGesture.Panned -= OnPan;
			panGesture.PanCompleted -= OnPanEnd;
		}
	}
}
