/*
 * Starts a level-pack purchase, the remove-ads purchase or a purchase restore on
 * StoreKitManager.instance when released. The serialized PackBuyType picks which one; any other
 * value does nothing after the shared release handling.
 */
using UnityEngine;

public class ButtonPurchasePack : GeneralButton 
{
	[SerializeField]
	private PackBuyType packToBuy;
	
	protected override void OnButtonInitialize()
	{
		base.OnButtonInitialize();
	}
	
	protected override void OnExecuteMouseButtonUp()
	{
		base.OnExecuteMouseButtonUp();
		switch(packToBuy)
		{
			case PackBuyType.Pack1:
				StoreKitManager.instance.AttemptLevelPack01Unlock();
				break;
			case PackBuyType.Pack2:
				StoreKitManager.instance.AttemptLevelPack02Unlock();
				break;
			case PackBuyType.RemoveAds:
				StoreKitManager.instance.AttemptRemoveAdsUnlock();
				break;
			case PackBuyType.RestorePacks:
				StoreKitManager.instance.AttemptPurchaseRestore();
				break;
			default:
				break;
		}
	}
}
