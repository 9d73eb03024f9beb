/*
 * Fills a UI Dropdown with the active languages from the SQLite Languages table, each shown with a
 * flag sprite, and preselects the saved "systemLanguage". When the value changes, the handler only
 * records the chosen index; Update opens a yes/no dialog on a later frame and clears the record.
 * Yes saves the new code and resets the game, while No puts the previous selection back with the
 * listeners detached, so that restore is not recorded as a new change. UILanguageItem simply holds
 * a code, a language name and a Toggle.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent( typeof( Dropdown ) )]
public class LanguageDropdown : MonoBehaviour
{
	Dropdown dropdown;
    /// <summary>
    /// Index of the saved language among the options, 0 if its code is not among the active ones;
    /// it is assigned only in Populate.
    /// </summary>
    int currentIndex = 0;

	List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
	List<string> languageCodes = new List<string>();
    /// <summary>
    /// -1 means no change is waiting for Update.
    /// </summary>
    int selectedIndex = -1;   

	void Start ()
	{
		dropdown = GetComponent<Dropdown>();
		if (dropdown != null)
		{
			Populate();
		}
	}
	
	void Update()
	{
		if(selectedIndex != -1)
		{
			// The dialog and the saved preference both use the language code, not its display
			// name.
			SetLanguage(languageCodes[selectedIndex]);
			selectedIndex = -1;
		}
	}

	private void Populate()
	{
        string currentLanguage = PreviewLabs.PlayerPrefs.GetString("systemLanguage", "en");
        Sprite[] flags = Resources.LoadAll<Sprite>("UI/flags");
        SQLite sqlite = Singlet<GameState>.Instance.OpenDB();
        Mono.Data.Sqlite.SqliteDataReader reader = sqlite.ExecuteQuery("SELECT Code, Language FROM Languages WHERE Active = 1");
        int i = 0;
		while (reader.Read())
		{
			string code = reader.GetString(0);
			string language = reader.GetString(1);
            Dropdown.OptionData option = new Dropdown.OptionData(FormatForDropdown(language), GetSpriteByName(flags, code));
			options.Add(option);
			languageCodes.Add(code);
           
            // Exact match of the saved code against each row's code.
            if(currentLanguage == code)
            {
                currentIndex = i;
            }

            ++i;
		}

		reader.Close();
		reader = null;
        // The value is set after the options are added, which it indexes, and before the listener
        // is attached, so no change event fires while filling.
		dropdown.AddOptions(options);
        dropdown.value = currentIndex;
        dropdown.onValueChanged.AddListener(OnValueChangedHandler);
	}

	private Sprite GetSpriteByName(Sprite[] sprites, string spriteName)
	{
		// A code with a suffix uses the part before the first hyphen, so "pt-BR" looks for a
		// sprite named "pt"; with no match the option has no image.
		if (spriteName.Contains("-"))
		{
			spriteName = spriteName.Substring(0, spriteName.IndexOf('-'));
		}

		for (int i = 0; i < sprites.Length; i++)
		{
			if (sprites[i].name == spriteName)
			{
				return sprites[i];
			}
		}

		return null;
	}

	public void OnValueChangedHandler(int index)
	{
        // Choosing the already saved language does nothing.
        if(currentIndex != index)
        {
        	selectedIndex = index;
        } 
    }

	public void SetLanguage(string language = "")
	{
		DialogWindowManager.Open(string.Format("Switch to {0}?", language), new DialogWindowResult[] {DialogWindowResult.YES, DialogWindowResult.NO}, null, false, (DialogWindowResult r) =>
		{
			if(r == DialogWindowResult.YES)
			{
				if(Debug.isDebugBuild)
				{
					Debug.Log("Setting Debug language to: " + language);
				}
				PreviewLabs.PlayerPrefs.SetString("systemLanguage", language);
				Singlet<GameState>.Instance.ResetGame();
			}
            else
            {
                // Every listener is removed while the value is restored, so setting it from code
                // does not call OnValueChangedHandler and record a new change.
                dropdown.onValueChanged.RemoveAllListeners();
                dropdown.value = currentIndex;
                dropdown.RefreshShownValue();
                dropdown.onValueChanged.AddListener(OnValueChangedHandler);
            }
		});
	}

	/// <summary>
	/// Puts a space before a capital that follows a lowercase letter or other non-space:
	/// "BrazilianPortuguese" becomes "Brazilian Portuguese". A run of capitals stays joined, so
	/// "USEnglish" is unchanged, unless preserveAcronyms is set, which breaks before the last
	/// capital of a run followed by lowercase, giving "US English".
	/// </summary>
	public string FormatForDropdown(string text, bool preserveAcronyms = false)
	{
		if(string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}

		// Capacity of twice the input length covers a space before every character.
		var newText = new StringBuilder(text.Length * 2);
		newText.Append(text[0]);
		for(int i = 1; i < text.Length; i++)
		{
			if(char.IsUpper(text[i]))
			{
				// && binds tighter than ||, so the two lines are separate alternatives, and the
				// second applies only when preserveAcronyms is set.
				if(text[i - 1] != ' ' && !char.IsUpper(text[i - 1]) ||
					preserveAcronyms && char.IsUpper(text[i - 1]) &&
					i < text.Length - 1 && !char.IsUpper(text[i + 1]))
				{
					newText.Append(' ');
				}
			}

			newText.Append(text[i]);
		}

		return newText.ToString();
	}
}
public class UILanguageItem 
{
	public string code;
	public string language;
	public Toggle toggleItem;
}
