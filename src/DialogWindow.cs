using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// One open modal dialog: a message, an optional picture and one button per result. Pressing a
/// button closes the window and hands its result to OnDialogClose and to the callback given to
/// DialogWindowManager. Built in code by DialogWindowManager.
/// </summary>
public class DialogWindow : MonoBehaviour
{
	public Text messageText;
	public Image image;
	public RectTransform buttonContainer;

	public event Action<DialogWindowResult> OnDialogClose;

	[HideInInspector]
	public string message;

	internal Action<DialogWindowResult> callback;
	private bool closed;

	private const float buttonWidth = 200f;
	private const float buttonHeight = 70f;
	private const float buttonSpacing = 20f;

	/// <summary>
	/// Fills the window. Buttons are laid out left to right in the order given.
	/// </summary>
	public void Setup(string text, List<KeyValuePair<DialogWindowResult, string>> buttons, Sprite sprite)
	{
		message = text;

		if (messageText != null)
		{
			messageText.text = text;
		}

		if (image != null)
		{
			image.sprite = sprite;
			image.gameObject.SetActive(sprite != null);
		}

		float totalWidth = buttons.Count * buttonWidth + (buttons.Count - 1) * buttonSpacing;
		float x = -totalWidth * 0.5f + buttonWidth * 0.5f;

		for (int i = 0; i < buttons.Count; i++)
		{
			Button button = CreateButton(buttons[i].Key, buttons[i].Value);
			RectTransform rt = (RectTransform)button.transform;
			rt.anchoredPosition = new Vector2(x, 0f);

			x += buttonWidth + buttonSpacing;
		}
	}

	Button CreateButton(DialogWindowResult result, string label)
	{
		GameObject buttonGo = new GameObject(result.ToString(), typeof(RectTransform));
		RectTransform rt = (RectTransform)buttonGo.transform;
		rt.SetParent(buttonContainer != null ? buttonContainer : (RectTransform)transform, false);
		rt.sizeDelta = new Vector2(buttonWidth, buttonHeight);

		buttonGo.AddComponent<Image>();
		Button button = buttonGo.AddComponent<Button>();

		GameObject labelGo = new GameObject("Text", typeof(RectTransform));
		RectTransform labelRect = (RectTransform)labelGo.transform;
		labelRect.SetParent(rt, false);
		labelRect.anchorMin = Vector2.zero;
		labelRect.anchorMax = Vector2.one;
		labelRect.sizeDelta = Vector2.zero;

		Text labelText = labelGo.AddComponent<Text>();
		labelText.font = DialogWindowManager.font;
		labelText.fontSize = 32;
		labelText.alignment = TextAnchor.MiddleCenter;
		labelText.color = Color.black;
		labelText.text = label;

		button.onClick.AddListener(() => Close(result));

		return button;
	}

	/// <summary>
	/// Closes the window with the given result, as pressing its button does. Only the first call
	/// counts.
	/// </summary>
	public void Close(DialogWindowResult result)
	{
		if (closed)
		{
			return;
		}

		closed = true;
		gameObject.SetActive(false);
		Destroy(gameObject);
		DialogWindowManager.WindowClosed(this);

		if (OnDialogClose != null)
		{
			OnDialogClose(result);
		}

		if (callback != null)
		{
			callback(result);
		}

		DialogWindowManager.OpenNextQueued();
	}

	void OnDestroy()
	{
		// Destroyed without an answer, e.g. by a scene load: nobody is told, and dialogs queued
		// behind it, whose handlers belong to the same scene, are dropped.
		if (!closed)
		{
			closed = true;
			DialogWindowManager.WindowLost(this);
		}
	}
}
