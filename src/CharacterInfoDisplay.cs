/*
 * Shows a name bubble for the character selected in MenuCharacterManager, filled from the
 * Characters table of the game database. A spawn from the manager calls Refresh, which hides the
 * bubble, reads the character's row, shows either a buy button or a selected panel, and schedules
 * the appear animation a second later; a despawn plays the disappear animation. The minimized flag
 * records which of those two animations ran last, and ToggleMinimize flips it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;
using Mono.Data.Sqlite;

public class CharacterInfoDisplay : MonoBehaviour
{
	public Vector2 initSize = new Vector2(230, 140);

	public MenuCharacterManager characterManager;
	public Animator anim;
	public GameObject selectedTextPanel;
	public GameObject buyCharacterButton;
	public RectTransform infoWindow;
	public Text charactername;
	public Text description;
	public Text price;
	public Image priceSymbol;
	public Sprite[] symbols;
	public GameObject[] minimizeIcons;
	public bool minimized;

	RectTransform priceRect;
	bool characterActive;
	int payType;
	int characterID;
	RectTransform bubbleRectTrans;

	Vector2 initAnchorMin;
	Vector2 initAnchorMax;

	void Awake()
	{
		if(anim == null)
		{
			anim = GetComponent<Animator>();
		}
		if(infoWindow == null)
		{
			infoWindow = GetComponent<RectTransform>();
		}

		priceRect = price.GetComponent<RectTransform>();

		bubbleRectTrans = anim.GetComponent<RectTransform>();
		initAnchorMin = bubbleRectTrans.anchorMin;
		initAnchorMax = bubbleRectTrans.anchorMax;

		foreach(var icon in minimizeIcons)
		{
			icon.SetActive(false);
		}

		NotificationCenter.DefaultCenter.AddObserver(this, "StartLevel");
	}

	void OnEnable()
	{
		characterManager.OnSpawn += HandleOnSpawn;
		characterManager.OnDespawn += HandleOnDespawn;

		// this could be true if we start without opening the menu
		if(GameObject.FindGameObjectWithTag("Player") != null) {
			HandleOnSpawn();
		}
	}

	void OnDisable()
	{
		if(characterManager != null)
		{
			characterManager.OnSpawn -= HandleOnSpawn;
			characterManager.OnDespawn -= HandleOnDespawn;
		}

		if(anim != null)
		{
			anim.SetBool(HashIDs.appear, false);
		}

		CancelInvoke();
	}

	void HandleOnSpawn()
	{
		Refresh();
	}

	public void Refresh()
	{
		if(anim.GetBool(HashIDs.appear))
		{
			anim.SetBool(HashIDs.appear, false);
		}
		bubbleRectTrans.anchorMin = initAnchorMin;
		bubbleRectTrans.anchorMax = initAnchorMax;

		// Column names carry a language suffix: "en" uses the bare names, while a stored value
		// such as "pt-BR" becomes "_pt_BR", so the query reads CharacterName_pt_BR and
		// CharacterDescription_pt_BR.
		string language = PreviewLabs.PlayerPrefs.GetString("systemLanguage", "en");
		if(language == "en")
		{
			language = String.Empty;
		}
		else
		{
			language = "_" + language.Replace('-', '_');
		}

		SQLite db = Singlet<GameState>.Instance.OpenDB();
		string characterName = characterManager.selectedCharacterName;
		if(characterName != null)
		{
			// Single quotes are doubled because the name is spliced into the SQL text as a quoted
			// literal, so O'Neil becomes O''Neil.
			characterName = characterName.Replace("'", "''");
		}
		SqliteDataReader dr = db.ExecuteQuery("SELECT CharacterID, CharacterName" + language + ", CharacterDescription"  + language + ", CharacterPrice, PaymentTypeID, CharacterActive FROM Characters WHERE Character = '" + characterName + "'");
		if(dr.Read())
		{
			characterID = dr.GetInt32(0);

			charactername.text = dr.GetString(1);

			payType = dr.GetInt32(4);
			characterActive = dr.GetBoolean(5);

			Vector2 priceAnchorMin = priceRect.anchorMin;
			Vector2 priceAnchorMax = priceRect.anchorMax;
			
			string descText = null;
			if(!dr.IsDBNull(2))
			{
				descText = dr.GetString(2);
			}
			if(String.IsNullOrEmpty(descText))
			{
				description.enabled = false;
			}
			else
			{
				description.text = descText;
				description.enabled = true;
			}

			// Only an inactive character with a nonzero payment type counts as buyable;
			// OnCharacterClick uses the same test.
			if(!characterActive && payType > 0)
			{
				if(payType == 2)
				{
					// Payment type 2 shows one decimal, so 1234.5 becomes 1,234.5; the else branch
					// shows whole numbers, so 1234 becomes 1,234. Both use invariant comma
					// grouping.
					price.text = string.Format(CultureInfo.InvariantCulture,"{0:0,0.0}", dr.GetFloat(3));
				}
				else
				{
					price.text = string.Format(CultureInfo.InvariantCulture,"{0:0,0}", dr.GetFloat(3));
				}

				selectedTextPanel.SetActive(false);
				buyCharacterButton.SetActive(true);

				// set the price symbol
				priceSymbol.sprite = symbols[payType - 1];
				// Shown after its sprite is picked from symbols, where payment type 1 maps to
				// symbols[0] and type 2 to symbols[1].
				priceSymbol.gameObject.SetActive(true);

				price.alignment = TextAnchor.MiddleLeft;
				// Pins the price's horizontal anchors to the left edge while keeping their
				// vertical values, and places the text 47 units to the right of that edge.
				priceRect.anchoredPosition = new Vector2(47, 0);
				priceRect.anchorMin = new Vector2(0, priceAnchorMin.y);
				priceRect.anchorMax = new Vector2(0, priceAnchorMax.y);

				anim.SetBool(HashIDs.appear, false);
			}
			else
			{
				selectedTextPanel.SetActive(true);
				buyCharacterButton.SetActive(false);
			}
		}
		dr.Close();
		dr = null;

		// Runs one second later; OnDisable cancels it if the object is disabled first.
		Invoke("PlayAppearAnim", 1);
	}

	public void HandleOnButtonClick()
	{
		anim.SetTrigger("resetFocus");
		Singlet<Store>.Instance.UnlockCharacter(characterID); // this will try to unlockCharacter
	}

	public void OnCharacterClick()
	{
		if(!characterActive && payType > 0) // it class must be purchasable
		{
			HandleOnButtonClick();
		}
		else
		{
			ToggleMinimize();
		}
	}

	void HandleOnDespawn()
	{
		PlayDisappearAnim();
	}
	
	public void PlayAppearAnim()
	{
		minimized = false;
		if(anim.gameObject.activeInHierarchy)
		{
			anim.SetBool(HashIDs.appear, true);
		}
	}
	
	public void PlayDisappearAnim()
	{
		minimized = true;
		if(anim.gameObject.activeInHierarchy)
		{
			anim.SetBool(HashIDs.appear, false);
		}
	}
	
	public void PlayFocusAnim()
	{
		if(!anim.GetBool(HashIDs.appear))
		{
			anim.SetBool(HashIDs.appear, true);
		}

		// The focus trigger is skipped while the base layer is already in the nameBubbleCenter
		// state, so it is not set again.
		if(!anim.GetCurrentAnimatorStateInfo(0).IsName("nameBubbleCenter"))
		{
			anim.SetTrigger(HashIDs.focus);
		}
	}

	public void ToggleMinimize()
	{
		if(minimized)
		{
			PlayAppearAnim();
		}
		else
		{
			PlayDisappearAnim();
		}
	}

	void ShowIcons(bool show)
	{
		if(characterActive)
		{
			minimizeIcons[0].SetActive(show);
		}
		else
		{
			minimizeIcons[1].SetActive(show);
		}
	}

	void StartLevel()
	{
		if(!minimized)
		{
			ToggleMinimize();
		}
	}
}
