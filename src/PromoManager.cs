/*
 * Redeems promotional codes typed by the player. OnClick opens a touch keyboard, and Update polls
 * it each frame and hands the finished text to CheckPromoCode. That method normalizes and encrypts
 * the code, then looks for a matching active row in the Promos table. If the row is unused and its
 * decrypted data carries a date not yet past, it grants a reward chosen by the first data field,
 * marks the row used and shows a result dialog. Every outcome is logged through ReportToFlurry
 * with a numeric status, and the database connection is closed only on the non-expired path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Mono.Data.Sqlite;

/// <summary>
/// This class will allow for promotional codes to be used to gain prizes or unlockables in the game
/// We will rely on promo codes being the same until they are disabled and removed from the DB
/// After they have been used, they can no longer be used by the player.
/// </summary>	
public class PromoManager : Singlet<PromoManager>{	
	
	//MAKE SURE THIS VALUE MATCHES THE SERVER VALUE
	string passPhrase	= "PROMO_PASSPHRASE_PLACEHOLDER";
	//MAKE SURE THIS CHARACTER MATCHES THE SERVER VALUE
	char dataDelim = '|';
	
	/// <summary>
	/// Non-null only while an entry is pending; Update clears it once the player finishes.
	/// </summary>
	private TouchScreenKeyboard keyboard;
	
	/// <summary>
	/// Builds a keyboard so the player can enter the code
    /// </summary>
	public void OnClick () {			
		// Opens with empty starting text and no result is read here; Update picks the text up once
		// the keyboard reports done.
		keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false, false, false, false, "Promo Code");
		
		if(Debug.isDebugBuild) Debug.Log("Promo Button Clicked");		
	}
	
	/// <summary>
	/// Checks for entered promo code
	/// Gets data from keyboard
    /// </summary>
	private void Update () {
		if(keyboard != null && keyboard.done) {		
			
			string valueStr = keyboard.text;
			// Cleared before the check so the same finished entry is not processed again on the
			// next frame.
			keyboard = null;
			
			// Empty input is ignored silently, with no dialog and no report.
			if(!string.IsNullOrEmpty(valueStr)) {				
				if(Debug.isDebugBuild) Debug.Log("Promo Code Entered");
				
				CheckPromoCode(valueStr);
			}
		}
	}
	
	/// <summary>
	/// Sends promo code entered to be checked
    /// </summary>
	/// <param name="code">Promo code entered</param>
	public void CheckPromoCode(string code){
		// Trimming and upper-casing first means ' abc12 ' and 'ABC12' give the same input to the
		// encryption.
		code = code.Trim().ToUpper();
		
		//encrypt the code for checking against db
		string encrypCode = StringCipher.Encrypt(code, passPhrase);
		
		bool codeFound = false;
		string promoCode = string.Empty;
		string promoData = string.Empty;
		bool promoUsed = false;
		
		SQLite store = Singlet<GameState>.Instance.OpenDB();
		// Only active promos are scanned, one row at a time in C#; the loop stops at the first
		// match, leaving promoCode holding that encrypted code.
		SqliteDataReader sqlReader = store.ExecuteQuery("SELECT PromoCode FROM Promos WHERE PromoActive = 1");
		while(sqlReader.Read()){
			promoCode = sqlReader.GetString(0);
			if(promoCode == encrypCode){
				codeFound = true;
				break;
			}
		}
		sqlReader.Close();
		sqlReader = null;
		
		if(Debug.isDebugBuild) Debug.Log("Promo Code Found: " + codeFound);
		
		if(codeFound){
			// The second lookup matches on the encrypted code alone; single quotes are doubled to
			// keep the SQL literal valid.
			sqlReader = store.ExecuteQuery("SELECT PromoData, PromoUsed FROM Promos WHERE PromoCode = '" + promoCode.Replace("'", "''") + "'");
			if(sqlReader.Read()){
				promoData = sqlReader.GetString(0);
				// If no row comes back, promoData stays empty and promoUsed stays false.
				promoUsed = sqlReader.GetBoolean(1);
			}
			sqlReader.Close();
			sqlReader = null;				
			
			// A used code reports status 3 and leaves the row untouched.
			if(promoUsed){
				DialogWindowManager.Open(GameStrings.Get("PROMOCODEUSED"), new DialogWindowResult[]{DialogWindowResult.OK});
				ReportToFlurry(3);
			}else{
				promoData = StringCipher.Decrypt(promoData, passPhrase);			
				
				string[] promoFields = promoData.Split(dataDelim);
				
				if(Debug.isDebugBuild) Debug.Log("Promo string: " + dataDelim);
				
				// Fewer than six fields or an unparseable date throws here, before any reward is
				// granted or the row is marked used.
				DateTime codeDate = DateTime.Parse(promoFields[5]);
				DateTime todayDate = DateTime.Today;
				if(Debug.isDebugBuild) Debug.Log("Promo Date: " + codeDate + " today: " + todayDate);
				
				// The comparison is inclusive: a code dated today still works, while one dated
				// yesterday counts as expired.
				if(codeDate.Date >= todayDate.Date){
					string promoRewardMessage = null;
					
					// Field 0 is compared with ProductType names; an unmatched type leaves the
					// message null, so no dialog appears, but the code is still marked used and
					// reported as valid.
					if(promoFields[0] == ProductType.Character.ToString()){
						Singlet<Store>.Instance.PerformCharacterUnlock(promoFields[1]);
						promoRewardMessage = string.Format(GameStrings.Get("PROMOSUCCESS"), promoFields[3], "unlocked");
					}else if(promoFields[0] == ProductType.Product.ToString()){
						Singlet<Store>.Instance.ProcessPurchasedProduct(promoFields[1], null, false);
						promoRewardMessage = string.Format(GameStrings.Get("PROMOSUCCESS"), promoFields[3], "granted");
					}else if(promoFields[0] == ProductType.Upgrade.ToString()){							
						promoRewardMessage = string.Format(GameStrings.Get("PROMOSUCCESS"), promoFields[3], "upgraded");
					}else if(promoFields[0] == ProductType.Powerup.ToString()){
						int addCount = 0;
						if(int.TryParse(promoFields[2], out addCount)){
							// Adds to the stored count: a field 2 of 3 on an existing 2 leaves 5,
							// and a missing key starts from 0.
							PreviewLabs.PlayerPrefs.SetInt(promoFields[1], PreviewLabs.PlayerPrefs.GetInt(promoFields[1], 0) + addCount);
							promoRewardMessage = string.Format(GameStrings.Get("PROMOSUCCESS"), promoFields[3], "granted");
						}else{
							// Clearing codeFound reuses the flag to mean failure: it suppresses
							// the fanfare and switches the report to status 4, while the row is
							// still marked used.
							codeFound = false;
							promoRewardMessage = GameStrings.Get("ERRORSUPPORT");
						}
					}else if(promoFields[0] == ProductType.Level.ToString()){
						if(Debug.isDebugBuild) Debug.Log("Promo fields: " + promoFields);
						
						int highLevelOrder = 0;
						bool canComplete = false;
						// A level file in field 1 takes precedence over the order in field 2; a
						// looked-up LevelOrder of 0 leaves canComplete false with no message set.
						if(!string.IsNullOrEmpty(promoFields[1])){
							highLevelOrder = store.ExecuteScalar("SELECT LevelOrder FROM Levels WHERE LevelFile = '" + promoFields[1].Replace("'", "''") + "';");
							if(highLevelOrder > 0){
								canComplete = true;
							}
						}
						else if(int.TryParse(promoFields[2], out highLevelOrder) && highLevelOrder > 0){
							canComplete = true;
						}
						else{
							codeFound = false;
							promoRewardMessage = GameStrings.Get("ERRORSUPPORT");
						}
						
						if(canComplete){
							if(Debug.isDebugBuild) Debug.Log("highest levelOrder: " + highLevelOrder);
							//update all level up to and including the level order, from the selected level to be completed
							store.ExecuteNonQuery("UPDATE Levels SET LevelCompleted = 1 WHERE LevelCompleted = 0 AND LevelActive = 1 AND LevelOrder <= " + highLevelOrder + ";");
							// Levels are completed even off the main menu, but the message is set
							// only inside this block, so no dialog is shown otherwise.
							if(Singlet<GameState>.Instance.mainMenuActive){
								LevelMap levelMap = FindObjectOfType<LevelMap>();
								if(levelMap != null){
									int highestLevelID = Singlet<GameState>.Instance.GetHighestLevelCompletedID();
									if(Debug.isDebugBuild) Debug.Log("highest level completed after update: " + highestLevelID);
									
									SqliteDataReader sqlConstellation = store.ExecuteQuery("SELECT ConID FROM LevelsAndStars WHERE LevelID = " + highestLevelID + ";");
									// The fallback index applies when no ConID row exists or no id
									// matches, and ids compare case-insensitively; with five
									// constellations the fallback is index 3.
									int highestConstellation = levelMap.constellations.Length - 2; //base it of the second to last constellation
									if(sqlConstellation.Read()){
										for(int i = 0; i < levelMap.constellations.Length; i++){
											if(levelMap.constellations[i].Id.ToUpper() == sqlConstellation.GetString(0).ToUpper()){
												highestConstellation = i;
												break;
											}
										}
									}
									sqlConstellation.Close();
									sqlConstellation = null;
									
									// Objectives are topped up to the constellation's requirement:
									// if 12 are needed and 9 are done, the 3 incomplete objectives
									// with the lowest LevelID are marked complete.
									int objectivesNeeded = levelMap.constellations[highestConstellation].requiredObjectives;
									int objectivesComplete = Singlet<GameState>.Instance.GetCompletedObjectivesCount();
									
									if(objectivesComplete < objectivesNeeded){
										int objectivesToComplete = objectivesNeeded - objectivesComplete;
										if(Debug.isDebugBuild) Debug.Log("objectives needed: " + objectivesToComplete);
										
										store.ExecuteNonQuery("UPDATE LevelObjectives SET ObjectiveComplete = 1 WHERE ObjectiveID IN (SELECT ObjectiveID FROM LevelObjectives WHERE ObjectiveComplete = 0 ORDER BY LevelID LIMIT " + objectivesToComplete + ");");
									}
									
									promoRewardMessage = string.Format(GameStrings.Get("PROMOSUCCESS"), promoFields[3], "unlocked");
								}
							}
						}						
					}
					
					// Reached for every non-expired code, including both error branches, so any
					// such attempt spends the code.
					store.ExecuteNonQuery("UPDATE Promos SET PromoUsed = 1 WHERE PromoCode = '" + promoCode.Replace("'", "''") + "'");
					store.CloseSqlConnection();
					store = null;
					
					//display the prize result (if not blank)
					if(!string.IsNullOrEmpty(promoRewardMessage)) {
						if(codeFound){
							MasterAudio.PlaySoundAndForget("fanFare", 1f, null, 0f, "fanFare1");
						}
						
						// For level promos on the main menu, closing the dialog calls ExitLevel on
						// GameState.
						if (promoFields[0] == ProductType.Level.ToString() && Singlet<GameState>.Instance.mainMenuActive) {
							DialogWindow codeResultDialog;
							codeResultDialog = DialogWindowManager.Open(promoRewardMessage, new DialogWindowResult[]{DialogWindowResult.OK});
							codeResultDialog.OnDialogClose +=
							(result) => {
								Singlet<GameState>.Instance.ExitLevel();
							};
						}
						else{
							DialogWindowManager.Open(promoRewardMessage, new DialogWindowResult[]{DialogWindowResult.OK});
						}
					}
					
					if(codeFound){
						ReportToFlurry(1); //success
					}else{
						ReportToFlurry(4); //error
					}
					
				}else{
					DialogWindowManager.Open(GameStrings.Get("OFFEREXPIRED"), new DialogWindowResult[]{DialogWindowResult.OK});
					ReportToFlurry(2); //expired
				}
			}					
		}else{
			DialogWindowManager.Open(string.Format(GameStrings.Get("CODEISINVALID"), code), new DialogWindowResult[]{DialogWindowResult.OK});	
			ReportToFlurry(0); //invalid
		}
	}	
	
	/// <summary>
	/// Records the invalid promo code / promo code success or failure in Flurry
	/// </summary>
	private void ReportToFlurry(int status = 0){			
		string promoStatus = string.Empty;
		// Maps the statuses used by CheckPromoCode: 0 invalid, 1 valid, 2 expired, 3 used, 4
		// error; any other value sends an empty status.
		switch(status){
			case 0:
				promoStatus = "Invalid";
				break;
			case 1:
				promoStatus = "Valid";
				break;
			case 2:
				promoStatus = "Expired";
				break;
			case 3:
				promoStatus = "Used";
				break;
			case 4:
				promoStatus = "Error";
				break;
		}
		
		//Report to Flurry
		GameState gameState = Singlet<GameState>.Instance;
		// The progress values are read at report time, after any level or objective updates made
		// by the promo.
		Dictionary<string,string> parameters = new Dictionary<string, string> { 
			{ "Status", promoStatus },
			{ "Highest Level Completed", gameState.GetHighestLevelCompletedID().ToString() },
			{ "Character Level", gameState.characterLevel.ToString() },
			{ "Player Revives", gameState.playerRevives.ToString() },
			{ "Player Score", gameState.gameStats.score.ToString() },
			{ "Player Stars", gameState.gameStats.stars.ToString() },
			{ "Player Character", gameState.selectedCharacter }
		};
		NerdFlurry.Instance.LogEvent("Promo_Code_Entered", parameters, false);
	}
}
