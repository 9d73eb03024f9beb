using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Opens the game's modal dialogs. Open shows a dialog at once, on top of any already open; Queue
/// waits until no dialog is open. With unique set, a dialog whose message is already showing (or
/// queued) is not opened a second time: Open then returns the one showing.
/// Button labels default to GameStrings.Get of the result's name, e.g. "CANCEL"; a dictionary gives
/// its own labels, in the order they were added.
/// </summary>
public static class DialogWindowManager
{
	private const int baseSortingOrder = 1000;

	private static readonly List<DialogWindow> openWindows = new List<DialogWindow>();
	private static readonly List<QueuedDialog> queue = new List<QueuedDialog>();
	private static Font defaultFont;

	class QueuedDialog
	{
		public string message;
		public List<KeyValuePair<DialogWindowResult, string>> buttons;
		public Sprite sprite;
		public bool unique;
		public Action<DialogWindowResult> onClose;
	}

	/// <summary>
	/// True while any dialog is showing.
	/// </summary>
	public static bool isDialogWindowOpen
	{
		get
		{
			openWindows.RemoveAll(w => w == null);
			return openWindows.Count > 0;
		}
	}

	internal static Font font
	{
		get
		{
			if (defaultFont == null)
			{
				defaultFont = (Font)Resources.Load("Fonts/Subaccuz-Regular", typeof(Font));
			}
			return defaultFont;
		}
	}

	/// <summary>
	/// A message with a single OK button.
	/// </summary>
	public static DialogWindow Open(string message)
	{
		return Open(message, new DialogWindowResult[] { DialogWindowResult.OK }, null, false, null);
	}

	public static DialogWindow Open(string message, DialogWindowResult[] buttons)
	{
		return Open(message, buttons, null, false, null);
	}

	public static DialogWindow Open(string message, DialogWindowResult[] buttons, Action<DialogWindowResult> onClose)
	{
		return Open(message, buttons, null, false, onClose);
	}

	public static DialogWindow Open(string message, DialogWindowResult[] buttons, Sprite sprite, bool unique, Action<DialogWindowResult> onClose)
	{
		return Show(message, DefaultLabels(buttons), sprite, unique, onClose);
	}

	public static DialogWindow Open(string message, Dictionary<DialogWindowResult, string> buttons, Sprite sprite, bool unique, Action<DialogWindowResult> onClose)
	{
		return Show(message, Labels(buttons), sprite, unique, onClose);
	}

	/// <summary>
	/// Opens the dialog when no other is showing, else when the last open one closes.
	/// </summary>
	public static void Queue(string message, Dictionary<DialogWindowResult, string> buttons, Sprite sprite, bool unique, Action<DialogWindowResult> onClose)
	{
		List<KeyValuePair<DialogWindowResult, string>> labels = Labels(buttons);

		if (!isDialogWindowOpen)
		{
			Show(message, labels, sprite, unique, onClose);
			return;
		}

		if (unique && (FindOpen(message) != null || queue.Exists(q => q.message == message)))
		{
			return;
		}

		QueuedDialog queued = new QueuedDialog();
		queued.message = message;
		queued.buttons = labels;
		queued.sprite = sprite;
		queued.unique = unique;
		queued.onClose = onClose;
		queue.Add(queued);
	}

	static List<KeyValuePair<DialogWindowResult, string>> DefaultLabels(DialogWindowResult[] buttons)
	{
		List<KeyValuePair<DialogWindowResult, string>> labels = new List<KeyValuePair<DialogWindowResult, string>>();

		if (buttons == null || buttons.Length == 0)
		{
			buttons = new DialogWindowResult[] { DialogWindowResult.OK };
		}

		foreach (DialogWindowResult result in buttons)
		{
			labels.Add(new KeyValuePair<DialogWindowResult, string>(result, DefaultLabel(result)));
		}

		return labels;
	}

	static List<KeyValuePair<DialogWindowResult, string>> Labels(Dictionary<DialogWindowResult, string> buttons)
	{
		if (buttons == null || buttons.Count == 0)
		{
			return DefaultLabels(null);
		}

		List<KeyValuePair<DialogWindowResult, string>> labels = new List<KeyValuePair<DialogWindowResult, string>>();

		foreach (KeyValuePair<DialogWindowResult, string> pair in buttons)
		{
			string label = string.IsNullOrEmpty(pair.Value) ? DefaultLabel(pair.Key) : pair.Value;
			labels.Add(new KeyValuePair<DialogWindowResult, string>(pair.Key, label));
		}

		return labels;
	}

	/// <summary>
	/// The localized label; the result's own name when the strings table has none.
	/// </summary>
	static string DefaultLabel(DialogWindowResult result)
	{
		string label = GameStrings.Get(result.ToString());
		return string.IsNullOrEmpty(label) ? result.ToString() : label;
	}

	static DialogWindow FindOpen(string message)
	{
		openWindows.RemoveAll(w => w == null);
		return openWindows.Find(w => w.message == message);
	}

	static DialogWindow Show(string message, List<KeyValuePair<DialogWindowResult, string>> buttons, Sprite sprite, bool unique, Action<DialogWindowResult> onClose)
	{
		if (message == null)
		{
			message = string.Empty;
		}

		if (unique)
		{
			DialogWindow showing = FindOpen(message);
			if (showing != null)
			{
				return showing;
			}
		}

		DialogWindow window = Build();
		window.callback = onClose;
		window.Setup(message, buttons, sprite);

		Canvas canvas = window.GetComponent<Canvas>();
		if (canvas != null)
		{
			canvas.sortingOrder = baseSortingOrder + openWindows.Count;
		}

		openWindows.Add(window);

		StringBuilder buttonList = new StringBuilder();
		for (int i = 0; i < buttons.Count; i++)
		{
			if (i > 0)
			{
				buttonList.Append(", ");
			}
			buttonList.Append(buttons[i].Key.ToString());
			buttonList.Append(" \"");
			buttonList.Append(buttons[i].Value);
			buttonList.Append("\"");
		}
		if (Debug.isDebugBuild) Debug.Log("[dialog] " + message + " [" + buttonList + "]");

		return window;
	}

	/// <summary>
	/// The window: a screen-space canvas, a dimmed background, a panel with the
	/// message and picture, and a row for the buttons.
	/// </summary>
	static DialogWindow Build()
	{
		GameObject root = new GameObject("DialogWindow", typeof(RectTransform));
		root.layer = 5; // UI
		root.AddComponent<Canvas>();

		RectTransform rootRect = (RectTransform)root.transform;

		Image shade = NewChild("Shade", rootRect, Vector2.zero, Vector2.one).AddComponent<Image>();
		shade.color = new Color(0f, 0f, 0f, 0.5f);

		RectTransform panel = NewChild("Panel", rootRect, new Vector2(0.15f, 0.25f), new Vector2(0.85f, 0.75f)).transform as RectTransform;
		panel.gameObject.AddComponent<Image>();

		Image picture = NewChild("Image", panel, new Vector2(0.4f, 0.6f), new Vector2(0.6f, 0.95f)).AddComponent<Image>();

		Text text = NewChild("Message", panel, new Vector2(0.05f, 0.3f), new Vector2(0.95f, 0.95f)).AddComponent<Text>();
		text.font = font;
		text.fontSize = 36;
		text.alignment = TextAnchor.MiddleCenter;
		text.color = Color.black;

		RectTransform buttons = NewChild("Buttons", panel, new Vector2(0f, 0.05f), new Vector2(1f, 0.25f)).transform as RectTransform;

		DialogWindow window = root.AddComponent<DialogWindow>();
		window.messageText = text;
		window.image = picture;
		window.buttonContainer = buttons;
		return window;
	}

	static GameObject NewChild(string name, RectTransform parent, Vector2 anchorMin, Vector2 anchorMax)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.layer = 5;
		RectTransform rt = (RectTransform)go.transform;
		rt.SetParent(parent, false);
		rt.anchorMin = anchorMin;
		rt.anchorMax = anchorMax;
		rt.sizeDelta = Vector2.zero;
		return go;
	}

	internal static void WindowClosed(DialogWindow window)
	{
		openWindows.Remove(window);
	}

	internal static void WindowLost(DialogWindow window)
	{
		openWindows.Remove(window);
		queue.Clear();
	}

	internal static void OpenNextQueued()
	{
		if (queue.Count == 0 || isDialogWindowOpen)
		{
			return;
		}

		QueuedDialog next = queue[0];
		queue.RemoveAt(0);
		Show(next.message, next.buttons, next.sprite, next.unique, next.onClose);
	}
}
