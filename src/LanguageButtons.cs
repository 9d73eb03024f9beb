/*
 * Builds a debug-only language picker from the Languages table, with one button per row. The
 * current language's button is greyed out and disabled, and each other button asks for
 * confirmation, stores its code and reloads the first scene with persistent singletons destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageButtons : MonoBehaviour {
	public GameObject buttonTemplate;
	
	void Start () {
		// Release builds deactivate the picker, so the query below never runs there.
		if (!Debug.isDebugBuild) {
			gameObject.SetActive(false);
			return;
		}
		
		string currentLanguage = PreviewLabs.PlayerPrefs.GetString("systemLanguage");
		
		SQLite db = Singlet<GameState>.Instance.OpenDB();
		Mono.Data.Sqlite.SqliteDataReader reader = db.ExecuteQuery("SELECT Code, Language FROM Languages");
		while (reader.Read()) {
			// Declared inside the loop, so each button's listener keeps its own code.
			string languageCode = reader.GetString(0);
			
			GameObject buttonInstance = (GameObject) Instantiate(buttonTemplate);
			Text label = buttonInstance.GetComponentInChildren<Text>();
			Button button = buttonInstance.GetComponent<Button>();
			
			buttonInstance.transform.SetParent(this.transform, false);
			label.text = reader.GetString(1);
			
			if (languageCode == currentLanguage) {
				// The current language is shown greyed and cannot be clicked.
				buttonInstance.GetComponent<Image>().color =  new Color(0.75f, 0.75f, 0.75f);
				button.interactable = false;
			} else {
				if (Debug.isDebugBuild) Debug.Log("Button: " + languageCode + " - label: " + label.text);
				button.onClick.AddListener(()=> SetLanguage(languageCode));
			}
		}
		
		reader.Close();
		reader = null;
		
		// The template's own button is wired with an empty code.
		buttonTemplate.GetComponent<Button>().onClick.AddListener(()=> SetLanguage(string.Empty));
	}
	
	public void SetLanguage(string language = ""){
		DialogWindowManager.Open("Switch to " + language + "?", new DialogWindowResult[] {DialogWindowResult.YES, DialogWindowResult.NO}, delegate(DialogWindowResult r) {
			switch(r) {
			case DialogWindowResult.YES:
				if(Debug.isDebugBuild) Debug.Log("Setting Debug language to: " + language);
				
				PreviewLabs.PlayerPrefs.SetString("debugLanguage", language);
				
				// The objects of loaded singletons are destroyed, so the reload builds them again.
				if (Singlet<AdsManager>.IsReady())
					Destroy(Singlet<AdsManager>.Instance.gameObject);
				if (Singlet<UpdateManager>.IsReady())
					Destroy(Singlet<UpdateManager>.Instance.gameObject);
				if (Singlet<LoadingScreen>.IsReady())
					Destroy(Singlet<LoadingScreen>.Instance.gameObject);
				
				// Reloads scene 0 so the stored language is applied from startup.
				Application.LoadLevel(0);
				break;
			}
		});
	}
}
