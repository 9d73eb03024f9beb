/*
 * Builds a toggle list of the active languages read from the game database, one clone of the
 * template row per language with its flag and label, and turns on the row whose code matches the
 * saved systemLanguage preference. A toggle change is only recorded by the handler; Update picks
 * it up on the next frame and passes it to SetLanguage, which asks the player to confirm in a
 * dialog. Yes saves the new code to preferences and resets the game; No turns the toggle of the
 * language at currentIndex back on.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using Mono.Data.Sqlite;
using PreviewLabs;

/// <summary>
/// Creates a new item in a list whenever a new language is loaded
/// Handles events for switching languages
/// </summary>
public class LanguageList : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Row prototype: its parent receives the clones, child 0 must hold an Image, child 1 a Text,
    /// and the root a Toggle.
    /// </summary>
    public Transform template;

    /// <summary>
    /// Position in languages of the language that was active when the list was built; stays 0 if
    /// the saved code matches no row.
    /// </summary>
    private int currentIndex;
    private List<UILanguageItem> languages = new List<UILanguageItem>();
    /// <summary>
    /// Row waiting for confirmation, or -1 when none; set by OnValueChangedHandler and cleared by
    /// Update.
    /// </summary>
    private int selectedIndex = -1;

    #endregion

    #region MonoBehaviour Functions

    private void Start()
    {
        Populate();

        // Hidden only after Populate, because Instantiate copies the template's active state and
        // clones of an inactive template would start hidden.
        template.gameObject.SetActive(false);
    }

    private void Update()
    {
        if (selectedIndex != -1)
        {
            SetLanguage(selectedIndex);
            // Cleared at once so each selection opens the dialog only once.
            selectedIndex = -1;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Initializes the language list based on a Languages table from a loaded database
    /// </summary>
    void Populate()
    {
        // Falls back to "en" when no language has been saved.
        string currentLanguage = PreviewLabs.PlayerPrefs.GetString("systemLanguage", "en");

        Sprite[] sprites = Resources.LoadAll<Sprite>("UI/flags");
        SQLite db = Singlet<GameState>.Instance.OpenDB();
        SqliteDataReader result = db.ExecuteQuery("SELECT Code, Label FROM Languages WHERE Active = 1");
        int index = 0;

        while (result.Read())
        {
            string code = result.GetString(0);
            string label = result.GetString(1);

            Transform item = Instantiate(template, template.parent);

            item.GetChild(0).GetComponent<Image>().sprite = GetSpriteByName(sprites, code);
            item.GetChild(1).GetComponent<Text>().text = label;

            Toggle toggle = item.GetComponent<Toggle>();

            UILanguageItem newItem = new UILanguageItem();

            newItem.code = code;
            newItem.language = label;
            newItem.toggleItem = toggle;

            languages.Add(newItem);

            if(currentLanguage == code)
            {
                // The toggle is turned on before the listener is attached below, so marking the
                // initial language does not trigger a switch.
                toggle.isOn = true;
                currentIndex = index;
            }

            toggle.onValueChanged.AddListener(OnValueChangedHandler);

            // index equals the item's position in languages, which currentIndex and SetLanguage
            // rely on.
            index ++;
        }

        result.Close();
        result = null;
    }

    private Sprite GetSpriteByName(Sprite[] sprites, string spriteName)
    {
        // Only the part before the first hyphen names the flag, so "pt-BR" looks up a sprite named
        // "pt".
        if (spriteName.Contains("-"))
        {
            spriteName = spriteName.Substring(0, spriteName.IndexOf('-'));
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].name == spriteName)
                return sprites[i];
        }

        // Null when no flag matches, leaving that row without a sprite.
        return null;
    }

    /// <summary>
    /// Fires when a language is selected from the list
    /// </summary>
    public void OnValueChangedHandler(bool isOn)
    {
        // The isOn argument is ignored; the list is scanned for the first toggle that is on, and
        // picking the current row records nothing. If no toggle is on, nothing is recorded either.
        for (int i = 0; i < languages.Count; ++i)
        {
            if (languages[i].toggleItem.isOn)
            {
                if (currentIndex != i)
                {
                    selectedIndex = i;
                }

                return;
            }
        }
    }

    /// <summary>
    /// Selects a language based on the button index
    /// </summary>
    public void SetLanguage(int index)
    {
        DialogWindowManager.Open(string.Format(GameStrings.Get("LANGUAGESWITCH"), languages[index].language), new DialogWindowResult[] { DialogWindowResult.YES, DialogWindowResult.NO }, null, false, delegate (DialogWindowResult r)
        {
            if (r == DialogWindowResult.YES)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Setting language to: " + languages[index].language);
                }

                PreviewLabs.PlayerPrefs.SetString("systemLanguage", languages[index].code);

                Singlet<GameState>.Instance.ResetGame();
            }
            else
            {
                // Declining turns the previous language's toggle back on.
                languages[currentIndex].toggleItem.isOn = true;
            }
        });
    }

    public string FormatForDisplay(string text, bool preserveAcronyms = false)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;

        // Twice the length covers the worst case of a space before every character after the
        // first.
        var newText = new StringBuilder(text.Length * 2);
        newText.Append(text[0]);
        for (int i = 1; i < text.Length; i++)
        {
            // A space goes before a capital that follows a non-space lowercase character, or, with
            // preserveAcronyms, before the last capital of a run when a non-capital follows:
            // "UserIDValue" becomes "User IDValue", or "User ID Value" with preserveAcronyms.
            if (char.IsUpper(text[i]))
                if ((text[i - 1] != ' ' && !char.IsUpper(text[i - 1])) || 
                    (preserveAcronyms && char.IsUpper(text[i - 1]) && 
                     i < text.Length - 1 && !char.IsUpper(text[i + 1])))
                    newText.Append(' ');
            newText.Append(text[i]);
        }
        return newText.ToString();
    }

    #endregion
}
