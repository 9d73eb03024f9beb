/*
 * Shows update progress on a Slider. The slider starts at zero and follows UpdateManager's
 * OnProgress events, but only if that manager is ready at Start. Without a slider, the component
 * disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateProgressDisplay : MonoBehaviour
{
	public Slider slider;

	void Start () 
	{
		if(slider == null)
		{
			slider = GetComponent <Slider> ();
		}

		if(slider == null)
		{
			enabled = false;
			return;
		}
		slider.value = 0;
		if(Singlet<UpdateManager>.IsReady ())
		{
			Singlet<UpdateManager>.Instance.OnProgress += UpdateDisplay;
		}
	}

	void UpdateDisplay (float progress)
	{
		slider.value = progress;
	}
}
