/*
 * Boots the game offline with the system language set to French, then checks that it reaches the
 * intro and that the strings come from the database in French.
 */
using PreviewLabs;
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void BootRunsOfflineToTheIntroWithTheLanguageFromTheDatabase()
	{
		Application.systemLanguage = SystemLanguage.French;
		using (Run run = new Run())
		{
			run.WaitForScene("Intro", 10f);
			Assert.Equal("fr", PlayerPrefs.GetString("systemLanguage"));
			Assert.Equal("Chargement...", GameStrings.Get("LOADING"));
			Assert.Contains(run.log, l => l.Contains("Internet is available: False"));
		}
		// Sets English back for the tests that follow.
		Application.systemLanguage = SystemLanguage.English;
	}
}
