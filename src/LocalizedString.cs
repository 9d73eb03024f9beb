using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class LocalizedString : MonoBehaviour {
	public string key;
	public String fontGroup;
	public enum CaseType {None, Lower, Upper, FirstUpper, Title};
	public CaseType setCaseTo = CaseType.None;
	public bool useFontMaterial = false;
	public string[] excludeLanguages;
	private Text text;
	private TextMesh textMesh;
	private string currentFontGroup;
	public Action<String> OnTextValueSet;
	private string currentLanguage;
	/// <summary>
	/// A Text component takes priority; a TextMesh is only looked up when there is no Text.
	/// </summary>
	void Awake() {
		text = GetComponent<Text>();
		if (text == null) {
			textMesh = GetComponent<TextMesh>();
		}
	}

	void OnEnable()
	{
		//don't bother if not needed
		bool languageExcluded = false;
		string language = PlayerPrefs.GetString("systemLanguage", "en");
		// Nothing is redone when the language matches the last completed pass, so re-enabling the
		// object is cheap.
		if (!string.IsNullOrEmpty(language) && currentLanguage == language) {
			return;	//don't do anything since our excluded list hasnt changed
		}

		if(excludeLanguages != null) {
			for (int i = 0; i < excludeLanguages.Length; i ++) {
				if (excludeLanguages[i] == language) {
					languageExcluded = true;
					break;
				}
			}
		}

		//set font on label if fontGroup is initially set but does not match the one we're displaying 
		//the language font should already be cached through structure checks of the loading screens
		//once language files have been determined to be intact and those things are loaded into memory
		if (!languageExcluded && fontGroup != null && currentFontGroup != fontGroup) {
			if(text != null) {
				LanguageFont fontHash = GameFonts.Instance.Get(fontGroup);
				if(fontHash != null) {
					if (fontHash.font != null) {
						text.font = fontHash.font;
						if (useFontMaterial) {
							// The material is swapped too so that fonts with a different texture
							// can render.
							text.material = fontHash.font.material;	//must set this or fonts with different texture signatures will not show up
						}
					}
					text.fontStyle = fontHash.fontStyle;
					text.fontSize = Mathf.RoundToInt(text.fontSize * fontHash.sizeMultiplier);

					// A LetterSpacing component is added or re-enabled only when the font group
					// asks for a spacing offset.
					if(fontHash.spacingOffset != 0) {
						LetterSpacing letterSpacing = text.GetComponent<LetterSpacing>();
						if(letterSpacing == null) {
							letterSpacing = text.gameObject.AddComponent<LetterSpacing>();
						}
						else {
							letterSpacing.enabled = true;
						}
						letterSpacing.spacing = fontHash.spacingOffset;
					}
				}
				currentFontGroup = fontGroup;
			}
			else if(textMesh != null) {
				LanguageFont fontHash = GameFonts.Instance.Get(fontGroup);
				if(fontHash != null) {
					if (fontHash.font != null) {
						textMesh.font = fontHash.font;
						// The renderer's shared material is replaced so the TextMesh draws with
						// the new font's texture.
						textMesh.renderer.sharedMaterial = fontHash.font.material;
					}
					textMesh.fontStyle = fontHash.fontStyle;
					textMesh.fontSize = Mathf.RoundToInt(textMesh.fontSize * fontHash.sizeMultiplier);
				}
				currentFontGroup = fontGroup;
			}
		}
				
		//set value
		string value = null;

		if(!String.IsNullOrEmpty(key)) {
			value = GameStrings.Get(key);
		}

		// The language is recorded even when no value is found, so the text authored in the scene
		// stays and later enables return early.
		if(String.IsNullOrEmpty(value)) {
			//keep the text set in the scene view if we didnt get a value from referenced key in the database
			currentLanguage = language;
			return;
		}
			
		if(setCaseTo != CaseType.None && value != null) {
			CultureInfo cultureInfo;
			if(languageExcluded) {
				// Excluded languages keep English casing rules, since their own font is not
				// applied.
				cultureInfo = CultureInfo.GetCultureInfo("en");	//for languages that have no glyphs use english caseing
			}
			else {
				cultureInfo = CultureInfo.CurrentCulture;	//use new iOS 9.0+ method to get current culture to handle upper/lower casing groomings
			}
			TextInfo textInfo = cultureInfo.TextInfo; 

			switch(setCaseTo) {
				case CaseType.Lower:
					SetTextValue(textInfo.ToLower(value));
					break;
				case CaseType.Upper:
					SetTextValue(textInfo.ToUpper(value));
					break;
				case CaseType.FirstUpper:
					char[] chars = value.ToCharArray();
					int k = 0;
					//for languages with leading spaces, skip space chars to hit first letter
					while(chars[k] == ' ') {k++;}
					chars[k] = textInfo.ToUpper(chars[k]);
					SetTextValue(new string(chars));
					break;
				case CaseType.Title:
					SetTextValue(textInfo.ToTitleCase(value));
					break;
			}
		}
		else {
			SetTextValue(value);
		}

		// The language is recorded only after the text is set, so an interrupted pass is retried
		// on the next enable.
		currentLanguage = language;
	}

	void SetTextValue(string str) {
		if (text != null) {
			text.text = str;
		} else if (textMesh != null) {
			textMesh.text = str;
		}
		// Listeners receive the final cased string that was actually displayed.
		if (OnTextValueSet != null) {
			OnTextValueSet(str);
		}
	}

	string GetTextValue() {
		if (text != null) {
			return text.text;
		} else if (textMesh != null) {
			return textMesh.text;
		}
		return null;
	}
}
