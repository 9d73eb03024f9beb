/*
 * Keeps a persistent stamina pool that spends one unit per use and refills one unit per recharge
 * interval, counted from a stored UTC start time. Awake loads the stamina and the start time from
 * PlayerPrefs and credits the units earned while the app was closed. Later reads go through
 * UpdateChargeProgress, which turns elapsed ticks into whole units and moves the start time
 * forward by the time those units used up. Each change to stamina or start time is written back to
 * PlayerPrefs, and changes are announced as StaminaCharged or StaminaUsed notifications.
 */
using UnityEngine;
using System;
using PreviewLabs;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

using CodeStage.AntiCheat.ObscuredTypes;

public class StaminaManager : Singlet<StaminaManager> {

	//STAMINA
    private ObscuredLong rechargeMinutesTicks;

	//STATE
	public bool hasStamina{
		get{
			return playerStamina > 0;
		}
	}
	
	public bool isCharging{
		get;
		private set;
	}

	public bool isStaminaFull{
		get{
			return playerStamina == maxStamina;
		}
	}

	public ObscuredInt playerStamina = 5;
    public ObscuredInt maxStamina = 5;

    private ObscuredLong chargeStartTime; // the time the "staminaRechargeTime" counter started.

	void Awake(){

		DontDestroyOnLoad(gameObject);

		// Converts staminaRechargeTime, given in fractional minutes, to ticks: whole minutes, plus
		// the fraction times 60 as seconds. For example, 2.5 gives TimeSpan(0,2,30), which is 150
		// seconds or 1,500,000,000 ticks; parts of a second are dropped by the int cast.
		rechargeMinutesTicks = new TimeSpan(0,(int)GameParameters.Instance.staminaRechargeTime,(int)((GameParameters.Instance.staminaRechargeTime - Mathf.Floor(GameParameters.Instance.staminaRechargeTime))*60.0f) ).Ticks;

		GetLastChargeStartTime();
		GetPlayerStamina();
		
        if ( playerStamina < maxStamina )
        {
            int add = GetStaminaCharged();
            
            playerStamina = (ObscuredInt)ExtensionMethods.Clamp(playerStamina.GetDecrypted()+add,0,maxStamina.GetDecrypted());
            // Moves the start time forward by exactly the units credited, so partial progress
            // toward the next unit carries over. With a 5-minute interval and 12 minutes away, 2
            // units are credited and 2 minutes still count toward the next one.
            chargeStartTime = (ObscuredLong)(chargeStartTime.GetDecrypted() + add * rechargeMinutesTicks.GetDecrypted());
            PlayerPrefs.SetInt("stamina",playerStamina.GetDecrypted() );
            PlayerPrefs.SetLong("staminaChargeStartTime",(long)chargeStartTime );
            
            if ( playerStamina < maxStamina )
			{
                isCharging = true;
            }
            else
            {
                isCharging = false;
            }
        }
        else
        {
            playerStamina = maxStamina;
            isCharging = false;
        }
	}
  
    public int GetPlayerStamina()
    {
        int stamina = PlayerPrefs.GetInt("stamina", maxStamina.GetDecrypted() );
        playerStamina = (ObscuredInt)stamina;
        return stamina;
    }

    public void SetPlayerStamina(int stamina)
    {
		int previousStamina = playerStamina;
        playerStamina = Mathf.Clamp(stamina,0,maxStamina.GetDecrypted());
        PlayerPrefs.SetInt("stamina",playerStamina);
        PlayerPrefs.Flush();

		if(previousStamina < playerStamina)
		{
			NotificationCenter.DefaultCenter.PostNotification(this,"StaminaCharged");
		}
		else if( previousStamina > playerStamina )
		{
			NotificationCenter.DefaultCenter.PostNotification(this,"StaminaUsed");
		}
    }
    
    public long GetLastChargeStartTime()
    {
        long chargeTime = PlayerPrefs.GetLong("staminaChargeStartTime", 0 );
        chargeStartTime = (ObscuredLong)chargeTime;
        
        return chargeTime;
    }

	// checks if player's stamina is max or if its being charged but can already be charged to max stamina
    public bool IsDoneCharging()
    {
        if ( isCharging == false)
        {
            return true;
        }

        else if ( playerStamina == maxStamina )
        {
            isCharging = false;
            return true;
        }
        
        // Predicts without changing any state: with 3 of 5 stamina and 2 whole intervals elapsed,
        // 3 + 2 >= 5, so it returns true.
        return ( GetStaminaCharged() + playerStamina.GetDecrypted() ) >= maxStamina.GetDecrypted();
    }
    
    public int GetStaminaCharged()
    {
        // Integer division of the elapsed ticks by the interval length counts whole units, so 9
        // minutes at a 5-minute interval gives 1.
        return (int)(GetTimeSinceChargeStart() / rechargeMinutesTicks ) ;
    }

	public long GetRemainingTime(){
		UpdateChargeProgress();

		if(isCharging)
		{
			
			long diff = (chargeStartTime.GetDecrypted() + rechargeMinutesTicks.GetDecrypted()) - System.DateTime.UtcNow.Ticks;
			if(diff > 0)
				return diff;
		}
			
		return 0;
	}

	public long GetRemainingTimeToFull(){
		UpdateChargeProgress();

		if(isCharging)
		{
			
			// The next unit is due one interval after chargeStartTime, and each further missing
			// unit adds one more interval. At 2 of 5 with a 5-minute interval, stamina is full 15
			// minutes after the start time.
			long diff = (chargeStartTime.GetDecrypted() + rechargeMinutesTicks.GetDecrypted()*(maxStamina - playerStamina)) - System.DateTime.UtcNow.Ticks;
			if(diff > 0)
				return diff;
		}
		
		
		return 0;
	}
    
    public long GetTimeSinceChargeStart()
    {
        return System.DateTime.UtcNow.Ticks - chargeStartTime.GetDecrypted() ;
    }

    public void StartCharging()
    {
        // A charge already under way keeps its start time, so spending more stamina mid-charge
        // does not reset progress toward the next unit.
        if( isCharging  )
            return;

	    long currentTicks = System.DateTime.UtcNow.Ticks;
        chargeStartTime = (ObscuredLong)currentTicks;

		PlayerPrefs.SetLong("staminaChargeStartTime",currentTicks );
		
        isCharging = true;
        
    }
    
    public bool UseStamina()
    {
		// Credits elapsed recharge first, so a unit that became due since the last check can be
		// spent now.
		UpdateChargeProgress();

		if( hasStamina )
		{

			playerStamina--;
			PlayerPrefs.SetInt("stamina",playerStamina.GetDecrypted() );
            StartCharging();
            
            NotificationCenter.DefaultCenter.PostNotification(this,"StaminaUsed");

			return true;
		}

	    return false;
    }
    
    private void UpdateChargeProgress()
    {
		if ( playerStamina < maxStamina )
		{
			int add = GetStaminaCharged();
			if( add > 0 )
			{
                
				// Caps the credit at the missing amount, so 4 of 5 stamina with 3 units due
				// becomes 5, not 7.
				add = Mathf.Min(maxStamina.GetDecrypted()-playerStamina.GetDecrypted(),add);
			
				playerStamina = (ObscuredInt)(playerStamina.GetDecrypted()+add);
				PlayerPrefs.SetInt("stamina",playerStamina.GetDecrypted() );

				if(Debug.isDebugBuild)	Debug.Log( "playerStamina is now: "+playerStamina.GetDecrypted()+ " staminaCharged: "+add);
			
				if ( playerStamina < maxStamina )
				{
					// The start time moves forward only while stamina is still below max; once
					// stamina is full, charging stops and StartCharging sets a fresh start on the
					// next use.
					chargeStartTime = (ObscuredLong)(chargeStartTime.GetDecrypted()+ add * rechargeMinutesTicks.GetDecrypted());
					PlayerPrefs.SetLong("staminaChargeStartTime",(long)chargeStartTime );
					
					isCharging = true;
				}
				else
				{
					isCharging = false;
				}

                NotificationCenter.DefaultCenter.PostNotification(this,"StaminaCharged");
			}
		} else
        {
			playerStamina = maxStamina;
			isCharging = false;
		}
    }
}
