/*
 * Loads the font settings for the stored system language from an SQLite database into a dictionary
 * keyed by font group. Each row's font is taken from Resources or, failing that, from an asset
 * bundle that is already cached. Refresh runs LoadFonts as a coroutine; loadingFonts blocks a
 * second run, and OnLoadingComplete fires when the rows are done. Get, GetAllFonts and
 * GetAllGroups read the dictionary afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using PreviewLabs;

/// <summary>
/// Settings from one Fonts row; LoadFonts overwrites sizeMultiplier with the SizeMultiplier column.
/// </summary>
public class LanguageFont
{
	public string groupName;
	public Font font;
	public FontStyle fontStyle;
	public float sizeMultiplier = 1f;
	public int spacingOffset;
	public string language;
}

public class GameFonts : Singlet<GameFonts>
{
	public string defaultGroupName = "screen";
    public string defaultFontName = "Subaccuz-Light";

	/// <summary>
	/// Keyed by group name; Dictionary.Add throws on a duplicate, so each group must appear only
	/// once per language.
	/// </summary>
	private Dictionary<string, LanguageFont> fonts = new Dictionary<string, LanguageFont>();

    private bool loadingFonts = false;

	public System.Action OnLoadingComplete;

    public bool isLoadingFonts { get { return loadingFonts; } }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Does nothing while a load runs, so two loaders never clear and fill the same dictionary at
    /// once.
    /// </summary>
    public void Refresh()
    {
        if (!loadingFonts)
        {
            StartCoroutine(LoadFonts());
        }
    }

    IEnumerator LoadFonts()
    {
        loadingFonts = true;

		string language = PreviewLabs.PlayerPrefs.GetString("systemLanguage", "en");

	    if (Debug.isDebugBuild) Debug.Log("GameFonts - systemLanguage: " + language);

        // Cleared before the query, so lookups return null until the rows have been read again.
        fonts.Clear();

		// Doubling single quotes keeps the value inside the SQL string literal, e.g. x'y becomes
		// x''y.
		string safeLanguage = (language ?? string.Empty).Replace("'", "''");

		SQLite connection = new SQLite(GameParameters.Instance.dbName);
		// The LEFT JOIN can leave FontGroup null, which is why column 0 falls back to
		// defaultGroupName.
		var reader = connection.ExecuteQuery("SELECT FontGroup, Font, FontStyle, SizeMultiplier, SpacingOffset, LanguageCode " +
			"FROM Fonts f LEFT JOIN FontGroups fg ON f.FontGroupID = fg.FontGroupID WHERE FontActive = 1 AND LanguageCode = '" + safeLanguage + "'");

		while (reader.Read())
		{
			LanguageFont info = new LanguageFont();

			if (!reader.IsDBNull(0))
			{
				info.groupName = reader.GetString(0);
			}
			else
			{
				info.groupName = defaultGroupName;
			}

			string fontName = null;

			if (!reader.IsDBNull(1))
			{
				fontName = reader.GetString(1);
			}
			else
			{
				fontName = defaultFontName;
			}

			//load font from resources to replace temp one
			if (fontName != null)
			{
				info.font = (Font)Resources.Load("Fonts/" + fontName, typeof(Font));

				if (info.font == null)
				{
					if (Debug.isDebugBuild)
						Debug.Log("GameFonts - fontName: " + fontName);

					// Bundles are tried only when Resources has no font named "Fonts/<name>", and
					// only when the bundle info has a non-zero version.
					AssetBundleInfo bundleInfo = Singlet<UpdateManager>.Instance.GetAssetBundleInfo(fontName);

					if (bundleInfo != null && bundleInfo.version != 0)
					{
						if (Debug.isDebugBuild)
							Debug.Log("GameFonts: " + bundleInfo.url + " version: " + bundleInfo.version);

						// Only an already cached version is loaded; if it is not cached, info.font
						// stays null and nothing is downloaded here.
						bool cached = Caching.IsVersionCached(bundleInfo.url, bundleInfo.version);
						if (cached)
						{
							if (Debug.isDebugBuild)
								Debug.Log(bundleInfo.url + " version " + bundleInfo.version + " is cached.");

							using (WWW bundle = WWW.LoadFromCacheOrDownload (bundleInfo.url, bundleInfo.version))
							{
								// Yielding the WWW lets the coroutine resume on a later frame once
								// the cached bundle has loaded.
								yield return bundle;

								if (!string.IsNullOrEmpty(bundle.error))
								{
									if (Debug.isDebugBuild)
										Debug.Log (bundle.error);
									
								}
								
								AssetBundle bun = string.IsNullOrEmpty(bundle.error) ? bundle.assetBundle : null;
								
								if (bun != null)
								{
									info.font = (Font)bun.mainAsset;
									
									// Unload(false) frees the bundle but keeps its loaded assets,
									// so info.font stays usable.
									bun.Unload(false);
								}
							}
						}
					}
				}
			}

			if (!reader.IsDBNull(2))
			{
				// Enum.Parse needs a FontStyle member name such as Bold and throws on any other
				// text.
				info.fontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), reader.GetString(2));	
			}

			// Columns 3 and 4 are read without a null check, unlike the other columns.
			info.sizeMultiplier = reader.GetFloat(3);
			info.spacingOffset = reader.GetInt32(4);

			if (!reader.IsDBNull(5))
			{
				info.language = reader.GetString(5);
			}

			fonts.Add(info.groupName, info);
		}
		reader.Close();
		
		reader = null;

        loadingFonts = false;
		
		if (OnLoadingComplete != null)
			OnLoadingComplete();

    }
	
	/// <summary>
	/// The language is appended with no separator, so Get("screen", "en") looks up the key
	/// "screenen", which matches only a group actually named that way.
	/// </summary>
	public LanguageFont Get(string key, string language = null)
	{
		if (!string.IsNullOrEmpty(language))
		{
			key += language;
		}

		if (fonts.ContainsKey(key))
		{
			return fonts[key];
		}
		
		return null;
	}

    /// <summary>
    /// Returns a snapshot; Keys and Values enumerate in matching order, so index i here matches
    /// index i from GetAllGroups if no load runs between the two calls.
    /// </summary>
    public LanguageFont[] GetAllFonts()
    {
        var lf = new LanguageFont[fonts.Count];
        fonts.Values.CopyTo(lf, 0);

        return lf;
    }

    public string[] GetAllGroups()
    {
        var lf = new string[fonts.Count];
        fonts.Keys.CopyTo(lf, 0);

        return lf;
    }

}
