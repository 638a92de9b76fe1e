using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Store kit manager.
/// </summary>
public class StoreKitManager : MonoBehaviour
{
	/// <summary>
	/// The product level pack1 unlocked.
	/// </summary>
	public static bool LevelPack01Unlocked = false;
	
	/// <summary>
	/// The level pack2 unlocked.
	/// </summary>
	public static bool LevelPack02Unlocked = false;
	
	/// <summary>
	/// The paidlevels locked
	/// </summary>
	private static bool PaidLevelsLocked = false;
	
	/// <summary>
	/// The product remove ads unlocked.
	/// </summary>
	public static bool RemoveAdsUnlocked = false;
	/// <summary>
	/// Set before each purchase; success and restore callbacks choose the unlock from this, not
	/// from the productId they receive.
	/// </summary>
	public static string AttemptedPurchaseString = string.Empty;
	
	/// <summary>
	/// The products.
	/// </summary>
	public static List<SKProduct> products = new List<SKProduct>();

	/// <summary>
	/// The button level pack01.
	/// </summary>
	public BuyPackProperties buttonLevelPack01;
	
	/// <summary>
	/// The button level pack02.
	/// </summary>
	public BuyPackProperties buttonLevelPack02;
	
	/// <summary>
	/// The button remove ads.
	/// </summary>
	public BuyPackProperties buttonRemoveAds;
	
	/// <summary>
	/// The buy message gameobject.
	/// </summary>
	public GameObject buyMessageGameObject;
	
	/// <summary>
	/// The store menu gameobject.
	/// </summary>
	public GameObject storeMenuGUI;

	/// <summary>
	/// The instance.
	/// </summary>
	public static StoreKitManager instance = null;
	
	private bool overridescreens = false;
	
	/// <summary>
	/// Updates the store status.
	/// </summary>
	public static void UpdateStoreStatus ()
	{
		// 1 means unlocked; a missing key reads as 0. "GameWitoutAdsUnlocked" must match the key
		// written on purchase and restore.
		LevelPack01Unlocked = PlayerPrefs.GetInt( "LevelPack01Unlocked", 0 ) == 1;
		LevelPack02Unlocked = PlayerPrefs.GetInt( "LevelPack02Unlocked", 0 ) == 1;
		PaidLevelsLocked = PlayerPrefs.GetInt( "PaidLevelsLocked", 0 ) == 1;
		
		RemoveAdsUnlocked = PlayerPrefs.GetInt( "GameWitoutAdsUnlocked", 0 ) == 1;
	}
	
	/// <summary>
	/// Attemps the level pack1 unlock.
	/// </summary>
	public void AttemptLevelPack01Unlock()
	{
		// Blocks both pack purchases but not ads removal.
		if (PaidLevelsLocked)
		{
			instance.StartCoroutine(instance.ShowAndHide("Sorry. Paid levels are not\navaliable in the beta version."));
			return;
		}
	
		// Off iPhone, or when buy screens are overridden, the unlock is granted directly without
		// payment.
		if( UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer && !overridescreens )
		{
			if( StoreKitBinding.CanMakePayments() )
			{
				AttemptedPurchaseString = "com.quadelio.welsaria.grabbity.LevelPack01";
				// Hides the store menu until a callback runs ShowAndHide, which restores it after
				// 2 seconds.
				instance.ShowMessage("Transaction in progress.\nPlease wait");
				StoreKitBinding.PurchaseNonConsumableProduct( "com.quadelio.welsaria.grabbity.LevelPack01" );
			}
			else
			{
				instance.StartCoroutine(instance.ShowAndHide("Parental control is enabled.\nCould not complete the transaction."));
			}
		}
		else
		{
			instance.OnPack01BoughtSuccess();
		}
	}	
	
	/// <summary>
	/// Attemps the level pack2 unlock.
	/// </summary>
	public void AttemptLevelPack02Unlock()
	{
		if (PaidLevelsLocked)
		{
			instance.StartCoroutine(instance.ShowAndHide("Sorry. Paid levels are not\navaliable in the beta version."));
			return;
		}

	
		if( UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer && !overridescreens )
		{
			if( StoreKitBinding.CanMakePayments() )
			{
				AttemptedPurchaseString = "com.quadelio.welsaria.grabbity.LevelPack02";
				instance.ShowMessage("Transaction in progress.\nPlease wait");
				StoreKitBinding.PurchaseNonConsumableProduct( "com.quadelio.welsaria.grabbity.LevelPack02" );
			}
			else
			{
				instance.StartCoroutine(instance.ShowAndHide("Parental control is enabled.\nCould not complete the transaction."));
			}
		}
		else
		{
			instance.OnPack02BoughtSuccess();
		}
	}
	
	/// <summary>
	/// Attemps the remove ads unlock.
	/// </summary>
	public void AttemptRemoveAdsUnlock()
	{
		// Only ads removal refuses a repeat purchase; the packs have no such check.
		if (RemoveAdsUnlocked)
		{
			instance.StartCoroutine(instance.ShowAndHide("You have already \nunlocked the game without ads."));
			return;
		}
		
        if( UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer && !overridescreens )
        {
			if( StoreKitBinding.CanMakePayments() )
			{			
				AttemptedPurchaseString = "com.quadelio.welsaria.grabbity.GameWithoutAds";
				instance.ShowMessage("Transaction in progress.\nPlease wait");
				StoreKitBinding.PurchaseNonConsumableProduct( "com.quadelio.welsaria.grabbity.GameWithoutAds" );
			}
			else
			{
				instance.StartCoroutine(instance.ShowAndHide("Parental control is enabled.\nCould not complete the transaction."));
			}
        }
        else
        {
			instance.OnRemoveAdsBoughtSuccess();
        }
	}
	
	/// <summary>
	/// Attemps the purchase restore.
	/// </summary>
	public void AttemptPurchaseRestore()
	{
        if( UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer && !overridescreens )
        {
			if( StoreKitBinding.CanMakePayments() )
			{
				instance.ShowMessage("Transaction in progress.\nPlease wait");
				StoreKitBinding.RestoreCompletedTransactions();
			}
			else
			{
				instance.StartCoroutine(instance.ShowAndHide("Parental control is enabled.\nCould not complete the transaction."));
			}
        }
        else
        {
			// Off-device restore reports all three products as owned.
			PurchasesRestoredCompleted("LevelPack01;LevelPack02;GameWithoutAds");
        }
	}
	
	/// <summary>
	/// Starts this instance.
	/// </summary>
	/// <returns>
	/// A <see cref="IEnumerator"/>
	/// </returns>
	public IEnumerator Start()
	{
		// Needs a LevelPacksGenerator in the scene, or this line throws. instance is assigned
		// after it, and every Attempt method relies on instance.
		overridescreens = ((LevelPacksGenerator) FindObjectOfType(typeof(LevelPacksGenerator))).OverrideBuyScreens;
		instance = this;
		
		//wait a second before initializing the store so that the correct language is loaded
		yield return new WaitForSeconds(1.0f);
		
        // Runs after a one-second wait so the correct language is loaded first.
        StoreKitBinding.InitializeStore();
		
		HideMessage();
		
		yield return null;
	}
	
	/// <summary>
	/// Raises the products received event.
	/// </summary>
	/// <param name='productsStringList'>
	/// Products string list which contains id product, name and price and format
	/// id;name;price|id;name;price
	/// </param>
	public void ProductsReceived( string productsStringList )
	{
		// Each entry needs at least three ';' fields or indexing throws. Products are appended and
		// never cleared, so a repeated call adds duplicates.
		string[] productList = productsStringList.Split( new char[] { '|' } );

		foreach( string product in productList )
		{
			string[] productItems = product.Split( new char[] { ';' } );
			
			SKProduct newProduct;
			newProduct.id = productItems[0];
			newProduct.name = productItems[1];
			newProduct.price = productItems[2];
			products.Add( newProduct );
		}

		PopulateData();
	}
	
	/// <summary>
	/// Raises the purchase successful event.
	/// </summary>
	/// <param name='productId'>
	/// Product identifier.
	/// </param>
	public void PurchaseSuccessful( string productId )
	{
		Debug.Log( "Purchase Succesful! " + productId );
		
		// "LevelPack01" is tested first, then "LevelPack02", then "GameWithoutAds".
		if (AttemptedPurchaseString.Contains("LevelPack01"))
		{
			OnPack01BoughtSuccess();
		}
		else if (AttemptedPurchaseString.Contains("LevelPack02"))
		{
			OnPack02BoughtSuccess();
		}
		else if (AttemptedPurchaseString.Contains("GameWithoutAds"))
		{
			OnRemoveAdsBoughtSuccess();
		}
	}
	
	/// <summary>
	/// Raises the purchase failed event.
	/// </summary>
	/// <param name='productId'>
	/// Product identifier.
	/// </param>
	public void PurchaseFailed( string productId )
	{
		FlurryAnalyticsBinding.LogEvent("PurchaseFailed", false);
		Debug.Log( "Purchase Failed! Couldn't buy " + productId );
		
		StartCoroutine(ShowAndHide("Could not complete the\ntransaction. Please try again."));
	}
	
	/// <summary>
	/// Raises the purchase canceled event.
	/// </summary>
	/// <param name='productId'>
	/// Product identifier.
	/// </param>
	public void PurchaseCanceled( string productId )
	{
		FlurryAnalyticsBinding.LogEvent("PurchaseCanceled", false);
		Debug.Log( "Purchase Canceled! " + productId );
		
		StartCoroutine(ShowAndHide("The transaction was\ncanceled by the user."));
	}
	
	/// <summary>
	/// Raises the purchase restored event.
	/// </summary>
	/// <param name='productId'>
	/// Product identifier.
	/// </param>
	public void PurchaseRestored( string productId )
	{
		Debug.Log( "Purchase Restored from interruption! " + productId );
				
		if (AttemptedPurchaseString.Contains("LevelPack01"))
		{
			OnPack01BoughtSuccess();
		}
		else if (AttemptedPurchaseString.Contains("LevelPack02"))
		{
			OnPack02BoughtSuccess();
		}
		else if (AttemptedPurchaseString.Contains("GameWithoutAds"))
		{
			OnRemoveAdsBoughtSuccess();
		}
	}
	
	/// <summary>
	/// Raises the purchases restored completed event.
	/// </summary>
	/// <param name='queue'>
	/// Queue.
	/// </param>
	public void PurchasesRestoredCompleted( string queue )
	{
		bool allDataRestored = false;
		Debug.Log( "Products restored! " + queue );

		// Only products not already unlocked are persisted and logged. Packs are re-checked only
		// if something new was unlocked, yet the message always shows.
		if( queue.Contains( "LevelPack01" ) && !LevelPack01Unlocked )
		{
			allDataRestored = true;
			FlurryAnalyticsBinding.LogEvent("LevelPack01Restored", false);
			LevelPack01Unlocked = true;
			PlayerPrefs.SetInt( "LevelPack01Unlocked", LevelPack01Unlocked ? 1 : 0 );
		}
		
		if( queue.Contains( "LevelPack02" ) && !LevelPack02Unlocked )
		{
			allDataRestored = true;
			FlurryAnalyticsBinding.LogEvent("LevelPack02Restored", false);
			LevelPack02Unlocked = true;
			PlayerPrefs.SetInt( "LevelPack02Unlocked", LevelPack02Unlocked ? 1 : 0 );
		}
		
		if( queue.Contains( "GameWithoutAds" ) && !RemoveAdsUnlocked )
		{
			allDataRestored = true;
			FlurryAnalyticsBinding.LogEvent("GameWithoutAdsRestored", false);
			RemoveAdsUnlocked = true;
			PlayerPrefs.SetInt( "GameWitoutAdsUnlocked", RemoveAdsUnlocked ? 1 : 0 );
		}
		
		if( allDataRestored )
		{
			((LevelPacksGenerator) FindObjectOfType(typeof(LevelPacksGenerator))).AttemptUnlockPacks(true);
		}
		
		StartCoroutine(ShowAndHide("Your purchases have\nbeen restored."));
	}
	
	/// <summary>
	/// Raises the purchases restored failed event.
	/// </summary>
	/// <param name='error'>
	/// Error.
	/// </param>
	public void PurchasesRestoredFailed( string error )
	{
		Debug.Log( "Products restore failed! " + error );

		StartCoroutine(ShowAndHide("Your purchases have not been\nrestored. Please try again."));
	}
	
	/// <summary>
	/// Shows the and hide.
	/// </summary>
	/// <returns>
	/// A <see cref="IEnumerator"/>
	/// </returns>
	/// <param name='message'>
	/// Message.
	/// </param>
	private IEnumerator ShowAndHide(string message)
	{
		ShowMessage(message);
		yield return new WaitForSeconds(2.0f);
		HideMessage();
	}
	
	/// <summary>
	/// Shows the message.
	/// </summary>
	/// <param name='messageButton'>
	/// Message button.
	/// </param>
	private void ShowMessage(string messageButton)
	{
		// Disables the store buttons and renderers, then enables the message collider and its
		// meshes so taps are caught by the message.
		foreach(MenuButton button in storeMenuGUI.GetComponentsInChildren<MenuButton>())
			button.enabled = false;
		
		foreach(Renderer r in storeMenuGUI.GetComponentsInChildren<Renderer>())
			r.enabled = false;
		
		buyMessageGameObject.GetComponentInChildren<BoxCollider>().enabled = true;
		buyMessageGameObject.GetComponentInChildren<TextMesh>().text = messageButton;
		
		foreach(Renderer r in buyMessageGameObject.GetComponentsInChildren<MeshRenderer>())
		{
			r.enabled = true;
		}
	}
	
	/// <summary>
	/// Hides the message.
	/// </summary>
	private void HideMessage()
	{
		foreach(MenuButton button in storeMenuGUI.GetComponentsInChildren<MenuButton>())
			button.enabled = true;
		
		foreach(Renderer r in storeMenuGUI.GetComponentsInChildren<Renderer>())
			r.enabled = true;
		
		buyMessageGameObject.GetComponentInChildren<BoxCollider>().enabled = false;
		
		foreach(Renderer r in buyMessageGameObject.GetComponentsInChildren<MeshRenderer>())
		{
			r.enabled = false;
		}
	}
	
	/// <summary>
	/// Populates the data.
	/// </summary>
	private void PopulateData()
	{
		// Only the two packs have buttons; a GameWithoutAds product updates nothing here.
		foreach( SKProduct product in products )
		{
			if( product.id.Contains("LevelPack01") )
			{
				buttonLevelPack01.ChangePackProperties(product);
			}
			else if( product.id.Contains("LevelPack02") )
			{
				buttonLevelPack02.ChangePackProperties(product);
			}
		}
	}
	
	/// <summary>
	/// Raises the pack01 bought success event.
	/// </summary>
	private void OnPack01BoughtSuccess()
	{
		GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.devSupportCool", 110);
		FlurryAnalyticsBinding.LogEvent("LevelPack01Purchased", false);
		LevelPack01Unlocked = true;
		PlayerPrefs.SetInt( "LevelPack01Unlocked", LevelPack01Unlocked ? 1 : 0 );
		((LevelPacksGenerator) FindObjectOfType(typeof(LevelPacksGenerator))).AttemptUnlockPacks(true);
		
		StartCoroutine(ShowAndHide("Your purchase has been\ncompleted succesfully!"));
	}
	
	/// <summary>
	/// Raises the pack02 bought success event.
	/// </summary>
	private void OnPack02BoughtSuccess()
	{
		GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.devSupport", 110);
		FlurryAnalyticsBinding.LogEvent("LevelPack02Purchased", false);
		LevelPack02Unlocked = true;
		PlayerPrefs.SetInt( "LevelPack02Unlocked", LevelPack02Unlocked ? 1 : 0 );
		((LevelPacksGenerator) FindObjectOfType(typeof(LevelPacksGenerator))).AttemptUnlockPacks(true);
			
		StartCoroutine(ShowAndHide("Your purchase has been\ncompleted succesfully!"));
	}
	
	/// <summary>
	/// Raises the remove ads bought success event.
	/// </summary>
	private void OnRemoveAdsBoughtSuccess()
	{
		GameCenterSingleton.Instance.ReportAchievementProgress("com.quadelio.welsaria.grabbity.devSupportCool", 110);
		FlurryAnalyticsBinding.LogEvent("RemoveAdsPurchased", false);
		RemoveAdsUnlocked = true;
		PlayerPrefs.SetInt( "GameWitoutAdsUnlocked", RemoveAdsUnlocked ? 1 : 0 );
		((LevelPacksGenerator) FindObjectOfType(typeof(LevelPacksGenerator))).AttemptUnlockPacks(true);
			
		StartCoroutine(ShowAndHide("Your purchase has been\ncompleted succesfully!"));
	}
}
