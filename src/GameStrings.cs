/*
 * Caches localized text in a static key-to-text map, filled from the Strings table column named by
 * the "systemLanguage" pref when the class is first used and again on each Refresh; Get returns an
 * empty string for unknown keys.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using Mono.Data.Sqlite;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class GameStrings
{
    private static Dictionary<string, string> strings;

    static GameStrings()
    {
        strings = new Dictionary<string, string>();
        Refresh();
    }

    public static void Refresh()
    {
        strings.Clear();
        SQLite sql = new SQLite(GameParameters.Instance.dbName);
        //Use the DB column that is stored with the language code key. Use "en" as default. Comes from PlayerPrefs.
        string language = PlayerPrefs.GetString("systemLanguage", "en").Replace("-", "_");
        // Only letters, digits and underscores pass because the code is spliced into the query as
        // a column name, so "pt-BR" becomes "pt_BR"; anything else falls back to "en".
        if (!Regex.IsMatch(language, "^[A-Za-z0-9_]+$"))
            language = "en";
        SqliteDataReader reader = sql.ExecuteQuery("SELECT key, " + language + " FROM Strings ORDER BY key");
        while (reader.Read())
        {
            // Literal backslash-n sequences become real line breaks, and a duplicate key makes Add
            // throw.
            strings.Add(reader.GetString(0), reader.GetString(1).Replace("\\n", Environment.NewLine));
        }

        reader.Close();
        reader = null;
    }
    public static string Get(String key)
    {
        if (strings.ContainsKey(key))
            return strings[key];
        else
            return string.Empty;
    }
}
