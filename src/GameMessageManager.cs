/*
 * Builds, animates and expires on-screen messages described by GameMessage. DisplayMessage creates
 * a root object with an animNode child that holds the sprite, text and prefab copy, or only
 * updates the text if the root already exists. It then either attaches an Animator or starts the
 * FadeInOut coroutine, and records the message. Each frame, Update moves object-anchored messages
 * with their target and removes those whose start time plus duration has passed in game time.
 * Removal destroys the root object, which also ends any running fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameMessageManager : Singlet<GameMessageManager>
{
	public Camera uiCamera;
	public Font defaultFont;
	public Material defaultFontMaterial;
	public List<GameMessage> messages = new List<GameMessage>();
	/// <summary>
	/// Scratch list of expired indexes, filled in ascending order by Update and cleared after each
	/// use.
	/// </summary>
	private List<int> removeIndexes = new List<int>();
	
	private int layer;
	
	void Awake()
	{
		if (defaultFont == null)
		{
			defaultFont = (Font)Resources.Load("Fonts/Subaccuz-Regular", typeof(Font));
		}
		if (defaultFontMaterial == null)
		{
			defaultFontMaterial = (Material)Resources.Load("Fonts/Subaccuz-Regular", typeof(Material));
		}

		if (uiCamera == null)
		{
			uiCamera = GameObject.FindGameObjectWithTag("UICamera").camera;
		}
		// Objects built for messages are put on the UI camera's layer, so uiCamera must be
		// resolved first.
		layer = uiCamera.gameObject.layer;
	}
	
	void Update()
	{
		int msgsCount = messages.Count;
		if (msgsCount == 0) return;
		
		float curTime = Singlet<GameState>.Instance.GetGameElapsedTime();
		
		int removeIndex = 0;
		for (int i = 0; i < msgsCount; i++)
		{
			if (messages[i].anchorPoint == GameMessageAnchor.Object)
			{
				messages[i].messageObject.transform.position = messages[i].creationAtObject.position;
			}
			
			// Example: with startTime 10 and duration 2, the message stays until game time passes
			// 12.
			if ((messages[i].startTime + messages[i].duration) < curTime)
			{
				removeIndexes.Add(i);
				removeIndex++;
			}
		}
		
		if(removeIndex > 0)
		{
			// Indexes are removed from highest to lowest so the earlier ones stay valid; expired
			// indexes 1 and 3 remove 3 first, then 1.
			for(int i = removeIndex - 1; i >= 0; i--)
			{
				RemoveMessage(removeIndexes[i]);
			}
			removeIndexes.Clear();
		}
	}
	
	public void DisplayMessage(GameMessage message)
	{
		// A message that is already shown keeps its objects; only its text is refreshed below,
		// through the TextMesh under the animNode child.
		if (message.messageObject == null)
		{
			GameObject msgRoot = new GameObject("onScreenMessages");
			message.messageObject = msgRoot;
			msgRoot.layer = layer;
			Transform rootTransform = msgRoot.transform;
			
			if (message.creationAt == GameMessageAnchor.Screen)
			{
				//Move text to where on the screen we want it.
				rootTransform.position = message.creationAtPoint;
			}
			else if (message.creationAt == GameMessageAnchor.Object)
			{
				rootTransform.position = message.creationAtObject.position;
			}
			
			GameObject animNode = new GameObject("animNode");
			Transform animTrans = animNode.transform;
			// Content goes under animNode so FadeInOut can move it as the root's first child.
			animTrans.parent = rootTransform;
			
			// ScreenPlacement reads creationAtPoint x and y as a percent offset, with a fixed z
			// offset of 7.
			if(message.creationAt == GameMessageAnchor.Screen || message.anchorPoint == GameMessageAnchor.Screen)
			{
				ScreenPlacement place = msgRoot.AddComponent<ScreenPlacement>();
				place.renderingCamera = uiCamera;
				place.position = message.screenPosition;
				place.offsetType = ScreenPlacementType.Percent;
				place.zOffset = 7f;
				place.offset = new Vector2(message.creationAtPoint.x, message.creationAtPoint.y);
			}
			
			if (message.spriteObject != null)
			{
				GameObject sprObj = new GameObject("spriteObject");
				sprObj.layer = layer;
				Transform sprTransform = sprObj.transform;
				sprTransform.SetParent(animTrans, false);
				SpriteRenderer spr = sprObj.AddComponent<SpriteRenderer>();
				spr.sprite = message.spriteObject;
			}
			
			if (!string.IsNullOrEmpty(message.text))
			{
				GameObject txtObj = new GameObject("textObject");
				txtObj.layer = layer;
				Transform txtTransform = txtObj.transform;
				txtTransform.SetParent(animTrans, false);
				
				TextMesh msgText = txtObj.AddComponent<TextMesh>();
				msgText.text = message.text;
				msgText.fontSize = message.textSize;
				msgText.color = message.textColor;

				msgText.characterSize = message.textCharacterSize;
				msgText.alignment = message.textAlignment;
				msgText.anchor = message.textAnchor;
				if (message.textFont != null)
				{
					msgText.font = message.textFont;
					msgText.renderer.sharedMaterial = message.textFont.material;
				}
				else
				{
					msgText.font = defaultFont;
					msgText.renderer.sharedMaterial = defaultFontMaterial;
				}
			}
			
			if (message.otherObject != null)
			{
				// Instantiate names the copy with a "(Clone)" suffix; restoring the prefab's name
				// lets FadeInOut find it with Find.
				GameObject extObj = (GameObject)Instantiate(message.otherObject);
				extObj.name = message.otherObject.name;
				extObj.layer = layer;
				Transform extTransform = extObj.transform;
				extTransform.SetParent(animTrans, false);
			}
		}
		else if (!string.IsNullOrEmpty(message.text))
		{
			TextMesh msgText = message.messageObject.transform.GetChild(0).GetComponentInChildren<TextMesh>();
			msgText.text = message.text;
		}
		
		// The Animator is added only once. Update(0) evaluates its first state so the state length
		// is known, and a positive length replaces duration. On later calls the Animator already
		// exists, so the fade branch runs instead.
		if (message.animatorController != null && message.messageObject.GetComponent<Animator>() == null)
		{
			Animator anim = message.messageObject.AddComponent<Animator>();
			anim.runtimeAnimatorController = message.animatorController;
			anim.Update(0f);
			float animLength = anim.GetCurrentAnimatorStateInfo(0).length;
			if (animLength > 0f)
			{
				message.duration = animLength;
			}
		}
		else
		{
			// A duration of 0 becomes 2 seconds here, so the fade always has a length.
			if (message.duration == 0.0f)
			{
				message.duration = 2f;
			}
			
			StartCoroutine(FadeInOut(message));	
		}
		// Each call restarts the lifetime, and the Contains check keeps a re-displayed message
		// from being listed twice.
		message.startTime = Singlet<GameState>.Instance.GetGameElapsedTime();
		
		if (!messages.Contains(message))
		{
			messages.Add(message);
		}
	}
	
	public void RemoveMessage(GameMessage message)
	{
		//remove mess object and components
		Destroy(message.messageObject);
		messages.Remove(message);
	}
	
	public void RemoveMessage(int index)
	{
		//remove mess object and components
		Destroy(messages[index].messageObject);
		messages.RemoveAt(index);
	}
	
	/// <summary>
	/// Fades the sprite, text and prefab material to the eased alpha and slides animNode from its
	/// start by moveOffset, keeping the original RGB. timer runs from 0 to 1 at 1/duration per
	/// second. With duration 2 at 60 frames per second, each frame adds about 0.0083, so the fade
	/// takes about 120 frames.
	/// </summary>
	private IEnumerator FadeInOut(GameMessage message)
	{
		if (message.duration == 0.0f)
		{
			yield break;
		}
		
		float timer = 0f;
		float factor = 1f/message.duration;
		SpriteRenderer spriteRenderer = null;
		TextMesh textMaterial = null;
		Material objectMaterial = null;
		float alphaValue = 0;
		Transform parent = message.messageObject.transform.GetChild(0);
		Vector3 startPos = parent.localPosition;
		Vector3 endPos = startPos + message.moveOffset;
		Color spriteColor = Color.black;
		Color textColor = Color.black;
		Color objectColor = Color.black;
		
		if (message.spriteObject != null)
		{
			spriteRenderer = parent.Find("spriteObject").GetComponent<SpriteRenderer>();
			if (spriteRenderer != null) spriteColor = spriteRenderer.color;
		}
		
		if (!string.IsNullOrEmpty(message.text))
		{
			textMaterial = parent.Find("textObject").GetComponent<TextMesh>();
			if (textMaterial != null) textColor = textMaterial.color;
		}
		
		if (message.otherObject != null)
		{
			objectMaterial = parent.Find(message.otherObject.name).renderer.sharedMaterial;
			if (objectMaterial != null) objectColor = objectMaterial.color;
		}
		
		while (timer < 1f) 
		{
			// Stops once RemoveMessage has destroyed the root, since a destroyed Unity object
			// compares equal to null.
			if(message.messageObject == null) yield break;
			
			timer += Time.deltaTime * factor;
			alphaValue = Mathf.Lerp(0f, 1f, Utils.Ease(timer, EaseType.OutInHex));
			
			if (spriteRenderer != null)
			{
				spriteRenderer.color = new Color(spriteColor.r, spriteColor.g, spriteColor.b, alphaValue);
			}
			
			if (textMaterial != null)
			{
				textMaterial.color = new Color(textColor.r, textColor.g, textColor.b, alphaValue);
			}
			
			if (objectMaterial != null)
			{
				objectMaterial.color = new Color(objectColor.r, objectColor.g, objectColor.b, alphaValue);
			}
			
			parent.localPosition = Vector3.Lerp(startPos, endPos, Utils.Ease(timer, EaseType.OutInCubic));
			
			yield return null;
		}
	}
}
