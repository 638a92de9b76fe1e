// Stand-in for the Chartboost ads manager: a scene object that takes interstitial requests and shows no ad.
using UnityEngine;

public class AdsChartboostManager : MonoBehaviour
{
	// Set once the manager's object is in the scene.
	public static AdsChartboostManager Instance;

	// Interstitial ads asked for so far.
	public int InterstitialRequests;

	void Awake()
	{
		Instance = this;
	}

	public void createInterstitialAd()
	{
		InterstitialRequests++;
		Debug.Log("Ads: interstitial requested (" + InterstitialRequests + "), no ad shown");
	}
}
