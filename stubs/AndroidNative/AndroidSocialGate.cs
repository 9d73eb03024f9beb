// Stand-in for AndroidSocialGate (Android Native plug-in's share sheet): keeps and prints what the game shares.
using UnityEngine.StandIn;

public static class AndroidSocialGate
{
	public static void StartShareIntent(string caption, string message, string packageNamePattern)
	{
		SocialRecord.Post("share intent (" + packageNamePattern + ") " + caption + ": " + message.Replace("\n", " "));
	}
}
