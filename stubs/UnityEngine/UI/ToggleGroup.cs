// Stand-in for UnityEngine.UI.ToggleGroup (Unity UI): of the active toggles in the group, turning one on turns the others off, and the one that is on stays on.
namespace UnityEngine.UI
{
	public class ToggleGroup : EventSystems.UIBehaviour
	{
		/// <summary>Turns off every other active toggle of the group.</summary>
		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in Object.FindObjectsOfType<Toggle>())
			{
				if (t.group == this && t != toggle)
					t.isOn = false;
			}
		}

		internal bool AnyTogglesOn()
		{
			foreach (Toggle t in Object.FindObjectsOfType<Toggle>())
			{
				if (t.group == this && t.isOn)
					return true;
			}
			return false;
		}
	}
}
