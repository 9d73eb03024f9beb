/*
 * Serializable description of one on-screen message: where it is created and anchored, its sprite,
 * text or prefab content, text styling, movement, animator and lifetime. GameMessageManager fills
 * messageObject and startTime when it displays the message.
 */
using UnityEngine;

[System.Serializable]
public class GameMessage
{
	public GameMessageAnchor creationAt;
	public Vector3 creationAtPoint;
	public Transform creationAtObject;
	public ScreenPosition screenPosition;
	
	public GameMessageAnchor anchorPoint;
	public Sprite spriteObject;
	public TextMesh textObject;
	public GameObject otherObject;
	
	public string text;
	public int textSize = 64;
	public float textCharacterSize = 0.03f;
	public Color textColor = Color.white;
	public TextAlignment textAlignment = TextAlignment.Center;
	public TextAnchor textAnchor = TextAnchor.MiddleCenter;
	public Font textFont;
	public GameObject messageObject;
	
	public Vector3 moveOffset;
	
	public RuntimeAnimatorController animatorController;
	
	public float duration;
	[HideInInspector]
	public float startTime;
}
