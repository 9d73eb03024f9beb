// Stand-in for the controls of UnityEngine.UI (Unity UI): Button, Toggle, Slider and Dropdown keep their values and call their listeners when a value changes or the host clicks them (UnityEngine.StandIn.UIInput).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;

		/// <summary>Whether a click reaches the control: active, enabled and interactable.</summary>
		internal bool Clickable
		{
			get { return interactable && isActiveAndEnabled; }
		}

		/// <summary>What a click does.</summary>
		internal virtual void Press()
		{
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		internal override void Press()
		{
			onClick.Invoke();
		}
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool m_isOn = true;
		ToggleGroup m_group;

		/// <summary>Setting a new value calls the listeners; in a group, a toggle turned on turns the others off, and
		/// the last one on stays on.</summary>
		public bool isOn
		{
			get { return m_isOn; }
			set
			{
				if (m_isOn == value)
					return;
				m_isOn = value;
				if (m_group != null && isActiveAndEnabled && (m_isOn || !m_group.AnyTogglesOn()))
				{
					m_isOn = true;
					m_group.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(m_isOn);
			}
		}

		/// <summary>Joining a group while on turns the group's other toggles off.</summary>
		public ToggleGroup group
		{
			get { return m_group; }
			set
			{
				m_group = value;
				if (m_group != null && m_isOn && isActiveAndEnabled)
					m_group.NotifyToggleOn(this);
			}
		}

		internal override void Press()
		{
			isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		float m_value;

		/// <summary>Clamped to 0..1 (the default range).</summary>
		public float value
		{
			get { return m_value; }
			set { m_value = Mathf.Clamp01(value); }
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		[Serializable]
		public class OptionData
		{
			internal string text;
			internal Sprite image;

			public OptionData(string text, Sprite image)
			{
				this.text = text;
				this.image = image;
			}
		}

		public DropdownEvent onValueChanged = new DropdownEvent();
		public Text captionText;
		internal List<OptionData> options = new List<OptionData>();
		int m_value;

		/// <summary>The chosen option's index: ignored while there are no options, else clamped; a new value shows in the caption and calls the listeners.</summary>
		public int value
		{
			get { return m_value; }
			set
			{
				if (value == m_value || options.Count == 0)
					return;
				m_value = Mathf.Clamp(value, 0, options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(m_value);
			}
		}

		public void AddOptions(List<OptionData> options)
		{
			this.options.AddRange(options);
			RefreshShownValue();
		}

		/// <summary>Shows the chosen option's text in the caption.</summary>
		public void RefreshShownValue()
		{
			OptionData shown = m_value >= 0 && m_value < options.Count ? options[m_value] : null;
			if (captionText != null)
				captionText.text = shown != null ? shown.text ?? "" : "";
		}
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>The host's clicks on uGUI controls, as the event system would deliver them.</summary>
	public static class UIInput
	{
		/// <summary>
		/// Clicks the object: the first control on it or above it in the hierarchy that takes clicks is pressed (a Button calls
		/// onClick, a Toggle flips). False when no control took the click (none there, inactive, or not interactable).
		/// </summary>
		public static bool Click(GameObject target)
		{
			if (target == null || !target.activeInHierarchy)
				return false;
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				UI.Selectable s = t.GetComponent<UI.Selectable>();
				if (s == null)
					continue;
				if (!s.Clickable)
					return false;
				s.Press();
				return true;
			}
			return false;
		}
	}
}
