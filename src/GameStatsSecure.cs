/*
 * Keeps score and stars as obscured ints loaded from stored prefs, defaulting to 0. Save writes
 * the plain values back and flushes.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using PreviewLabs;

public class GameStatsSecure {

	public ObscuredInt score = 0;
	public ObscuredInt stars = 0;

	/// <summary>
	/// Loads the stored values immediately, so a new instance reflects what was last saved.
	/// </summary>
	public GameStatsSecure ()
	{
		Refresh ();
	}

	public void RefreshStars ()
	{
		stars = (ObscuredInt) PlayerPrefs.GetInt ("stars", 0);
	}

	public void RefreshScore ()
	{
		score = (ObscuredInt) PlayerPrefs.GetInt ("score", 0);
	}

	public void Refresh ()
	{
		RefreshStars ();
		RefreshScore ();
	}

	public void Save ()
	{
		PlayerPrefs.SetInt ("stars", stars.GetDecrypted ());
		PlayerPrefs.SetInt ("score", score.GetDecrypted ());
		// Flushes so both values are written together.
		PlayerPrefs.Flush ();
	}
}
