using System;
using System.Collections;
using System.Net;
using PreviewLabs;
using UnityEngine;

/// <summary>
/// Singleton class for checking whether an internet connection is available.
/// Uses DNS lookups to check internet connectivity.
/// </summary>
public class InternetAvailability : Singlet<InternetAvailability>
{
    private const bool allowCarrierDataNetwork = true;
    private const string defaultHost = "connectivity-check.example";
    
    /// <summary>
    /// This is the main callback method to let the test caller know the result of the availability test.
    /// </summary>
    public Action<bool> OnCheckComplete;
    
    private bool checking = false;
    private float lastCheckTime = 0.0f;
    private bool available = false;

    private IEnumerator checkCoroutine;

    private float waitingTime = 1.0f;
    private float checkIntervals = 3.0f;

    private float originalWaitTime = 1.0f;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // Kept so that CheckAvailability(true) can restore the default after a caller-supplied
        // waiting time.
        originalWaitTime = waitingTime;
    }

    /// <summary>
    /// Checks for internet availability.
    /// Response is given through the OnCheckComplete callback only if a new response is given.
    /// The time btw responses is given by the check intervals variable. If the check is before, then the OnCheckComplete won't be called.
    /// </summary>
    /// <param name="pingWaitingTime">Ping waiting time.</param>
    public void CheckAvailability(float pingWaitingTime)
    {
        waitingTime = pingWaitingTime;
        CheckAvailability(false);
    }

    /// <summary>
    /// Checks for internet availability.
    /// Response is given through the OnCheckComplete callback only if a new response is given.
    /// The time btw responses is given by the check intervals variable. If the check is before, then the OnCheckComplete won't be called.
    /// </summary>
    /// <param name="resetWaitingTime">If set to <c>true</c> resets ping waiting time to default.</param>
    public void CheckAvailability(bool resetWaitingTime = true)
    {
        // A call made while a lookup is in progress is dropped and gets no callback.
        if (checking)
            return;
        if (resetWaitingTime) {
            waitingTime = originalWaitTime;
        }
        
        // Throttle: within checkIntervals seconds of the last result, the cached result is
        // replayed with no new lookup. With the last check at 10 s and an interval of 3 s, calls
        // before 13 s get the cached value. Since lastCheckTime starts at 0, the first call always
        // checks.
        if (lastCheckTime > 0 && lastCheckTime + checkIntervals > Time.time)
        {
            if (OnCheckComplete != null)
                OnCheckComplete(available);

            return;
        }
        
        bool reachable = false;
        switch (Application.internetReachability) {
            case NetworkReachability.ReachableViaCarrierDataNetwork: // 2G, 3G or 4G Data Network
                // Carrier data counts as reachable only while allowCarrierDataNetwork is true.
                reachable = allowCarrierDataNetwork ? true : false;
                break;
            case NetworkReachability.ReachableViaLocalAreaNetwork:  // WiFi or cable
                reachable = true;
                break;
            case NetworkReachability.NotReachable:                  // No connectivity
            default:
                reachable = false;
                break;
        }

        // With no reachable network, false is reported without a lookup. This still stamps
        // lastCheckTime, so the throttle applies to the next calls.
        if (reachable)
            CheckWithDNS();
        else
            ReportBackAvailability(false);
    }

    private void ReportBackAvailability(bool isAvailable)
    {
        available = isAvailable;
        lastCheckTime = Time.time;

        if (OnCheckComplete != null)
            OnCheckComplete(available);
    }

    /// <summary>
    /// The lookup runs asynchronously and is polled from a coroutine, so the calling thread does
    /// not wait until the name resolves or fails.
    /// </summary>
    private void CheckWithDNS()
    {
        checking = true;
        checkCoroutine = CheckWithDNSRoutine();
        StartCoroutine(checkCoroutine);
    }

    private IEnumerator CheckWithDNSRoutine()
    {
        IAsyncResult lookup = null;
        try
        {
            lookup = Dns.BeginGetHostAddresses(GetHost(), null, null);
        }
        catch
        {
            lookup = null;
        }

        while (lookup != null && !lookup.IsCompleted)
            yield return null;

        IPAddress[] addresses = null;
        try
        { 
            addresses = Dns.EndGetHostAddresses(lookup);
        }
        catch
        {
            // Any lookup exception counts as not connected. The flag is cleared before reporting
            // so that a later call is not dropped.
            checking = false;
            if (Debug.isDebugBuild)
                Debug.Log("Done Checking Internet Connectivity - NOT CONNECTED");
            ReportBackAvailability(false);
            yield break;
        }
        
        checking = false;
        
        if (addresses != null && addresses.Length > 0)
        {
            if (Debug.isDebugBuild)
                Debug.Log("Done Checking Internet Connectivity - CONNECTED - " + addresses[0]);
            ReportBackAvailability(true);
        }
        else
        {
            if (Debug.isDebugBuild)
                Debug.Log("Done Checking Internet Connectivity - NOT CONNECTED");

            ReportBackAvailability(false);
        }
    }


    private string GetHost()
    {
        var host = PreviewLabs.PlayerPrefs.GetString("internetCheckHost");
        // A host stored under "internetCheckHost" overrides the default. A missing or empty value
        // falls back to defaultHost.
        return string.IsNullOrEmpty(host) ? defaultHost : host;
    }
}
