/*
 * Runs the daily prize: a tappable button that plays its entry animation three seconds after
 * Start. A tap hides the button, saves the pickup date and draws a weighted random prize.
 * DisplayItem spawns the prize model, and MoveToPlayer runs its flight on fixed waits, destroys it
 * and then calls CreditItem. CreditItem pays the prize either into a game-stats field, found by
 * reflection and filled over several frames, or into a saved preference. Opening a window, pausing
 * the game or starting a level clears the crediting flag, which ends the frame-by-frame payout
 * early.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;

using DarkTonic.MasterAudio;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class UIDailyButton : UITapButton {

	#region public vars
	public ParticleSystem fx;
	public Renderer itemRenderer;
	public Collider itemCollider;
	public SurpriseItem[] items;
	public bool crediting = false;

	public CharacterInfoDisplay characterInfoDisplay;

	public GameObject backlightFx;
	#endregion

	#region private vars
	private Animator anim;
	private SurpriseItem winningItem;
	/// <summary>
	/// Running total that CreditGameStats has paid in, kept across its frames.
	/// </summary>
	private float credited = 0;
	private GameState gameState;
	#endregion

	protected override void Awake()
	{
		base.Awake();
		
		gameState = Singlet<GameState>.Instance;
	}

	void Start()
	{
		anim = GetComponent<Animator>();
		Invoke("PlayAnim", 3f);

		// The notification names match the PauseGame and StartLevel methods below.
		NotificationCenter.DefaultCenter.AddObserver(this, "PauseGame");
		NotificationCenter.DefaultCenter.AddObserver(this, "StartLevel");
		Singlet<MenuUIManager>.Instance.OnWindowOpened += OnWindowOpenedHander;
	}

	void OnWindowOpenedHander (string obj)
	{
		StopCrediting();
	}
	
	protected override void OnTap()
	{
		if (fx == null) {
			fx = particleSystem;
		}

		fx.Emit(100);

		itemRenderer.enabled = false;
		itemCollider.enabled = false;

		if (MasterAudio.SoundsReady) {
			MasterAudio.PlaySoundAndForget("dailyPrize");
		}
		
		// Saves today's date as a short date string in the current culture's format.
		PlayerPrefs.SetString("dailyPrizeLastPickupDate", System.DateTime.Now.ToShortDateString());

		if (items.Length > 0) {
			winningItem = GetWinningItem(-1);
			// When no prize qualifies, the tap ends here, and the pickup event is not logged.
			if (winningItem == null) return;

			DisplayItem(winningItem);
		}

		NerdFlurry.Instance.LogEvent("DailyPrizePickedup", false);
	}
	
	public void PlayAnim()
	{
		anim.SetTrigger("dailyPrizeEnter");
		if (MasterAudio.SoundsReady) {
			MasterAudio.PlaySound3DAndForget("dailyPrizeAppear", transform);
		}
	}
	
	public int GetWinningIndex()
	{
		// Shuffles items in place, so the returned index refers to the new order.
		items.Shuffle();

		// increase the chance according to weight (popularity)
		var itemIndexes = new System.Collections.Generic.List<int>();
		// Each eligible item, meaning one whose activeLevel is at most the character level, is
		// added weight times. With weights 3 and 1, the odds are 3 in 4 and 1 in 4, and an item
		// with weight 0 is never chosen.
		for (int i = 0; i < items.Length; i++) {
			if (items[i].activeLevel <= Singlet<GameState>.Instance.characterLevel) {
				for (int j = 0; j < items[i].weight; j++) {
					itemIndexes.Add(i);
				}
			}
		}

		if (Debug.isDebugBuild)
			Debug.Log("itemIndexes.Count: " + itemIndexes.Count);

		if (itemIndexes.Count == 0) {
			return -1;
		}

		return itemIndexes[Random.Range(0, itemIndexes.Count)];
	}

	public SurpriseItem GetWinningItem(int idx = -1)
	{
		// A negative idx draws a new winner, while a non-negative idx picks that item directly,
		// with no level check.
		if (idx < 0) {
			idx = GetWinningIndex();
		}

		if (idx >= 0) {
			return items[idx];
		}

		return null;
	}

	void CreditItem(SurpriseItem theItem)
	{
		switch (theItem.creditType) {
		case DataStorageType.GameStat:
			if (Debug.isDebugBuild)
				Debug.Log("CREDIT GameStat");
			StartCoroutine(CreditGameStats(theItem));
			break;

		case DataStorageType.PlayerPref:
			if (Debug.isDebugBuild)
				Debug.Log("CREDIT PlayerPrefs");
			// Adds the amount to the saved integer, then posts "Update" plus the field name with
			// its first letter capitalized; for example, a field named coins posts UpdateCoins.
			PlayerPrefs.SetInt(theItem.creditField, PlayerPrefs.GetInt(theItem.creditField, 0) + (int) theItem.creditAmount);
			NotificationCenter.DefaultCenter.PostNotification(this, "Update" + CapitalizeFirstLetter(theItem.creditField));
			MasterAudio.PlaySoundAndForget("fanFare");
			break;

		case DataStorageType.Database:
			break;
		}

	}

	public void DisplayItem(SurpriseItem theItem)
	{
		GameObject temp = (GameObject) Instantiate(theItem.item,
		                                           transform.root.position + new Vector3(0, 0.5f, 0f),
		                                           Quaternion.Euler(0, 180, 0));
		SetLayerRecursively(temp, 10);
		temp.GetComponentInChildren<Animator>().SetTrigger("dailyPrizeFly");

		if (characterInfoDisplay != null && characterInfoDisplay.minimized == false) {
			characterInfoDisplay.ToggleMinimize();
		}
		StartCoroutine(MoveToPlayer(temp));
	}

	public void DisplayItem(int index)
	{
		SurpriseItem theItem = GetWinningItem(index);
		if (theItem != null) {
			DisplayItem(theItem);
		}
	}

	// Recursively set the layer on a hierarchy of GameObjects
	public void SetLayerRecursively(GameObject obj, int layer)
	{
		obj.layer = layer;
		Transform t = obj.transform;
		foreach (Transform child in t) {
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	IEnumerator CreditGameStats(SurpriseItem theItem)
	{
		crediting = true;
		MasterAudio.PlaySoundAndForget("scorePop");

		// Spreads the payout over about 120 frames: an amount of 500 gives ceil(4.17), which is 5
		// per frame.
		int creditPerFrame = Mathf.CeilToInt(theItem.creditAmount / 120f);

		// theItem.creditField must name a public field of gameStats that holds an int, since its
		// value is cast to int.
		FieldInfo creditField = gameState.gameStats.GetType().GetField(theItem.creditField);
		int currentValue = 0;
		while (crediting && credited < theItem.creditAmount) {
			currentValue = (int) creditField.GetValue(gameState.gameStats);

			if (!crediting) {
				creditField.SetValue(gameState.gameStats, currentValue + (int) (theItem.creditAmount - credited));
				break;
			}
			credited += creditPerFrame;
			// On the last step the increment is reduced by the overshoot. For 250 at 3 per frame,
			// credited reaches 252 on step 84, so that step adds 1, and the total added is exactly
			// 250.
			if (credited > theItem.creditAmount) {
				creditPerFrame -= (int) (credited - theItem.creditAmount);
			}
			creditField.SetValue(gameState.gameStats, currentValue + creditPerFrame);
			yield return null;
		}

		gameState.gameStats.Save();

		MasterAudio.StopAllOfSound("scorePop");
		crediting = false;
	}

	IEnumerator MoveToPlayer(GameObject go)
	{
		Animator itemAnimator = go.GetComponentInChildren<Animator>();
		Transform trans = go.GetComponentInChildren<Animator>().transform;

		// The item is destroyed 1.55 + 2.25 + 0.275 = 4.075 seconds after this starts, and
		// crediting follows 0.25 seconds later.
		yield return Yielders.Get(1.55f);

		if (backlightFx != null) {
			backlightFx = (GameObject) Instantiate(backlightFx, new Vector3(0, 1.3f, -10.5f), Quaternion.identity);
			backlightFx.layer = 10;
		}

		yield return Yielders.Get(2.25f);

		if (backlightFx != null) {
			Destroy(backlightFx);
		}
		
		yield return Yielders.Get(0.275f);

		anim.enabled = false;

		fx.transform.position = trans.position;
		fx.Emit(50);
		itemAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;

		Destroy(go);

		MasterAudio.PlaySoundAndForget("dailyPrize", 1f, 2);

		yield return Yielders.Get(0.25f);

		// Credits winningItem, the prize chosen in OnTap.
		CreditItem(winningItem);
	}

	public void StopCrediting()
	{
		crediting = false;
	}

	string CapitalizeFirstLetter(string str)
	{
		// Expects a non-empty string, because it takes the first character.
		return str.Substring(0, 1).ToUpper() + str.Substring(1);
	}

	void PauseGame()
	{
		StopCrediting();
	}

	void StartLevel()
	{
		StopCrediting();
	}
}
