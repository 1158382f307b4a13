/*
 * Decides whether the device is online by combining Unity's reachability state with an HTTP probe
 * whose body must contain "OK", and fires events only when that verdict flips. Initialize starts
 * an endless coroutine on MainThreadProcessQueue, and each pass calls TestNetwork. Each pass
 * starts a new probe but judges using the result of the last finished probe, stored in
 * connectivityTestPassed. The wait between passes is shared state: it drops to 1 second on loss or
 * when SuggestNetworkIsOffline is called, grows by 1 second on each pass that stays offline, and
 * jumps to 10 seconds while online.
 */
using UnityEngine;
using System;
using System.Collections;

public static class NetworkMonitor
{	
	private const string ConnectivityTestResponse = "OK";
	
	private const float minNetworkTestDelay = 1.0f;
	private const float maxNetworkTestDelay = 10.0f;
	
	private static bool connectionAvailable = false;
	public static bool ConnectionAvailable
	{
		get { return connectionAvailable; }
	}

	/// <summary>
	/// Holds the result of the most recently completed probe. It starts false, so the first pass
	/// after Initialize never reports online.
	/// </summary>
	private static bool connectivityTestPassed = false;
	
	/// <summary>
	/// These start as empty delegates so they can be invoked with no subscribers. Assigning null to
	/// either would make the invoke in SetNetworkEnabled or SetNetworkDisabled throw.
	/// </summary>
	public static Action OnConnectionEstablished = delegate { };
	public static Action OnConnectionLost = delegate { };

	private static bool networkTestEnabled = true;
	public static bool NetworkTestEnabled
	{
		get { return networkTestEnabled; }
		set { networkTestEnabled = value; }
	}
	
	private static float networkTestDelay = minNetworkTestDelay;
	
	public static void Initialize()
	{
		networkTestDelay = minNetworkTestDelay;
		Network.TestConnection();
        MainThreadProcessQueue.Current.StartCoroutine(LoopNetworkTest());
	}
	
	public static void SuggestNetworkIsOffline()
	{
		networkTestDelay = minNetworkTestDelay;
        // The extra test runs on the main thread. The loop's wait that is already in progress
        // keeps its old length, because the delay is only read when the next WaitForSeconds is
        // created.
        MainThreadProcessQueue.QueueOnMainThread(TestNetwork);
	}

    private static string ConnectivityTestUrl
    {
        get
        {
            if (Debug.isDebugBuild)
            {
                return "http://static.dev.app.example/alive";

            }

            return "http://static.app.example/alive";
        }
    }
	
	private static IEnumerator LoopNetworkTest()
	{
		while (true)
		{
			if (networkTestEnabled)
			{
				TestNetwork();
			}
			// The delay is read fresh on every pass, so changes made during a pass take effect on
			// the next wait, not on the current one.
			yield return new WaitForSeconds(networkTestDelay);
		}
	}
	
	private static void TestNetwork()
	{
		bool reachable = CheckReachability(Application.internetReachability);
        // A coroutine runs until its first yield, so this only sends the request. The branches
        // below read the previous probe's result, which means each probe decides the next pass.
        MainThreadProcessQueue.Current.StartCoroutine(StartConnectivityTest());
		if (!reachable)
		{
			SetNetworkDisabled("Reachability test failed.");
		}
		else if(!connectivityTestPassed)
        {
			SetNetworkDisabled("Connectivity test failed.");
        }
		else
		{
			SetNetworkEnabled();
		}
	}
	
	private static bool CheckReachability(NetworkReachability reachability)
	{
		bool reachable = false;
		// Any reachability value not listed here leaves reachable false.
		switch (reachability)
		{
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			reachable = true;
			break;
		case NetworkReachability.ReachableViaCarrierDataNetwork:
			reachable = true;
			break;
		case NetworkReachability.NotReachable:
			reachable = false;
			break;
		}
		return reachable;
	}

    private static IEnumerator StartConnectivityTest(){
        WWW www = new WWW(ConnectivityTestUrl);
        
        yield return www;
        // The probe passes only if there is no error and the response text contains the expected
        // substring anywhere.
        if (string.IsNullOrEmpty(www.error) && www.text.Contains (ConnectivityTestResponse))
        {
            connectivityTestPassed = true;
        }
        else
        {
            connectivityTestPassed = false;
            Debug.Log (string.Format ("Connectivity result: '{0}'", www.error));
        }
        www.Dispose();
    }
	
	private static void SetNetworkEnabled()
	{
		if (!connectionAvailable)
		{
			Debug.Log("Network connection online.");
			connectionAvailable = true;
            OnConnectionEstablished();
		}
		// Every online pass sets the delay to the maximum, not just the first one.
		networkTestDelay = maxNetworkTestDelay;
	}
	
	private static void SetNetworkDisabled(string reason = "")
	{
		if (connectionAvailable)
		{
			Debug.LogWarning(string.Format("Network connection offline: {0}", reason));
			connectionAvailable = false;
			OnConnectionLost();
			networkTestDelay = minNetworkTestDelay;
		}
		else
		{
			// Offline backoff example: the delay is 1 s right after a loss, then 2, 3 and so on,
			// and it is capped at 10 s after nine more offline passes.
			networkTestDelay += 1.0f;
			if (networkTestDelay > maxNetworkTestDelay)
			{
				networkTestDelay = maxNetworkTestDelay;
			}
		}
	}
}
