/*
 * Shows one tip from the Tips table in the attached Text. It skips the tip shown last and any tip
 * above the player's completed level or character level. A count query runs first, and its filter
 * is reused for the row query. The chosen TipID is saved to lastTipID so the next run excludes it.
 */
using UnityEngine;
using System.Text;
using PreviewLabs;
using Mono.Data.Sqlite;
using UnityEngine.UI;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

/*
 * displays a random tip
 */
public class TipManager:MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		StringBuilder sb = new StringBuilder ();
		string languageCode = PlayerPrefs.GetString ("systemLanguage", "en");
		if (languageCode == "en") {
			languageCode = string.Empty;
		} else {
			// For example, es-MX becomes _es_MX, which selects the Tip_es_MX column; English reads
			// the plain Tip column.
			languageCode = "_" + languageCode.Replace ('-', '_');//es-MX
		}
		int lastTipID = PlayerPrefs.GetInt ("lastTipID", 0);

		string queryStart = "SELECT COUNT(TipID) ";
		sb.Append (queryStart);
		sb.Append (" FROM Tips").Append (" WHERE TipID != ").Append (lastTipID);
		sb.Append (" AND TipActive = 1 AND TipMinLevelID <= ").Append (GameState.Instance.highestCompletedLevelID);
		sb.Append (" AND TipMinCharLevel <= ").Append (GameState.Instance.characterLevel).Append (" ORDER BY TipMinLevelID DESC");

		SQLite db = GameState.Instance.OpenDB ();
		int count = db.ExecuteScalar (sb.ToString ());
		if (Debug.isDebugBuild) {
			Debug.Log ("Tip Count: " + count);
		}
		if (count != 0) {
			// Only the SELECT head is replaced, so the filter and order match the count. Inserts
			// at index 0 land in reverse order, giving SELECT TipID, Tip_es_MX, TipMinLevelID,
			// TipMinCharLevel FROM Tips.
			sb.Remove (0, queryStart.Length);
			sb.Insert (0, ", TipMinLevelID, TipMinCharLevel ");
			sb.Insert (0, languageCode);
			sb.Insert (0, "SELECT TipID, Tip");

			SqliteDataReader dr = db.ExecuteQuery (sb.ToString ());
			int i = 0;
			// The integer Range excludes count, so the index falls on one of the counted rows.
			int randomTipID = Random.Range (0, count);
			while (dr.Read()) {
				// An earlier rule can match before the random index is reached, and the first
				// match wins.
				if ((i == 0 && dr.GetInt32 (2) == GameState.Instance.activeLevelID) || (GameState.Instance.levelingUp && dr.GetInt32(2) == GameState.Instance.characterLevel) || i == randomTipID) {
					PlayerPrefs.SetInt ("lastTipID", dr.GetInt32 (0));
					GetComponent<Text> ().text = dr.GetString (1);
					break;					
				}
				++i;
			}
			dr.Close ();
			dr = null;

		} else {
			GetComponent<Text> ().text = string.Empty;
		}
	}
}
