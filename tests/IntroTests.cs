using UnityEngine;
using UnityEngine.UI;
using Xunit;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class IntroTests
{
	[Fact]
	public void TheIntroPlaysToTheMenuAndOnceSeenATapSkipsIt()
	{
		using (Run run = new Run())
		{
			run.WaitForScene("Intro", 10f);
			run.WaitForScene("Menu", 20f);
			Assert.Equal(0, PlayerPrefs.GetInt("toMenuFrom", -1));
			// The first menu holds its buttons back for 12 s, then marks the intro as seen.
			run.Wait(13f);
			Assert.True(PlayerPrefs.GetBool("introPlayed", false));

			run.host.Stop();
			run.host.Start();
			run.WaitForScene("Intro", 10f);
			run.Wait(3f);
			Text skip = GameObject.Find("TapToSkip").GetComponent<Text>();
			run.host.Run("tap Screen");
			Assert.Equal("Loading...", skip.text);
			// Played to its end, the intro would reach the menu 10 s after it began.
			run.Wait(2f);
			Assert.Equal("Menu", Application.loadedLevelName);
		}
	}
}
