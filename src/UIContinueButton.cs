/*
 * Release handler whose action depends on continueType: EndLevel exits the level, EndSurprise
 * posts a notification chosen by the surprise count, and None only plays the base release sound.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using TouchScript.Gestures;
public class UIContinueButton : UIMenuButton {

	public enum UIContinueButtonType
	{
		None,
		EndLevel,
        EndSurprise
	}

	public UIContinueButtonType continueType;  

	override protected void OnRelease() {
		base.OnRelease();
        if (continueType == UIContinueButtonType.EndLevel)
        {
            Singlet<GameState>.Instance.ExitLevel();
        }
        else if (continueType == UIContinueButtonType.EndSurprise)
        {
            // A count of zero posts OnSurpriseEnded; any other value, including a negative one,
            // posts OnPlaySurprise.
            if (Singlet<GameState>.Instance.playStats.surprises == 0)
            {
                NotificationCenter.DefaultCenter.PostNotification(this, "OnSurpriseEnded");
            }
            else
            {
                NotificationCenter.DefaultCenter.PostNotification(this, "OnPlaySurprise");
            }
        }
                
	}

}
