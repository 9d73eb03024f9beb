/*
 * At start, writes the bundle build version and a dotted data version into a UI Text; the data
 * version joins the database user_version with two integers read from PlayerPrefs.
 */
using UnityEngine;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;
using UnityEngine.UI;
using System.Text;

public class AppVersionDisplay : MonoBehaviour
{
	public Text text;

	void Start()
	{
		// An unassigned field falls back to a Text on the same object; with neither, nothing is
		// shown.
		if(text == null)
		{
			text = GetComponent<Text>();	
		}

		if(text != null)
		{
			SQLite db = Singlet<GameState>.Instance.OpenDB();

			int dbVersion = db.ExecuteScalar("PRAGMA user_version");

			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(GameStrings.Get("BUILD"));
			stringBuilder.Append(": ");
			stringBuilder.AppendLine(BundleVersionInfo.BundleVersion);
			stringBuilder.Append(GameStrings.Get("DATA"));
			stringBuilder.Append(": ");
			stringBuilder.Append(dbVersion.ToString());
			stringBuilder.Append(".");
			stringBuilder.Append(PlayerPrefs.GetInt("dbUpdatesVersion"));
			stringBuilder.Append(".");
			stringBuilder.Append(PlayerPrefs.GetInt("GameParametersVersion"));

			text.text = stringBuilder.ToString();
		}
	}
}
