using UnityEngine;

public class AdsChartboostManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so it is null until the ads manager of the scene has woken.
	/// </summary>
	public static AdsChartboostManager Instance = null;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Shows a Chartboost interstitial, unless the game without ads has been bought.
	/// </summary>
	public void createInterstitialAd()
	{
		if (!StoreKitManager.RemoveAdsUnlocked)
		{
			Chartboost.showInterstitial();
		}
	}
}
