/*
 * Reacts to changes in the round's star count after each frame: a rise fires the pop trigger, and
 * a drop flashes the icon from red back to its original colour over 0.25 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarCountAnimator : MonoBehaviour {
	public Animator animator;
	public Image icon;
	
	/// <summary>
	/// Starts at 0, so a positive count fires pop on the first frame.
	/// </summary>
	int lastStars;
	Color originalColor;
	LTDescr tween;
	
	GameState gameState;
	
	
	void Awake () {
		gameState = Singlet<GameState>.Instance;
	}
	
	void Start () {
		if (animator == null) {
			animator = GetComponent<Animator>();
		}
		
		originalColor = icon.color;
		
	}
	
	void LateUpdate () {
		
		if (lastStars < gameState.playStats.stars) {
			animator.SetTrigger(HashIDs.pop);
			lastStars = gameState.playStats.stars;
		}	
		
		else if (lastStars > gameState.playStats.stars) {
			
			// reset the tween
			if (tween != null) {
				tween.cancel();
			} 
			
			tween = LeanTween.value(icon.gameObject, SetColor, new Color(1,0,0), originalColor, 0.25f);
			
			tween.onComplete = () => {
				SetColor(originalColor);
			};
			
			lastStars = gameState.playStats.stars;
		}
	}
	
	void SetColor (Color color)
	{
		icon.color = color;
	}
}
