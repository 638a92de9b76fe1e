// Stand-in for the Chartboost ad network: it shows no ad; each interstitial asked for writes one log line.
using UnityEngine;

public static class Chartboost
{
	public static void showInterstitial()
	{
		Debug.Log("[chartboost] interstitial asked for, no ad shown");
	}
}
