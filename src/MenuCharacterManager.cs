/*
 * Builds and runs the character-select carousel. Start reads the visible characters from the
 * Characters table and instantiates each under the pan gesture's transform. It pads the row with
 * blanks and lays them out around the saved selection; after a delay the selected character is
 * spawned as a separate Player object. Swipes feed velocity into MoveCharacters, which shifts
 * every slot and wraps it between minBound and maxBound; StopPanning eases the speed out, snaps
 * the nearest slot to x = 0 and respawns if that slot names another character. Unlocks arrive by
 * notification or from the menu.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Mono.Data.Sqlite;

using DarkTonic.MasterAudio;

/// <summary>
/// One carousel slot: the instantiated character or blank, and whether it is unlocked; padding
/// blanks are created with active false.
/// </summary>
[Serializable]
public class MenuCharacter{
    public Transform character;
    public bool active;

    public MenuCharacter(Transform theCharacter, bool isActive){
        character = theCharacter;
        active = isActive;
    }
}

//character set-up code
public class MenuCharacterManager : Singlet<MenuCharacterManager> {
    public List<MenuCharacter> characterList = new List<MenuCharacter>();
    public TouchScript.Gestures.Simple.SimplePanGesture panGesture;

    public int charactersOnScreen = 5;
    public float characterSpacing = 0.5f;
    public float minScreenRatio = 0.75f;
    public float characterScale = 0.17f;
    public float damping = .1f;


    public string nameSuffix = "HiRes";
    public string selectedCharacterName;
    public bool selectedCharacterActive = true;

    public CharacterInfoDisplay characterInfoBubble;

    public GameObject spotLight;

    public bool characterSpawned = false;
    private GameObject selectedCharacter;
    private int selectedCharacterIndex;

    private bool stoppingSwipe;
    /// <summary>
    /// Horizontal shift applied to every slot on each MoveCharacters call; positive values move
    /// slots toward negative x.
    /// </summary>
    private float velocity;
    /// <summary>
    /// Wrap limits set in Start to plus and minus half of slot count times spacing; e.g. 6 slots at
    /// 0.5 spacing give -1.5 and 1.5.
    /// </summary>
    private float minBound;
    private float maxBound;
    private Vector3 newPos;
    /// <summary>
    /// Distance travelled since the last click sound, summed from the absolute velocity.
    /// </summary>
    private float clickInterval;
    /// <summary>
    /// Slot that is at x = 0 or is being moved there; used to skip redundant centering and as the
    /// base for next/previous stepping.
    /// </summary>
    private Transform characterToFocus;

    public Action OnSpawn;
    public Action OnDespawn;

    private IEnumerator beginStoppingCoroutine;

    void Start(){
        if(panGesture == null){
            panGesture = GetComponent<TouchScript.Gestures.Simple.SimplePanGesture>();
        }
        SQLite sqlConnection = Singlet<GameState>.Instance.OpenDB();

        // Only visible characters are loaded, in CharacterOrder, so list positions follow that
        // order and selectedCharacterIndex refers to them.
        SqliteDataReader sqlReader = sqlConnection.ExecuteQuery("SELECT Character, CharacterActive FROM Characters WHERE CharacterVisible = 1 ORDER BY CharacterOrder");

            string characterName;
            Transform characterTransform;
            bool characterActive;
            int i = 0;
            
            selectedCharacterName = Singlet<GameState>.Instance.selectedCharacter;

            // Characters are parented to the pan gesture's object, so localPosition, which
            // ArrangeCharacters and MoveCharacters change, is relative to it.
            Transform emptyCharger = panGesture.transform;
            while (sqlReader.Read())
            {
                characterName = sqlReader.GetString(0);
				characterActive = sqlReader.GetBoolean(1);
                // The resource path is Characters/ plus the name plus nameSuffix; Unity adds a
                // clone ending to the object name, which BeginStopping cuts off and
                // GetMenuCharacter ignores by prefix matching.
                GameObject characterObj = (GameObject)Instantiate(Resources.Load("Characters/" + characterName + nameSuffix));
                characterTransform = characterObj.transform;
                characterList.Add(new MenuCharacter(characterTransform, characterActive));
                characterTransform.parent = emptyCharger;
                // Gives each character a collider centred one unit up and sized 2 x 2 x 1; the
                // kinematic, gravity-free rigidbody keeps physics from moving it.
                BoxCollider col = characterObj.AddComponent<BoxCollider>();
                col.center = new Vector3(0, 1, 0);
                col.size = new Vector3(2, 2, 1);
                Rigidbody rb = characterObj.AddComponent<Rigidbody>();
                rb.isKinematic = true;
                rb.useGravity = false;
                UICharacterButton characterBtn = characterObj.AddComponent<UICharacterButton>();

                characterBtn.character = characterTransform;
                // Starting menuIdle at a random normalized time keeps the idle loops from playing
                // in step.
                characterObj.GetComponent<Animator>().Play("menuIdle", 0, UnityEngine.Random.Range(0f, 1f));

                // If no row matches the saved name, selectedCharacterIndex keeps its previous
                // value, which is 0 on the first run.
                if (characterName == selectedCharacterName)
                {
                    selectedCharacterIndex = i;
                }
				if(characterActive){
					AddCharacterSpotlight(characterTransform);
				}

                i++;
            }
            // The template is hidden once its clones exist; each clone is switched on in
            // AddCharacterSpotlight.
            spotLight.SetActive(false);
        
        sqlReader.Close();
        sqlReader = null;

        //pad out list with blank characters
        int charactersCount = i;
        // Pads the row with inactive blanks so it is at least charactersOnScreen long; e.g. 3
        // loaded and 5 on screen add 2 blanks.
        if (charactersOnScreen > charactersCount)
        {
            for (i = 0; i < charactersOnScreen - charactersCount; i++)
            {
                characterTransform = ((GameObject)Instantiate(Resources.Load("Characters/blankCharacter"))).transform;
                characterList.Add(new MenuCharacter(characterTransform,false));
                characterTransform.parent = emptyCharger;
            }
        }
        //scale the row of characters in accordance to the characterSpacing
        float screenRatio = ScreenSpace.GetScreenRatio();
        // Narrow screens shrink spacing in proportion: ratio 0.6 against a minimum of 0.75 scales
        // 0.5 by 0.8 to 0.4. This must run before the bounds below are computed from spacing.
        if (screenRatio < minScreenRatio)
        {
            characterSpacing *= screenRatio / minScreenRatio;
        }

        // The wrap span is the list length times the spacing, so every loaded character keeps
        // its own slot on the loop.
        maxBound = characterList.Count * characterSpacing / 2;
        minBound = -maxBound;

        NotificationCenter.DefaultCenter.AddObserver(this, "OnUnlockCharacterComplete");

        // The selected character spawns 0.7 s later; OnDisable cancels this spawn if the object is
        // disabled first.
        Invoke("SpawnSelectedCharacter", .7f);
        ArrangeCharacters();

        // Subscribed once; LevelUpCharacter removes itself, so the level-up notification follows
        // only the first spawn.
        if (Singlet<GameState>.Instance.levelingUp)
        {
            OnSpawn += LevelUpCharacter;
        }
        
    }

    void OnDisable(){
        CancelInvoke();
    }

    ///Arranges the characters so that they orbit around the selected character
    public void ArrangeCharacters(){
        int index;
        int characterCount = characterList.Count;
        // With 5 on screen this is 2, so offsets from -2 to +2 stay on their own side of the
        // selection.
        int halfVisibleCount = (charactersOnScreen - 1) / 2;

        for (int i = 0; i < characterCount; i++)
        {
            index = i - selectedCharacterIndex;

            // Offsets past the visible half wrap to the other side; e.g. 7 slots, selected 1, i =
            // 6 gives 5, which becomes -2.
            if (index < -halfVisibleCount)
            {

                index += characterCount;
            }
            else if (index > halfVisibleCount)
            {
                index -= characterCount;
            }

            // x = -offset * spacing puts the selection at 0 and later list entries to its left.
            characterList[i].character.localPosition = new Vector3(-index * characterSpacing, -.157f, .5f);
            characterList[i].character.localScale = Vector3.one * characterScale;

            if (index == 0)
            {
                characterToFocus = characterList[i].character;
            }
        }
    }

    #region character spawning
    ///spawns character
    public void SpawnSelectedCharacter()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("instantiate: Characters/" + selectedCharacterName + nameSuffix);
        }
        SpawnCharacter(selectedCharacterName + nameSuffix);
    }

    ///spawn chosen character
    public void SpawnCharacter(string characterName)
    {
        // Loads by the full resource name, so callers add nameSuffix themselves, as
        // SpawnSelectedCharacter does.
        selectedCharacter = (GameObject)Instantiate(Resources.Load("Characters/" + characterName));
        
        selectedCharacter.AddComponent<CharacterMotorMenu>();
        selectedCharacter.transform.position = new Vector3(0, 0, -15);
        selectedCharacter.tag = "Player";
        
        characterSpawned = true;
        if (OnSpawn != null)
        {
            OnSpawn();
        }
    }

    /// despawn chosen character
    public void DespawnCharacter(){
        // OnDespawn fires before the object is destroyed, and also when nothing is spawned.
        if(OnDespawn != null){
            OnDespawn();
        }
        if(selectedCharacter != null){
            Destroy(selectedCharacter);
        }
    }

    #endregion

    #region panning

    public void PanCharacters(float swipeSpeed){
        velocity = swipeSpeed;
        MoveCharacters();
    }
    
    ///Once a swipe ends, goes into a coroutine so that speed dissolves gradually but ends on one specific character with no johnky motion
    public void StopPanning(){
        // A stop that is still easing is cancelled and replaced, so two coroutines do not change
        // velocity at once.
        if(stoppingSwipe){
            if(beginStoppingCoroutine != null){
                StopCoroutine(beginStoppingCoroutine);
            }
        }
        beginStoppingCoroutine = BeginStopping();
        StartCoroutine(beginStoppingCoroutine);
    }
    
    IEnumerator BeginStopping(){ 
        stoppingSwipe = true;
        string newCharacterName = selectedCharacterName;
        bool newCharacterActive = selectedCharacterActive;

        // Each frame keeps 1 - damping of the speed; with damping 0.1, a speed of 1.0 shrinks by a
        // factor of 0.9 per frame until it is 0.001 or below.
        while(Mathf.Abs(velocity) > 0.001f){
            MoveCharacters();
            velocity -= velocity * damping;
            yield return null;
        }	

        // Finds the slot nearest the centre: velocity starts at one spacing and narrows to the x
        // of any closer slot, so the next MoveCharacters subtracts exactly that x and lands the
        // slot on 0.
        velocity = characterSpacing;

        foreach(MenuCharacter menuChar in characterList){
            if(Mathf.Abs(menuChar.character.localPosition.x) < Mathf.Abs(velocity)){
                velocity = menuChar.character.localPosition.x;
            }
        }
        MoveCharacters();

        foreach (MenuCharacter menuChar in characterList) {
            Vector3 pos = menuChar.character.localPosition;
            if(pos.x.Equals(0)){
                // Cutting the object name at the last nameSuffix gives back the character name; a
                // slot whose name lacks the suffix leaves the selection as it was.
                int suffixStart = menuChar.character.name.LastIndexOf(nameSuffix);
                if(suffixStart >= 0){
                    newCharacterName = menuChar.character.name.Substring(0, suffixStart);
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("newCharacterName: " + newCharacterName);
                    }
					newCharacterActive = menuChar.active;
					characterToFocus = menuChar.character;
                }
            }
        }

        stoppingSwipe = false;
        

        // After 0.1 s the character is switched only if the centred slot names a different one.
        yield return Yielders.Get(0.1f);
        if(selectedCharacterName != newCharacterName){
            selectedCharacterName = newCharacterName;
			selectedCharacterActive = newCharacterActive;
            SwitchCharacter();
        }
    }

    private void SwitchCharacter(){
        DespawnCharacter();
        // Only unlocked characters are written to GameState; a locked selection is still spawned.
        if (selectedCharacterActive) {
           Singlet<GameState>.Instance.SetCharacter (selectedCharacterName);
        }
        SpawnSelectedCharacter();
    }

    void MoveCharacters()
    {
        foreach (MenuCharacter menuChar in characterList)
        {
            // Wraps across the loop span maxBound - minBound; e.g. with bounds of plus and minus
            // 1.5, x = -1.6 becomes 1.4.
            newPos = menuChar.character.localPosition - new Vector3(velocity, 0, 0);
            if (newPos.x < minBound)
            {
                newPos.x = maxBound - minBound + newPos.x;
            }
            else if (newPos.x > maxBound)
            {
                newPos.x = minBound - maxBound + newPos.x;
            }
            menuChar.character.localPosition = newPos;
        }
        // Tested before this step's distance is added, so one click plays for about each half
        // spacing travelled.
        if (clickInterval >= characterSpacing / 2)
        {
            MasterAudio.PlaySoundAndForget("click");
            clickInterval = 0;
        }
        clickInterval += Mathf.Abs(velocity);
    }


    #endregion

    #region center
    IEnumerator centerCharacterCoroutine;
    public void FocusOnCharacter(Transform character){
        if(centerCharacterCoroutine != null){
            StopCoroutine(centerCharacterCoroutine);
        }
        centerCharacterCoroutine = CenterCharacter(character);
        StartCoroutine(centerCharacterCoroutine);
    }

    IEnumerator CenterCharacter(Transform character){
        // Already focused: nothing moves and StopPanning is not called.
        if(characterToFocus == character){
            yield break;
        }
        float t = 0;
        Vector3 pos = character.localPosition;
        characterToFocus = character;

        while(t < 1){
            // t reaches 1 after half a second; the eased value below slows the start and end of
            // the move.
            t += Time.deltaTime * 2;
            if(t > 1){
                t = 1;
            }
            // velocity is the gap between the slot's current x and its eased target, so every slot
            // moves by the same amount and the chosen one arrives at 0.
            velocity = -(Mathf.Lerp(pos.x, 0, Utils.Ease(t, EaseType.InOut)) - character.localPosition.x);
            MoveCharacters();
            yield return null;
        }
        // Hands off to StopPanning, which snaps the nearest slot to 0 and updates the selection.
        StopPanning();

    }
    #endregion

    #region checking
    public Transform GetCharacter(string characterName){
        MenuCharacter menuChar = GetMenuCharacter(characterName);
        if (menuChar != null) {
            return menuChar.character;
        } else {
            return null;
        }
        
    }

    public MenuCharacter GetMenuCharacter(string characterName){
        foreach (MenuCharacter menuChar in characterList) {
            // Ordinal prefix match on name plus suffix, so the clone ending after the suffix does
            // not affect the match.
            if (menuChar.character.name.StartsWith(characterName + nameSuffix, System.StringComparison.Ordinal)) {
                return menuChar;
            } 
        }

        return null;
    }

    public MenuCharacter GetMenuCharacter(Transform character) {
        foreach (MenuCharacter menuChar in characterList) {
            if(menuChar.character == character) {
                return menuChar;
            } 
        }
        
        return null;
    }

    public int GetMenuCharacterIndex(Transform character) {
        for (int i = 0; i < characterList.Count; i++) {
            if (characterList[i].character == character) {
                return i;
			} 
		}
		
		return -1;
	}

    public bool IsCharacterLocked(string characterName){
        return IsCharacterLocked(GetCharacter(characterName));
    }

    public bool IsCharacterLocked(Transform character) {
        // An unknown name yields a null transform and counts as unlocked.
        if(character != null) {
            return !GetMenuCharacter (character).active;
        } else {
            return false;
        }
    }

    void OnUnlockCharacterComplete(Notification charInfo=null) {
        MenuCharacter menuChar = null;

        // A notification carries the name in data["character"]; without one, the focused slot is
        // the one unlocked.
        if(charInfo != null) { //unlocked via notification
            menuChar = GetMenuCharacter((string)(charInfo.data["character"]));
        } else { //unlocked by menu
            Transform characterTransform = characterToFocus;

            menuChar = GetMenuCharacter (characterTransform);
        }

        if(menuChar == null) {
            return;
        }

        menuChar.active = true;
        selectedCharacterActive = true;
        // Stores selectedCharacterName, not the name of the unlocked entry, and marks the current
        // selection unlocked.
        Singlet<GameState>.Instance.SetCharacter (selectedCharacterName);

        AddCharacterSpotlight(menuChar.character);
        MasterAudio.PlaySoundAndForget("fanFare",1,null,0,"fanFare1");
        characterInfoBubble.Refresh ();
        FocusOnCharacter (menuChar.character);

		string characterNameDisplay = selectedCharacterName;
		SQLite sqlConnection = Singlet<GameState>.Instance.OpenDB();
		SqliteDataReader sqlReader;
		
		// Single quotes are doubled so the name stays inside the SQL literal; if no row is found,
		// the internal name is logged instead.
		sqlReader = sqlConnection.ExecuteQuery("SELECT CharacterName FROM Characters WHERE Character = '" + (selectedCharacterName ?? "").Replace("'", "''") + "'");
			
		if(sqlReader.Read()){
			characterNameDisplay = sqlReader.GetString(0);
		}
			
		sqlReader.Close();
		sqlReader = null;
		
        Dictionary<string, string> eventParams = new Dictionary<string, string> ();
		eventParams.Add ("Character", characterNameDisplay);
		NerdFlurry.Instance.LogEvent ("Unlock_Character", eventParams);
    }
	#endregion

	#region character spotlight
	void AddCharacterSpotlight(Transform characterTransform){
		GameObject spotlightInstance = (GameObject)Instantiate(spotLight, characterTransform.position, characterTransform.rotation);
		Transform spotlightTransform = spotlightInstance.transform;
		
		// The scale is read before SetParent and set again after it, because parenting keeps world
		// scale and would change localScale under the scaled character.
		Vector3 scale = spotlightTransform.localScale;
		
		spotlightTransform.SetParent(characterTransform);
		spotlightTransform.localPosition = new Vector3(0, 0.8f, -0.4f);
		spotlightTransform.localScale = scale;
		
		spotlightInstance.SetActive(true);
	}
    #endregion

    #region stepping
    Transform GetCharacterAtIndex(int index) {
        int characterCount = characterList.Count;
        // C# % keeps the sign, so with 5 slots -1 stays -1 and is then mapped to 4, while 5
        // becomes 0.
        index = index % characterCount;
        if (Debug.isDebugBuild)
        {
            Debug.Log("Character Index : " + index);
        }
        if (index >= characterCount)
        {
            index -= characterCount;
        }
        else if (index < 0)
        {
            index = characterCount + index;
        }

        return characterList[index].character;
    }

	public void FocusOnNextCharacter() {
		// Steps from the focused slot; GetCharacterAtIndex wraps the result at either end of the
		// list.
		int nextCharacterIndex = GetMenuCharacterIndex(characterToFocus);
		FocusOnCharacter(GetCharacterAtIndex(nextCharacterIndex + 1));
    }

    public void FocusOnPreviousCharacter() {
        int prevCharacterIndex = GetMenuCharacterIndex(characterToFocus);
        FocusOnCharacter(GetCharacterAtIndex(prevCharacterIndex - 1));
    }


    #endregion

    public void HighlightCharacterInfo() {
        // Plays only when the selection is locked and a bubble is assigned.
        if(!selectedCharacterActive && characterInfoBubble != null) {
            characterInfoBubble.PlayFocusAnim();
        }
    }

    void LevelUpCharacter() {
        OnSpawn -= LevelUpCharacter;
        NotificationCenter.DefaultCenter.PostNotification(this, "LevelUpCharacter");
    }
}
