/*
 * Shows stamina as a row of full and empty hearts cloned from two hidden templates, plus an
 * H:MM:SS countdown while stamina is below maximum. Setup happens only when GameParameters enables
 * stamina: Awake sizes the heart array to the maximum, OnEnable draws the meter and subscribes to
 * StaminaCharged, and OnDisable unsubscribes. On a charge the first empty heart is swapped for the
 * animated heart and the meter is rebuilt shortly after. Update refreshes the countdown once per
 * unscaled second while updateDisplay is set.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class StaminaMeter : MonoBehaviour {

	public Text timerText;
	public GameObject emptyHeart;
	public GameObject fullHeart;
    public GameObject animatedHeart;

	StaminaManager manager;
	DateTime time;
    /// <summary>
    /// Remaining time last read from the manager, read by TimeSpan as ticks; long.MaxValue means it
    /// still has to be fetched.
    /// </summary>
    long val = long.MaxValue;
    bool updateDisplay;
    char[] str;
    float lastCheckTime;
    GameObject[] hearts;
    /// <summary>
    /// -1 forces the first UpdateMeter call to build the hearts.
    /// </summary>
    int lastPlayerStamina = -1;

	// Use this for initialization
	void Awake () 
	{
		if(GameParameters.Instance.useStamina)
		{
			// Seven-character buffer for H:MM:SS with colons fixed at positions 1 and 4, so only
			// digits are rewritten each second.
			str = new char[7];
			str[1] = ':';
			str[4] = ':';
			
			manager = Singlet<StaminaManager>.Instance;
            hearts = new GameObject[(int)manager.maxStamina];
            emptyHeart.SetActive(false);
            fullHeart.SetActive(false);

            if (animatedHeart != null)
            {
                animatedHeart.SetActive(false);
            }
		}
	}

    private void OnEnable()
    {
        if(GameParameters.Instance.useStamina)
        {
            UpdateMeter();
            NotificationCenter.DefaultCenter.AddObserver(this, "StaminaCharged");
        }

        // Reset on every enable; once val drops to zero or below, UpdateCountdown stops reading
        // the manager until this runs again.
        val = long.MaxValue;
    }

    private void OnDisable()
    {
        if (NotificationCenter.IsReady())
        {
            NotificationCenter.DefaultCenter.RemoveObserver(this, "StaminaCharged");
        }
    }
	
	// Update is called once per frame
	void Update () 
	{
		// every second update the countdown timer
        if (updateDisplay && Time.unscaledTime >= lastCheckTime + 1.0f)
        {
            UpdateCountdown();
            lastCheckTime = Time.unscaledTime;
		}
	}

    private void UpdateCountdown()
    {
        if (val > 0L)
        {
            val = manager.GetRemainingTime();

            TimeSpan ts = new TimeSpan(val);

            // Hours take a single character, so 1 h 5 min 9 s becomes "1:05:09".
            str[0] = Utils.numberChars[ts.Hours];
            str[2] = Utils.numberChars[ts.Minutes / 10];
            str[3] = Utils.numberChars[ts.Minutes % 10];
            str[5] = Utils.numberChars[ts.Seconds / 10];
            str[6] = Utils.numberChars[ts.Seconds % 10];

            timerText.text = new string(str);
        }
        else
        {
            updateDisplay = false;
        }
    }

	public void UpdateMeter()
	{
        // Hearts are rebuilt only when whole-number stamina changed since the last build; with max
        // 5 and stamina 2, slots 0 and 1 get full hearts and slots 2 to 4 empty ones.
        if(lastPlayerStamina != (int)manager.playerStamina)
        {
            for (int i = 0; i < hearts.Length; ++i)
            {
                if (hearts[i] != null)
                {
                    Destroy(hearts[i]);
                }
            }

            Transform parent = fullHeart.transform.parent;

            for (int i = 0; i < (int)manager.playerStamina; ++i)
            {
                hearts[i] = Instantiate(fullHeart, parent);
            }

            parent = emptyHeart.transform.parent;

            for (int i = (int)manager.playerStamina; i < (int)manager.maxStamina; ++i)
            {
                hearts[i] = Instantiate(emptyHeart, parent);
            }

            for (int i = 0; i< hearts.Length; ++i)
            {
                // Clones start inactive because Awake deactivated the templates.
                hearts[i].SetActive(true);
            }

            lastPlayerStamina = (int)manager.playerStamina;

            if (animatedHeart != null)
            {
                animatedHeart.SetActive(false);
            }
        }

		// if stamina is not full, show the timer and continue the countdown
		// if stamina is full, hide the timer and halt the countdown
		if(!manager.isStaminaFull)
		{
			timerText.enabled = true;
			updateDisplay = true;
		}
		else
		{
			timerText.enabled = false;
			updateDisplay = false;
		}
	}

    private void StaminaCharged()
    {
        if (animatedHeart != null)
        {
            // hearts[lastPlayerStamina] is the first empty heart, so the animation takes its place
            // in the row before that heart is destroyed.
            animatedHeart.transform.SetSiblingIndex(hearts[lastPlayerStamina].transform.GetSiblingIndex());
            animatedHeart.SetActive(true);
            animatedHeart.GetComponent<Animator>().SetTrigger(HashIDs.reset);
        }

        Destroy(hearts[lastPlayerStamina]);
        // The rebuild runs 0.25 s later on scaled time, since Invoke follows Time.timeScale.
        Invoke("UpdateMeter", 0.25f);
    }
}
